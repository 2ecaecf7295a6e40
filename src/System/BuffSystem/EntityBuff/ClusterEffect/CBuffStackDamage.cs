/*
 * Raises one elemental damage property of a character in steps while it keeps hitting the same
 * target, and resets the bonus when it switches targets. InitBuff reads the element and the step
 * and subscribes to the attack and target-switch events. InstanceBuff finds the matching damage
 * property modifier and sets it to one step. The handlers then grow or reset the value, and
 * StopBuff zeroes and removes the modifier.
 */
using static JNetworkLayer.JSerializeProperties;
using MOBA;
using System.Collections.Generic;

public class CBuffStackDamage : CBuffBase
{
    private ushort targetUDID;
    private EEntityDataFields dataField;
    /// <summary>
    /// Fixed step, copied from the configured value in InstanceBuff; after that, modifyValue holds
    /// the running total.
    /// </summary>
    private float intervalValue;
    private EElemental damageType;
    private float modifyValue;
    private IPropertyModifier modifier;

    public CBuffStackDamage(CCharacter character, int id, Dictionary<string, object> values)
      : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
      this.GetParticle("stackdamageparticle");
      this.damageType = (EElemental) int.Parse(this.Values["damagetype"].ToString());
      this.modifyValue = float.Parse(this.Values["modifyvalue"].ToString());
      this.targetUDID = (ushort) 0;
      this.Character.OnAttack += new System.Action<CEntity, EHitType>(this.OnCharacterAttack);
      this.Character.OnSwitchTarget += new System.Action<CEntity>(this.OnCharacterSwitchTarget);
    }

    public override void InstanceBuff()
    {
        this.PlayParticle(null);
        // An element without a case leaves dataField at its current value.
        switch (this.damageType)
        {
            case EElemental.Physical:
                this.dataField = EEntityDataFields.Damage_Physical;
                break;
            case EElemental.Fire:
                this.dataField = EEntityDataFields.Damage_Fire;
                break;
            case EElemental.Ice:
                this.dataField = EEntityDataFields.Damage_Ice;
                break;
            case EElemental.Lightning:
                this.dataField = EEntityDataFields.Damage_Lightning;
                break;
            case EElemental.Poison:
                this.dataField = EEntityDataFields.Damage_Poison;
                break;
            case EElemental.Darkness:
                this.dataField = EEntityDataFields.Damage_Darkness;
                break;
            case EElemental.Arcane:
                this.dataField = EEntityDataFields.Damage_Arcane;
                break;
            case EElemental.Light:
                this.dataField = EEntityDataFields.Damage_Light;
                break;
        }
        // The modifier is looked up by the enum's name. If none comes back, the handlers still
        // track targets but never change damage.
        this.modifier = this.Character.GetPropertyModifier(this.dataField.ToString());
        this.intervalValue = this.modifyValue;
        this.buffTimer.SetCountDown(float.Parse(this.Values["stackdamagetime"].ToString()));
        if (this.modifier == null)
            return;
        this.modifier.SetValue(this.intervalValue);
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

      if (this.modifier == null)
        return;
      this.modifier.SetValue((object) 0);
      this.Character.RemovePropertyModifier(this.dataField.ToString(), this.modifier);
      // Nulling the modifier makes later attack or switch events skip it.
      this.modifier = (IPropertyModifier) null;
    }

    public override void DestroyBuff()
    {
    }

    private void OnCharacterAttack(CEntity arg1, EHitType arg2)
    {
      if ((int) this.targetUDID == 0)
        this.targetUDID = arg1.UDID;
      if (this.modifier == null)
        return;
      // With a step of 5, InstanceBuff sets 5, then successive attacks give 10, 15, 20 and so on.
      this.modifyValue += this.intervalValue;
      this.modifier.SetValue(this.modifyValue);
    }

    private void OnCharacterSwitchTarget(CEntity obj)
    {
      // Switching back to the same UDID changes nothing. A different target resets the total to 0,
      // so with a step of 5 the next attack sets 5.
      if ((int) this.targetUDID == (int) obj.UDID)
        return;
      this.targetUDID = obj.UDID;
      this.modifyValue = 0.0f;
      if (this.modifier == null)
        return;
      this.modifier.SetValue(this.modifyValue);
    }
}
