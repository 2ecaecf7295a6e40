/*
 * Owns the buffs on one character, builds each one from a numeric type id, and moves every buff
 * through its lifecycle one step per UpdateListBuff call. A buff goes from Init to Instance to
 * Upgrade, then stays in Update until it is set to Stop. Stop runs StopBuff and moves the buff to
 * Destroy; Destroy runs DestroyBuff and removes it from ListBuff. Every Remove method here only
 * sets State to Stop, so the teardown happens on later update calls. The lookup helpers match on
 * CacheBuffID, BuffID, Type or BuffType, or on string entries in each buff's Values.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class CBuffManager
{
    /// <summary>
    /// Numbers are the ids passed to CreateBuff and AddBuff and are not in order. Some members,
    /// such as ModifyDataStatRangeAOE or EffectImmortal, have no case in CreateBuff and so produce
    /// a plain CBuffBase.
    /// </summary>
    public enum BuffType : byte
    {
        None = 0,

        Poison = 2,

        ModifyDataStat = 4,
        ModifyDataStatPercent = 13,
        ModifyDataStatPercentTriggerAOE = 55,
        ModifyDataStatByPercentHPLost = 3,

        ModifyDataStatPercentUntilAllDie = 20,
        ModifyDataStatUntilAllDie = 19,
        ModifyDataStatAllTeamWhenTeammateDie = 36,
        ModifyDataStatIncreaseByTime = 30,
        ModifyDataStatWhenEnemyDie = 40,
        ModifyDataStatByPercentHPEnemyLost = 41,
        ModifyDataStatEndDependentOnCaster = 51,
        ModifyDataStatPercentEndDependentOnCaster = 52,
        ModifyDataStatRangeAOE = 54,
        ModifyDataStatIfBuffTrigger = 56,
        ModifyDataStatByPercentHPEnemy = 59,

        ModifyDataStatWithStatCompare = 64,
        ModifyDataStatWithFuryTrigger = 83,

        ModifyDataStatPercentWithStatCompare = 65,

        ChanceToActiveSkillByNormalAttack = 79,

        TriggerHPPercenttoActiveSkill = 81,
        TriggerFuryPercenttoActiveSkill = 82,

        Statistical = 5,

        SetAnim = 14,
        SetScale = 86,
        CatchInterrupt = 16,
        Suicide = 17,

        SetProperty = 18,
        SetAnimStateCountdown = 21,

        ChannelingApplyDamageAOE = 50,

        ChannelingApplyDamageAOERandom = 23,

        ChannelingApplyDamageAOERandomWithAOE = 46,

        ChannelingApplyDamageAOERadiusOrActiveSkill = 32,

        ChannelingActiveSkillRandomWithNTarget = 62,

        DurationApplyDamage = 15,

        DurationApplyDamageAOEWithStraight = 43,

        DurationActiveSkillRandomWithNTarget = 63,

        DurationApplyHealHPAOE = 49,

        BuffEvent = 24,

        StackDamage = 25,

        PoisonAOEType1 = 28,

        ApplyDamageAOERotate = 29,

        ApplyDamageAOERotateLeftToRight = 45,

        ApplyDamageAOEByNormalAttack = 60,


        SpawnParticleByTime = 31,
        HealRegen = 33,

        TargetRandom = 34,

        ExtendHP = 35,
        ExtendHPPercent = 78,

        HealHPEachTimeBeBeatenWithHPTrigger = 66,

        HealHPEachTimeBeBeatenByPercentDamage = 84,

        IgnoreDamageElementWithHPTrigger = 37,
        IgnoreDamageElementWithStatCompare = 80,

        IgnoreDamageEnemyWithStatCompare = 85,
        
        PoisonAOEType2 = 38,

        ReflectDamage = 39,

        HealHPWhenEnemyDie = 44,

        StopWatchActivePassiveSkill = 47,

        StopWatchActivePassiveNativeSkill = 48,

        PoisonFury = 53,

        ResetSkillWhenTargetDie = 57,

        ResetAutoCastWhenTargetDie = 58,

        ActiveSkill = 61,


        CrowdControl = 1,
        EffectStun = 67,
        EffectSilent = 68,
        EffectTie = 70,
        EffectImmortal = 71,
        EffectImmuneCC = 72,
        EffectCharm = 27,
        EffectDuel = 74,
        EffectIgnoreRegen = 75,
        EffectIgnoreDamage = 26,

        BirdySpawning = 76,

        DragonyRevival = 77,
    }

    /// <summary>
    /// Reused by ToString instead of building a new builder on each call.
    /// </summary>
    System.Text.StringBuilder m_builder = new StringBuilder();

    /// <summary>
    /// Character that CreateBuff passes to every buff constructor.
    /// </summary>
    public CCharacter Character;
    /// <summary>
    /// Holds buffs in every state, including ones flagged Stop or Destroy that haven't been removed
    /// yet.
    /// </summary>
    public List<CBuffBase> ListBuff;
    /// <summary>
    /// Set to each buff as UpdateListBuff reaches it; after the loop it still refers to the last
    /// buff visited.
    /// </summary>
    public CBuffBase CurrentBuff;

    public CBuffManager(CCharacter character)
    {
        Character = character;
        ListBuff = new List<CBuffBase>();
    }

    /// <summary>
    /// Each call moves a buff at most one stage. A new buff therefore needs three calls (Init,
    /// Instance, Upgrade) before its first UpdateBuff on the fourth, and a stopped buff needs two
    /// more to be destroyed and removed. Count is re-read on every pass, so buffs added during the
    /// loop are handled in the same call.
    /// </summary>
    public void UpdateListBuff(float deltaTime)
    {
        for (int i = 0; i < ListBuff.Count; i++)
        {
            CurrentBuff = ListBuff[i];
            switch (CurrentBuff.State)
            {
                case CBuffBase.EBuffState.Init:

                    CurrentBuff.InitBuff();
                    CurrentBuff.State = CBuffBase.EBuffState.Instance;

                    break;

                case CBuffBase.EBuffState.Instance:

                    CurrentBuff.InstanceBuff();
                    CurrentBuff.State = CBuffBase.EBuffState.Upgrade;

                    break;

                case CBuffBase.EBuffState.Upgrade:

                    CurrentBuff.UpgradeBuff();
                    CurrentBuff.State = CBuffBase.EBuffState.Update;

                    break;

                // Buffs stay in this state on every call until their state becomes Stop; this is
                // the only stage that receives deltaTime.
                case CBuffBase.EBuffState.Update:

                    CurrentBuff.UpdateBuff(deltaTime);

                    break;

                // The Remove methods below set this state; StopBuff runs here, and DestroyBuff
                // only runs on a later call.
                case CBuffBase.EBuffState.Stop:

                    CurrentBuff.StopBuff();
                    CurrentBuff.State = CBuffBase.EBuffState.Destroy;

                    break;

                case CBuffBase.EBuffState.Destroy:

                    CurrentBuff.DestroyBuff();

                    // Removing at index i shifts the next buff into slot i, and i++ then skips it,
                    // so that buff is handled on the next call instead.
                    ListBuff.Remove(CurrentBuff);

                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Casts the id to BuffType and constructs the matching subclass with this manager's character.
    /// Any id without a case, including ids outside the enum, falls to the default and yields a
    /// CBuffBase.
    /// </summary>
    public CBuffBase CreateBuff(int id, Dictionary<string, object> values)
    {
        CBuffBase buff;
        switch ((BuffType)id)
        {
            case BuffType.CrowdControl: buff = new CBuffCrowdControl(Character, id, values); return buff;

            case BuffType.EffectStun: buff = new CBuffEffectStun(Character, id, values); return buff;
            case BuffType.EffectSilent: buff = new CBuffEffectSilent(Character, id, values); return buff;
            case BuffType.EffectTie: buff = new CBuffEffectTie(Character, id, values); return buff;

            case BuffType.Poison: buff = new CBuffPoison(Character, id, values); return buff;

            case BuffType.ModifyDataStatByPercentHPLost: buff = new CBuffModifyDataStatByPercentHPLost(Character, id, values); return buff;

            case BuffType.ModifyDataStat: buff = new CBuffModifyDataStat(Character, id, values); return buff;
            case BuffType.ModifyDataStatWithStatCompare: buff = new CBuffModifyDataStatWithStatCompare(Character, id, values); return buff;
            case BuffType.ModifyDataStatWithFuryTrigger: buff = new CBuffModifyDataStatWithFuryTrigger(Character, id, values); return buff;

            case BuffType.ModifyDataStatPercentWithStatCompare: buff = new CBuffModifyDataStatPercentWithStatCompare(Character, id, values); return buff;

            case BuffType.ChanceToActiveSkillByNormalAttack: buff = new CBuffChanceToActiveSkillByNormalAttack(Character, id, values); return buff;

            case BuffType.TriggerHPPercenttoActiveSkill: buff = new CBuffTriggerHPPercentToActiveSkill(Character, id, values); return buff;
            case BuffType.TriggerFuryPercenttoActiveSkill: buff = new CBuffTriggerFuryPercenttoActiveSkill(Character, id, values); return buff;

            case BuffType.ModifyDataStatPercent: buff = new CBuffModifyDataStatPercent(Character, id, values); return buff;
            // This id builds the RangeAOE class, while the enum's own ModifyDataStatRangeAOE id
            // has no case.
            case BuffType.ModifyDataStatPercentTriggerAOE: buff = new CBuffModifyDataStatPercentRangeAOE(Character, id, values); return buff;

            case BuffType.Statistical: buff = new CBuffStatistical(Character, id, values); return buff;

            case BuffType.SetAnim: buff = new CBuffSetAnim(Character, id, values); return buff;
            case BuffType.SetScale: buff = new CBuffSetScale(Character, id, values); return buff;
            case BuffType.CatchInterrupt: buff = new CBuffCatchInterrupt(Character, id, values); return buff;

            case BuffType.Suicide: buff = new CBuffSuicide(Character, id, values); return buff;

            case BuffType.SetProperty: buff = new CBuffSetProperty(Character, id, values); return buff;

            case BuffType.ModifyDataStatUntilAllDie: buff = new CBuffModifyDataStatUntilAllDie(Character, id, values); return buff;
            case BuffType.ModifyDataStatPercentUntilAllDie: buff = new CBuffModifyDataStatPercentUntilAllDie(Character, id, values); return buff;
            case BuffType.SetAnimStateCountdown: buff = new CBuffSetAnimStateCountdown(Character, id, values); return buff;

            case BuffType.EffectCharm: buff = new CBuffCharm(Character, id, values); return buff;
            case BuffType.EffectDuel: buff = new CBuffDuel(Character, id, values); return buff;

            case BuffType.ChannelingApplyDamageAOE: buff = new CBuffChannelingApplyDamageAOE(Character, id, values); return buff;
            case BuffType.ChannelingApplyDamageAOERandom: buff = new CBuffChannelingApplyDamageAOERandom(Character, id, values); return buff;
            case BuffType.ChannelingApplyDamageAOERandomWithAOE: buff = new CBuffChannelingApplyDamageAOERandomWithAOE(Character, id, values); return buff;
            case BuffType.ChannelingApplyDamageAOERadiusOrActiveSkill: buff = new CBuffChannelingApplyDamageAOERadiusOrActiveSkill(Character, id, values); return buff;
            case BuffType.ChannelingActiveSkillRandomWithNTarget: buff = new CBuffChannelingActiveSkillRandomWithNTarget(Character, id, values); return buff;

            case BuffType.DurationApplyDamage: buff = new CBuffDurationApplyDamage(Character, id, values); return buff;
            case BuffType.DurationApplyDamageAOEWithStraight: buff = new CBuffDurationApplyDamageAOEWithStraight(Character, id, values); return buff;
            case BuffType.DurationActiveSkillRandomWithNTarget: buff = new CBuffDurationActiveSkillRandomWithNTarget(Character, id, values); return buff;
            case BuffType.DurationApplyHealHPAOE: buff = new CBuffDurationApplyHealHPAOE(Character, id, values); return buff;

            case BuffType.BuffEvent: buff = new CBuffEvent(Character, id, values); return buff;
            case BuffType.StackDamage: buff = new CBuffStackDamage(Character, id, values); return buff;

            case BuffType.PoisonAOEType1: buff = new CBuffPoisonAOEType1(Character, id, values); return buff;

            case BuffType.ApplyDamageAOERotate: buff = new CBuffApplyDamageAOERotate360(Character, id, values); return buff;

            case BuffType.ApplyDamageAOERotateLeftToRight: buff = new CBuffApplyDamageAOERotateLeftToRight(Character, id, values); return buff;

            case BuffType.ApplyDamageAOEByNormalAttack: buff = new CBuffApplyDamageAOEByNormalAttack(Character, id, values); return buff;

            case BuffType.ModifyDataStatIncreaseByTime: buff = new CBuffModifyDataStatIncreaseByTime(Character, id, values); return buff;
            case BuffType.SpawnParticleByTime: buff = new CBuffSpawnParticleByTime(Character, id, values); return buff;
            case BuffType.HealRegen: buff = new CBuffHealRegen(Character, id, values); return buff;

            case BuffType.TargetRandom: buff = new CBuffSetTargetRandom(Character, id, values); return buff;

            case BuffType.ExtendHP: buff = new CBuffExtendHP(Character, id, values); return buff;
            case BuffType.ExtendHPPercent: buff = new CBuffExtendHPPercent(Character, id, values); return buff;

            case BuffType.HealHPEachTimeBeBeatenWithHPTrigger: buff = new CBuffHealHPEachTimeBeBeatenWithHPTrigger(Character, id, values); return buff;
            case BuffType.HealHPEachTimeBeBeatenByPercentDamage: buff = new CBuffHealHPEachTimeBeBeatenByPercentDamage(Character, id, values); return buff;

            case BuffType.ModifyDataStatAllTeamWhenTeammateDie: buff = new CBuffModifyDataStatAllTeamWhenTeammateDie(Character, id, values); return buff;

            case BuffType.IgnoreDamageElementWithHPTrigger: buff = new CBuffIgnoreDamageElementWithHPTrigger(Character, id, values); return buff;
            case BuffType.IgnoreDamageElementWithStatCompare: buff = new CBuffIgnoreDamageElementWithStatCompare(Character, id, values); return buff;
            case BuffType.IgnoreDamageEnemyWithStatCompare: buff = new CBuffIgnoreDamageEnemyWithStatCompare(Character, id, values); return buff;
            // EffectIgnoreDamage builds CBuffIgnoreDamageElement, the same family as the
            // element-based ignore-damage buffs above.
            case BuffType.EffectIgnoreDamage: buff = new CBuffIgnoreDamageElement(Character, id, values); return buff;


            case BuffType.PoisonAOEType2: buff = new CBuffPoisonAOEType2(Character, id, values); return buff;
            case BuffType.ReflectDamage: buff = new CBuffReflectDamage(Character, id, values); return buff;

            case BuffType.ModifyDataStatWhenEnemyDie: buff = new CBuffModifyDataStatWhenEnemyDie(Character, id, values); return buff;
            case BuffType.ModifyDataStatByPercentHPEnemyLost: buff = new CBuffModifyDataStatByPercentHPEnemyLost(Character, id, values); return buff;

            case BuffType.HealHPWhenEnemyDie: buff = new CBuffHealHPWhenEnemyDie(Character, id, values); return buff;

            case BuffType.StopWatchActivePassiveSkill: buff = new CBuffStopWatchActivePassiveSkill(Character, id, values); return buff;
            case BuffType.StopWatchActivePassiveNativeSkill: buff = new CBuffStopWatchActivePassiveNativeSkill(Character, id, values); return buff;

            case BuffType.ModifyDataStatEndDependentOnCaster: buff = new CBuffModifyDataStatEndDependentOnCaster(Character, id, values); return buff;
            case BuffType.PoisonFury: buff = new CBuffPoisonFury(Character, id, values); return buff;

            case BuffType.ModifyDataStatIfBuffTrigger: buff = new CBuffModifyDataStatIfBuffTrigger(Character, id, values); return buff;

            case BuffType.ResetSkillWhenTargetDie: buff = new CBuffResetSkillWhenTargetDie(Character, id, values); return buff;
            case BuffType.ResetAutoCastWhenTargetDie: buff = new CBuffResetAutoCastWhenTargetDie(Character, id, values); return buff;

            case BuffType.ModifyDataStatByPercentHPEnemy: buff = new CBuffModifyDataStatByPercentHPEnemy(Character, id, values); return buff;

            case BuffType.ActiveSkill: buff = new CBuffActiveSkill(Character, id, values); return buff;

            case BuffType.BirdySpawning: buff = new CBuffBirdySpawning(Character, id, values); return buff;

            case BuffType.DragonyRevival: buff = new CBuffDragonyRevival(Character, id, values); return buff;
            default:
                buff = new CBuffBase(Character, id, values);
                return buff;
        }
    }

    /// <summary>
    /// Appends without checking for an existing buff of the same id, so repeated calls stack, and
    /// GetAmountStackBuff counts them. The new buff is processed from its current State on the next
    /// UpdateListBuff.
    /// </summary>
    public CBuffBase AddBuff(int id, Dictionary<string, object> values)
    {
        var buff = CreateBuff(id, values);
        ListBuff.Add(buff);
        return buff;
    }

    /// <summary>
    /// Only flags the buff; StopBuff runs on the next UpdateListBuff and removal happens on the one
    /// after.
    /// </summary>
    public void RemoveBuff(CBuffBase buff)
    {
        buff.State = CBuffBase.EBuffState.Stop;
    }

    /// <summary>
    /// Flags every buff that shares the cache id, not only the first.
    /// </summary>
    public void RemoveCacheBuff(ushort cacheudid)
    {
        for (int i = 0; i < ListBuff.Count; i++)
        {
            if (ListBuff[i].CacheBuffID == cacheudid)
            {
                ListBuff[i].State = CBuffBase.EBuffState.Stop;
            }
        }
    }

    /// <summary>
    /// Ignores State, so a buff already flagged Stop or Destroy still counts until it leaves the
    /// list.
    /// </summary>
    public bool IsCacheBuff(ushort cacheudid)
    {
        for (int i = 0; i < ListBuff.Count; i++)
        {
            if (ListBuff[i].CacheBuffID == cacheudid)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stops buffs that have no "passive" key, or whose value equals the string "0".
    /// </summary>
    public void RemoveNonePassiveBuff()
    {
        for (int i = 0; i < ListBuff.Count; i++)
        {
            if (!ListBuff[i].Values.ContainsKey("passive"))
            {
                ListBuff[i].State = CBuffBase.EBuffState.Stop;
            }
            else
            {
                // Equals on the stored object means only the string "0" matches; any other value,
                // including a non-string such as a boxed 0, keeps the buff.
                if (ListBuff[i].Values["passive"].Equals("0"))
                {
                    ListBuff[i].State = CBuffBase.EBuffState.Stop;
                }
            }
        }
    }

    /// <summary>
    /// Matches on the buff's EBuffType category, not on the numeric id used by CreateBuff.
    /// </summary>
    public void RemoveAllBuffType(CBuffBase.EBuffType type)
    {
        for (int i = 0; i < ListBuff.Count; i++)
        {
            if (ListBuff[i].Type == type)
            {
                ListBuff[i].State = CBuffBase.EBuffState.Stop;
            }
        }
    }

    /// <summary>
    /// Reset and restart buffs that have value reset
    /// </summary>
    public void ResetBuff()
    {
        for (int i = 0; i < ListBuff.Count; i++)
        {
            if (ListBuff[i].Values.ContainsKey("reset"))
            {
                // Only the string "1" triggers a reset. The buff's own ResetBuff runs first, then
                // setting Init makes it repeat Init, Instance and Upgrade over the next three
                // calls. The manager doesn't call StopBuff here, so it doesn't undo anything
                // InstanceBuff applied.
                if (ListBuff[i].Values["reset"].Equals("1"))
                {
                    ListBuff[i].ResetBuff();
                    ListBuff[i].State = CBuffBase.EBuffState.Init;
                }
            }
        }
    }

    /// <summary>
    /// Stops only the first buff whose BuffID matches, unlike RemoveCacheBuff, which flags all
    /// matches.
    /// </summary>
    public void RemoveBuff(ushort udid)
    {
        for (int i = 0; i < ListBuff.Count; i++)
        {
            if (ListBuff[i].BuffID == udid)
            {
                ListBuff[i].State = CBuffBase.EBuffState.Stop;
                break;
            }
        }
    }

    /// <summary>
    /// Flags every buff, passive or not; they leave the list over the following update calls.
    /// </summary>
    public void RemoveAllBuff()
    {
        for (int i = 0; i < ListBuff.Count; i++)
        {
            ListBuff[i].State = CBuffBase.EBuffState.Stop;
        }
    }

    /// <summary>
    /// Counts buffs whose BuffType equals id, including ones already flagged to stop that are still
    /// in the list.
    /// </summary>
    public int GetAmountStackBuff(int id)
    {
        int amount = 0;
        for (int i = 0; i < ListBuff.Count; i++)
        {
            if (ListBuff[i].BuffType == id)
            {
                amount++;
            }
        }
        return amount;
    }

    /// <summary>
    /// Writes each BuffType followed by ", ", so two buffs give "4, 13, " with the trailing
    /// separator kept; an empty list gives an empty string.
    /// </summary>
    public override string ToString()
    {
        m_builder.Length = 0;
        for (int i = 0; i < ListBuff.Count; i++)
        {
            m_builder.Append(ListBuff[i].BuffType);
            m_builder.Append(", ");
        }
        return m_builder.ToString();
    }
}
