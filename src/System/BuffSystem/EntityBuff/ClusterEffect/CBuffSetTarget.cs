/*
 * Forces a character and one other entity, named by UDID in the configuration, to target each
 * other for a set time, with a particle shown on both. Every update re-applies the mutual
 * targeting. The buff stops when the countdown ends or the other entity dies.
 */
using System.Collections.Generic;

public class CBuffSetTarget : CBuffBase
{
    private CCharacter target;

    public CBuffSetTarget(CCharacter character, int id, Dictionary<string, object> values)
      : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
      this.GetParticle("buffparticle");
      // The UDID is looked up once here, and the cast assumes the entity found is a character.
      this.target = (CCharacter) CEntityManager.Instance.FindEntityByUDID((ushort) ushort.Parse(this.Values["targetudid"].ToString()));
    }

    public override void InstanceBuff()
    {
      this.PlayParticle(null);
      this.PlayParticle(this.target);
      this.buffTimer.SetCountDown(float.Parse(this.Values["bufftime"].ToString()));
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
      this.buffTimer.Update(deltaTime);
      if (this.buffTimer.IsJustDone() || !this.target.IsAlive())
      {
        this.eState = CBuffBase.EBuffState.Stop;
      }
      // Runs even on the update that sets Stop, so the targeting is refreshed one last time.
      this.Character.SetTargetUDID(this.target.UDID);
      this.target.SetTargetUDID(this.Character.UDID);
    }

    public override void StopBuff()
    {
      this.StopParticle(null);
      this.StopParticle(this.target);
    }

    public override void DestroyBuff()
    {
    }
}
