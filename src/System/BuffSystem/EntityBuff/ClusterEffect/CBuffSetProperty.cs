/*
 * Applies a timed change to one character property chosen by configuration: one elemental shield
 * is given a clamped value, or health is raised by a fixed amount. InitBuff reads the field, the
 * amount and the apply flag. InstanceBuff makes the change and starts the countdown; for shields
 * it also watches that shield so the buff ends once it falls to zero. UpdateBuff ends the buff
 * when the countdown completes, and StopBuff then takes the amount back off. With apply set to 1
 * the buff stops right after applying, and StopBuff skips the removal, so the change stays.
 */
using static JNetworkLayer.JSerializeProperties;
using MOBA;
using System;
using System.Collections.Generic;

public class CBuffSetProperty : CBuffBase
{
    /// <summary>
    /// Selects the property InstanceBuff and StopBuff act on. Only the eight shield fields and HP
    /// have an effect; any other value makes both methods return without changing the character.
    /// </summary>
    private EEntityDataFields dataField;

    /// <summary>
    /// Amount applied and later removed. For shields, InstanceBuff overwrites it with the clamped
    /// value, so StopBuff subtracts exactly what was passed to SetShield.
    /// </summary>
    private float propertyValue;

    /// <summary>
    /// A value of 1 means apply once and keep: the buff stops in the same call that applied it, and
    /// StopBuff leaves the value in place. Any other number gives the timed, reversible behaviour.
    /// </summary>
    private ushort apply;

    public CBuffSetProperty(CCharacter character, int id, Dictionary<string, object> values)
      : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
      this.GetParticle("propertyparticle");
      // The integer is narrowed to a byte before the enum cast, so in an unchecked context only
      // its low eight bits select the field; for example, 260 selects the same field as 4.
      this.dataField = (EEntityDataFields) (byte) int.Parse(this.Values["datafield"].ToString());
      this.propertyValue = float.Parse(this.Values["propertyvalue"].ToString());
      this.apply = ushort.Parse(this.Values["apply"].ToString());
    }

    public override void InstanceBuff()
    {
      this.PlayParticle(null);
      // A missing "bufftime" key makes the dictionary indexer throw before any property is
      // changed.
      this.buffTimer.SetCountDown(float.Parse(this.Values["bufftime"].ToString()));

        // Each shield case clamps the amount into the ushort range before the cast, so -50 becomes
        // 0 and 70000 becomes 65535. The clamped value is passed to SetShield, and OnShieldChange
        // is subscribed to that element's change event.
        switch (this.dataField)
        {
            case EEntityDataFields.Shield_Physical:
                this.propertyValue = Math.Max(this.propertyValue, 0.0f);
                this.propertyValue = Math.Min(this.propertyValue, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Physical, (ushort)this.propertyValue);
                this.Character.OnPhysicalShieldChange += new Action<ushort>(this.OnShieldChange);
                break;
            case EEntityDataFields.Shield_Fire:
                this.propertyValue = Math.Max(this.propertyValue, 0.0f);
                this.propertyValue = Math.Min(this.propertyValue, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Fire, (ushort)this.propertyValue);
                this.Character.OnFireShieldChange += new Action<ushort>(this.OnShieldChange);
                break;
            case EEntityDataFields.Shield_Ice:
                this.propertyValue = Math.Max(this.propertyValue, 0.0f);
                this.propertyValue = Math.Min(this.propertyValue, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Ice, (ushort)this.propertyValue);
                this.Character.OnIceShieldChange += new Action<ushort>(this.OnShieldChange);
                break;
            case EEntityDataFields.Shield_Lightning:
                this.propertyValue = Math.Max(this.propertyValue, 0.0f);
                this.propertyValue = Math.Min(this.propertyValue, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Lightning, (ushort)this.propertyValue);
                this.Character.OnLightningShieldChange += new Action<ushort>(this.OnShieldChange);
                break;
            case EEntityDataFields.Shield_Poison:
                this.propertyValue = Math.Max(this.propertyValue, 0.0f);
                this.propertyValue = Math.Min(this.propertyValue, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Poison, (ushort)this.propertyValue);
                this.Character.OnPoisonShieldChange += new Action<ushort>(this.OnShieldChange);
                break;
            case EEntityDataFields.Shield_Darkness:
                this.propertyValue = Math.Max(this.propertyValue, 0.0f);
                this.propertyValue = Math.Min(this.propertyValue, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Darkness, (ushort)this.propertyValue);
                this.Character.OnDarknessShieldChange += new Action<ushort>(this.OnShieldChange);
                break;
            case EEntityDataFields.Shield_Arcane:
                this.propertyValue = Math.Max(this.propertyValue, 0.0f);
                this.propertyValue = Math.Min(this.propertyValue, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Arcane, (ushort)this.propertyValue);
                this.Character.OnArcaneShieldChange += new Action<ushort>(this.OnShieldChange);
                break;
            case EEntityDataFields.Shield_Light:
                this.propertyValue = Math.Max(this.propertyValue, 0.0f);
                this.propertyValue = Math.Min(this.propertyValue, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Light, (ushort)this.propertyValue);
                this.Character.OnLightShieldChange += new Action<ushort>(this.OnShieldChange);
                break;
            // Health gets the amount added and the sum truncated toward zero; for example, 100 +
            // 50.7 gives 150. No clamp is applied here.
            case EEntityDataFields.HP:
                UnityEngine.Debug.LogError((object)(this.propertyValue + " " + this.Character.GetHealth()));
                this.Character.SetHealth((float)(int)(this.propertyValue + this.Character.GetHealth()));
                break;
            // Unsupported fields return before the apply check, so even with apply set to 1 such a
            // buff runs until its countdown ends.
            default:
                return;
        }
        // Reached only after a shield or HP change has been made.
        if (this.apply != 1)
            return;
        this.eState = CBuffBase.EBuffState.Stop;
    }

    /// <summary>
    /// Subscribed to the chosen element's shield change event. Once that shield reports zero, the
    /// buff is marked to stop, which lets StopBuff run before the countdown ends.
    /// </summary>
    private void OnShieldChange(ushort obj)
    {
      if ((int) obj > 0)
        return;
      this.eState = CBuffBase.EBuffState.Stop;
    }

    public override void UpgradeBuff()
    {
    }

    /// <summary>
    /// Ends the buff on the update in which the countdown finishes.
    /// </summary>
    public override void UpdateBuff(float deltaTime)
    {
      this.buffTimer.Update(deltaTime);
      if (!this.buffTimer.IsJustDone())
        return;
      this.eState = CBuffBase.EBuffState.Stop;
    }

    /// <summary>
    /// Reverses the InstanceBuff change unless apply is 1.
    /// </summary>
    public override void StopBuff()
    {
      this.StopParticle(null);
      if (this.apply == 1)
        return;
        switch (this.dataField)
        {
            // Each shield case subtracts the amount from the shield as it is now, not from what
            // was set, and clamps the result to 0..65535. For example, a shield set to 300 and
            // worn down to 120 goes to 0. The handler is then removed from the same event it was
            // added to.
            case EEntityDataFields.Shield_Physical:
                float val1 = this.Character.GetShield(EElemental.Physical) - this.propertyValue;
                float a1 = Math.Max(val1, 0.0f);
                float b1 = Math.Min(a1, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Physical, (ushort)b1);
                this.Character.OnPhysicalShieldChange -= new Action<ushort>(this.OnShieldChange);
                   return;
            case EEntityDataFields.Shield_Fire:
                float val2 = this.Character.GetShield(EElemental.Fire) - this.propertyValue;
                float max2 = Math.Max(val2, 0.0f);
                float num2 = Math.Min(max2, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Fire, (ushort)num2);
                this.Character.OnFireShieldChange -= new Action<ushort>(this.OnShieldChange);
                   return;
            case EEntityDataFields.Shield_Ice:
                float val3 = this.Character.GetShield(EElemental.Ice) - this.propertyValue;
                float max3 = Math.Max(val3, 0.0f);
                float num3 = Math.Min(max3, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Ice, (ushort)num3);
                this.Character.OnIceShieldChange -= new Action<ushort>(this.OnShieldChange);
                   return;
            case EEntityDataFields.Shield_Lightning:
                float val4 = this.Character.GetShield(EElemental.Lightning) - this.propertyValue;
                float max4 = Math.Max(val4, 0.0f);
                float num4 = Math.Min(max4, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Lightning, (ushort)num4);
                this.Character.OnLightningShieldChange -= new Action<ushort>(this.OnShieldChange);
                return;
            case EEntityDataFields.Shield_Poison:
                float val5 = this.Character.GetShield(EElemental.Poison) - this.propertyValue;
                float max5 = Math.Max(val5, 0.0f);
                float num5 = Math.Min(max5, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Poison, (ushort)num5);
                this.Character.OnPoisonShieldChange -= new Action<ushort>(this.OnShieldChange);
                   return;
            case EEntityDataFields.Shield_Darkness:
                float val6 = this.Character.GetShield(EElemental.Darkness) - this.propertyValue;
                float max6 = Math.Max(val6, 0.0f);
                float num6 = Math.Min(max6, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Darkness, (ushort)num6);
                this.Character.OnDarknessShieldChange -= new Action<ushort>(this.OnShieldChange);
                   return;
            case EEntityDataFields.Shield_Arcane:
                float val7 = this.Character.GetShield(EElemental.Arcane) - this.propertyValue;
                float max7 = Math.Max(val7, 0.0f);
                float num7 = Math.Min(max7, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Arcane, (ushort)num7);
                this.Character.OnArcaneShieldChange -= new Action<ushort>(this.OnShieldChange);
                   return;
            case EEntityDataFields.Shield_Light:
                float val8 = this.Character.GetShield(EElemental.Light) - this.propertyValue;
                float max8 = Math.Max(val8, 0.0f);
                float num8 = Math.Min(max8, (float)ushort.MaxValue);
                this.Character.SetShield(EElemental.Light, (ushort)num8);
                this.Character.OnLightShieldChange -= new Action<ushort>(this.OnShieldChange);
                   return;
            // Health loses the amount, truncated toward zero, but never drops below 1. For
            // example, 150 - 50.7 gives 99, while 30 - 50.7 gives -20 and is raised to 1, so
            // removing the buff does not kill.
            case EEntityDataFields.HP:
                UnityEngine.Debug.LogError((object)(this.Character.GetHealth().ToString() + " " + this.propertyValue));
                int val9 = (int)(this.Character.GetHealth() - this.propertyValue);
                if (val9 <= 0)
                    val9 = 1;
                this.Character.SetHealth((float)val9);
                   return;
            default:
                return;
        }
    }

    public override void DestroyBuff()
    {
    }
}
