/*
 * Makes a character switch to a random target every few attacks for a set time. InstanceBuff
 * subscribes to the attack event, OnCharacterAttack counts attacks and retargets when the count is
 * reached, and StopBuff unsubscribes.
 */
using MOBA;
using System.Collections.Generic;

public class CBuffSetTargetRandom : CBuffBase
{
    private CCharacter target;

    private EScanMode scanmode;

    /// <summary>
    /// Number of attacks needed per retarget, read from "countattack".
    /// </summary>
    private ushort countAttack;

    private CCharacter tmpChar;

    /// <summary>
    /// Attacks since the last retarget. It is set to zero only in InitBuff and after each retarget
    /// attempt.
    /// </summary>
    private ushort tmpAttack;

    public CBuffSetTargetRandom(CCharacter character, int id, Dictionary<string, object> values)
      : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
      this.GetParticle("buffparticle");
      this.scanmode = (EScanMode) byte.Parse(this.Values["scanmode"].ToString());
      this.countAttack = ushort.Parse(this.Values["countattack"].ToString());
      this.tmpAttack = (ushort)0;
    }

    public override void InstanceBuff()
    {
      this.PlayParticle(null);
      this.buffTimer.SetCountDown(float.Parse(this.Values["bufftime"].ToString()));
      this.Character.OnAttack += new System.Action<CEntity, EHitType>(this.OnCharacterAttack);
    }

    private void OnCharacterAttack(CEntity arg1, EHitType arg2)
    {
      this.tmpAttack = (ushort)((uint)this.tmpAttack + 1U);
      // The counter is incremented first. With countattack 3, the first two attacks return here
      // and the third retargets; with 0 or 1, every attack retargets.
      if ((int)this.tmpAttack < (int)this.countAttack)
        return;
      this.tmpChar = CGameUtility.FindTargetRandom((CEntity) this.Character, (CEntity) null, this.Character.GetPosition(), this.scanmode, (short)1000, (float)0);
      if (this.tmpChar != null)
        this.Character.SetTargetEntity((CEntity) this.tmpChar);
      // The counter resets whether or not a target was found, so a failed search costs a full
      // round of attacks.
      this.tmpAttack = (ushort)0;
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
      this.buffTimer.Update(deltaTime);
      if (!this.buffTimer.IsJustDone())
        return;
      this.eState = CBuffBase.EBuffState.Stop;
    }

    public override void StopBuff()
    {
      this.StopParticle(null);
      this.Character.OnAttack -= new System.Action<CEntity, EHitType>(this.OnCharacterAttack);
    }

    public override void DestroyBuff()
    {
    }
}
