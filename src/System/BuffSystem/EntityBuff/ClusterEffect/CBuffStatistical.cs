/*
 * Watches a character's counts of normal attacks made and normal attacks taken. It queues an
 * auto-cast for up to four passive skill slots each time a watched count reaches a multiple of
 * that slot's number. Each slot n is configured with a count, an auto-cast type, the statistic it
 * watches and a comma-separated particle list, and always uses the PassiveSkill_n animation.
 * UpdateBuff checks the attack count and then the attacked count on every update. A slot fires
 * only from the method that matches its configured statistic.
 */
using System;
using System.Collections.Generic;
using MOBA;

public class CBuffStatistical : CBuffBase
{
    /// <summary>
    /// Zero disables a slot: the checks skip it before the modulo, which would otherwise divide by
    /// zero.
    /// </summary>
    private ushort field_count_1;
    private ushort field_count_2;
    private ushort field_count_3;
    private ushort field_count_4;
    private EAutoCastType autoCastType_1;
    private EAutoCastType autoCastType_2;
    private EAutoCastType autoCastType_3;
    private EAutoCastType autoCastType_4;
    private EAnimState animState_1;
    private EAnimState animState_2;
    private EAnimState animState_3;
    private EAnimState animState_4;
    /// <summary>
    /// The statistic a slot watches. Only NumberOfNormalAttack and NumberOfNormalAttacked are acted
    /// on; any other value leaves the slot idle.
    /// </summary>
    private ECharacterStaticalField staticalField_1;
    private ECharacterStaticalField staticalField_2;
    private ECharacterStaticalField staticalField_3;
    private ECharacterStaticalField staticalField_4;
    private List<string> particle_1;
    private List<string> particle_2;
    private List<string> particle_3;
    private List<string> particle_4;

    public CBuffStatistical(CCharacter character, int id, Dictionary<string, object> values)
      : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
      // Animation states are fixed per slot, not configured.
      this.animState_1 = EAnimState.PassiveSkill_1;
      this.animState_2 = EAnimState.PassiveSkill_2;
      this.animState_3 = EAnimState.PassiveSkill_3;
      this.animState_4 = EAnimState.PassiveSkill_4;
      this.field_count_1 = ushort.Parse(this.Values["field_count_1"].ToString());
      this.field_count_2 = ushort.Parse(this.Values["field_count_2"].ToString());
      this.field_count_3 = ushort.Parse(this.Values["field_count_3"].ToString());
      this.field_count_4 = ushort.Parse(this.Values["field_count_4"].ToString());
      // Names are matched ignoring case. An unknown name makes Enum.Parse throw, which stops
      // initialisation at that point.
      this.autoCastType_1 = (EAutoCastType) Enum.Parse(typeof (EAutoCastType), this.Values["autocasttype_1"].ToString(), true);
      this.autoCastType_2 = (EAutoCastType) Enum.Parse(typeof (EAutoCastType), this.Values["autocasttype_2"].ToString(), true);
      this.autoCastType_3 = (EAutoCastType) Enum.Parse(typeof (EAutoCastType), this.Values["autocasttype_3"].ToString(), true);
      this.autoCastType_4 = (EAutoCastType) Enum.Parse(typeof (EAutoCastType), this.Values["autocasttype_4"].ToString(), true);
      this.staticalField_1 = (ECharacterStaticalField) Enum.Parse(typeof (ECharacterStaticalField), this.Values["staticalfield_1"].ToString(), true);
      this.staticalField_2 = (ECharacterStaticalField) Enum.Parse(typeof (ECharacterStaticalField), this.Values["staticalfield_2"].ToString(), true);
      this.staticalField_3 = (ECharacterStaticalField) Enum.Parse(typeof (ECharacterStaticalField), this.Values["staticalfield_3"].ToString(), true);
      this.staticalField_4 = (ECharacterStaticalField) Enum.Parse(typeof (ECharacterStaticalField), this.Values["staticalfield_4"].ToString(), true);
      // A value of "a,b" gives two entries. An empty value gives one empty entry, since Split
      // always returns at least one element.
      this.particle_1 = new List<string>((IEnumerable<string>) this.Values["particle_1"].ToString().Split(','));
      this.particle_2 = new List<string>((IEnumerable<string>) this.Values["particle_2"].ToString().Split(','));
      this.particle_3 = new List<string>((IEnumerable<string>) this.Values["particle_3"].ToString().Split(','));
      this.particle_4 = new List<string>((IEnumerable<string>) this.Values["particle_4"].ToString().Split(','));
    }

    public override void InstanceBuff()
    {
      // UpdateBuff never advances buffTimer and nothing here sets Stop, so this countdown does not
      // end the buff.
      this.buffTimer.SetCountDown(999f);
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
      this.UpdateOnAttack();
      this.UpdateOnAttacked();
    }

    public override void StopBuff()
    {
    }

    public override void DestroyBuff()
    {
    }

    /// <summary>
    /// Queues auto-casts for slots that watch attacks made. Each slot is tested separately, so
    /// several slots can queue on the same attack.
    /// </summary>
    public void UpdateOnAttack()
    {
      // Nothing is checked unless the statistical component reports a change in the attack count.
      if (!this.Character.StatisticalComponent.HasChange(ECharacterStaticalField.NumberOfNormalAttack))
        return;
      // A slot fires when its skill is active, its count is nonzero, it watches attacks made and
      // the current count is a multiple of its count. With field_count 3, for example, it fires at
      // counts 3, 6 and 9.
      if (this.Character.IsSkillActive(1) && (int) this.field_count_1 != 0 && (this.staticalField_1 == ECharacterStaticalField.NumberOfNormalAttack && (int) this.Character.StatisticalComponent.GetStatical(ECharacterStaticalField.NumberOfNormalAttack) % (int) this.field_count_1 == 0))
        this.Character.AutoCastComponent.AddAutoCastItem(this.autoCastType_1, (sbyte) this.animState_1, this.particle_1);
      if (this.Character.IsSkillActive(2) && (int) this.field_count_2 != 0 && (this.staticalField_2 == ECharacterStaticalField.NumberOfNormalAttack && (int) this.Character.StatisticalComponent.GetStatical(ECharacterStaticalField.NumberOfNormalAttack) % (int) this.field_count_2 == 0))
        this.Character.AutoCastComponent.AddAutoCastItem(this.autoCastType_2, (sbyte) this.animState_2, this.particle_2);
      if (this.Character.IsSkillActive(3) && (int) this.field_count_3 != 0 && (this.staticalField_3 == ECharacterStaticalField.NumberOfNormalAttack && (int) this.Character.StatisticalComponent.GetStatical(ECharacterStaticalField.NumberOfNormalAttack) % (int) this.field_count_3 == 0))
        this.Character.AutoCastComponent.AddAutoCastItem(this.autoCastType_3, (sbyte) this.animState_3, this.particle_3);
      // The same test for slot 4, written inverted as an early return.
      if (!this.Character.IsSkillActive(4) || (int) this.field_count_4 == 0 || (this.staticalField_4 != ECharacterStaticalField.NumberOfNormalAttack || (int) this.Character.StatisticalComponent.GetStatical(ECharacterStaticalField.NumberOfNormalAttack) % (int) this.field_count_4 != 0))
        return;
      this.Character.AutoCastComponent.AddAutoCastItem(this.autoCastType_4, (sbyte) this.animState_4, this.particle_4);
    }

    /// <summary>
    /// Mirror of UpdateOnAttack for attacks taken; it runs after it on every update.
    /// </summary>
    public void UpdateOnAttacked()
    {
      if (!this.Character.StatisticalComponent.HasChange(ECharacterStaticalField.NumberOfNormalAttacked))
        return;
      // A slot with field_count 5 that watches attacks taken queues at the 5th, 10th and 15th hit
      // received, provided its skill is active at that moment.
      if (this.Character.IsSkillActive(1) && (int) this.field_count_1 != 0 && (this.staticalField_1 == ECharacterStaticalField.NumberOfNormalAttacked && (int) this.Character.StatisticalComponent.GetStatical(ECharacterStaticalField.NumberOfNormalAttacked) % (int) this.field_count_1 == 0))
        this.Character.AutoCastComponent.AddAutoCastItem(this.autoCastType_1, (sbyte) this.animState_1, this.particle_1);
      if (this.Character.IsSkillActive(2) && (int) this.field_count_2 != 0 && (this.staticalField_2 == ECharacterStaticalField.NumberOfNormalAttacked && (int) this.Character.StatisticalComponent.GetStatical(ECharacterStaticalField.NumberOfNormalAttacked) % (int) this.field_count_2 == 0))
        this.Character.AutoCastComponent.AddAutoCastItem(this.autoCastType_2, (sbyte) this.animState_2, this.particle_2);
      if (this.Character.IsSkillActive(3) && (int) this.field_count_3 != 0 && (this.staticalField_3 == ECharacterStaticalField.NumberOfNormalAttacked && (int) this.Character.StatisticalComponent.GetStatical(ECharacterStaticalField.NumberOfNormalAttacked) % (int) this.field_count_3 == 0))
        this.Character.AutoCastComponent.AddAutoCastItem(this.autoCastType_3, (sbyte) this.animState_3, this.particle_3);
      // Slot 4 again, with the test inverted into an early return.
      if (!this.Character.IsSkillActive(4) || (int) this.field_count_4 == 0 || (this.staticalField_4 != ECharacterStaticalField.NumberOfNormalAttacked || (int) this.Character.StatisticalComponent.GetStatical(ECharacterStaticalField.NumberOfNormalAttacked) % (int) this.field_count_4 != 0))
        return;
      this.Character.AutoCastComponent.AddAutoCastItem(this.autoCastType_4, (sbyte) this.animState_4, this.particle_4);
    }
}
