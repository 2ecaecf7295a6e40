/*
 * Computes the damage one hit deals to a character and adds it to per-element totals until
 * Calculate drains them. The public ApplyDamage records the attacker as KillerEntity and runs the
 * pipeline. The pipeline takes a coefficient from the attacker's damage or skill power, runs the
 * pre-damage callbacks, then applies the coefficient, critical multiplier, shield absorption,
 * resistance and post-damage callbacks, and finally clamps the result. Every callback gets the
 * shared dataCalcualate dictionary and returns a ushort that is added to the running damage.
 * Calculate sums the eight element totals and zeroes them, so each call returns only the damage
 * taken since the previous call.
 */
using System;
using System.Collections.Generic;
using MOBA;

public class CDamageComponent
{
    float resistance;
    /// <summary>
    /// Reused on every hit: InitParamsForCalculate overwrites its five keys and hands back this
    /// same instance. Callbacks therefore see one object whose contents change with each hit.
    /// </summary>
    Dictionary<string, object> dataCalcualate = new Dictionary<string, object>();
    /// <summary>
    /// Pre callbacks run on the base damage before the coefficient. Pos callbacks run after
    /// resistance and before the final clamp.
    /// </summary>
    List<Func<Dictionary<string, object>, ushort>> PreDamageCalculate = new List<Func<Dictionary<string, object>, ushort>>();
    List<Func<Dictionary<string, object>, ushort>> PosDamageCalculate = new List<Func<Dictionary<string, object>, ushort>>();

    public CDamageComponent(CEntity entity)
    {
        // The as-cast leaves Entity null when the entity is not a CCharacter, yet the damage
        // pipeline reads Entity's data and shield.
        this.Entity = entity as CCharacter;
    }

    public void RegisterPreEvents(Func<Dictionary<string, object>, ushort> func)
    {
        PreDamageCalculate.Add(func);
    }

    public void UnregisterPreEvents(Func<Dictionary<string, object>, ushort> func)
    {
        PreDamageCalculate.Remove(func);
    }

    public void RegisterPosEvents(Func<Dictionary<string, object>, ushort> func)
    {
        PosDamageCalculate.Add(func);
    }

    public void UnregisterPosEvents(Func<Dictionary<string, object>, ushort> func)
    {
        PosDamageCalculate.Remove(func);
    }

    public CCharacter Entity { get; set; }
    public int TotalDamagePhysical { get; private set; }
    public int TotalDamageFire { get; private set; }
    public int TotalDamageIce { get; private set; }
    public int TotalDamageLightning { get; private set; }
    public int TotalDamagePoison { get; private set; }
    public int TotalDamageDarkness { get; private set; }
    public int TotalDamageArcane { get; private set; }
    public int TotalDamageLight { get; private set; }
    public CCharacter KillerEntity { get; set; }


    //==============================================
    public EHitStatus ApplyDamage(EHitType attackType, CCharacter attacker, EElemental DamageType, ushort value, out ushort recievedDamage, EApllyDamageCondition applyDmgCondition)
    {
        // A null attacker deals nothing: recievedDamage is 0, the status is None, and KillerEntity
        // keeps its previous value.
        if (attacker != null)
        {
            KillerEntity = attacker;
            return ApplyDamage(attacker, attackType, DamageType, value, out recievedDamage, applyDmgCondition);
        }

        recievedDamage = 0;
        return EHitStatus.None;
    }

    public int Calculate(float dt)
    {
        // Each total is clamped at zero before summing, so no element can lower the sum.
        TotalDamageArcane = Math.Max(0, TotalDamageArcane);
        TotalDamageDarkness = Math.Max(0, TotalDamageDarkness);
        TotalDamageFire = Math.Max(0, TotalDamageFire);
        TotalDamageIce = Math.Max(0, TotalDamageIce);
        TotalDamageLight = Math.Max(0, TotalDamageLight);
        TotalDamageLightning = Math.Max(0, TotalDamageLightning);
        TotalDamagePhysical = Math.Max(0, TotalDamagePhysical);
        TotalDamagePoison = Math.Max(0, TotalDamagePoison);

        int result = 0;
        result += TotalDamageArcane;
        result += TotalDamageDarkness;
        result += TotalDamageFire;
        result += TotalDamageIce;
        result += TotalDamageLight;
        result += TotalDamageLightning;
        result += TotalDamagePhysical;
        result += TotalDamagePoison;

        Reset();
        return result;
    }

    EHitStatus ApplyDamage(CCharacter attacker, EHitType hitType, EElemental damageElement, ushort damageValue, out ushort recievedDamage, EApllyDamageCondition applyDmgCondition)
    {
        EHitStatus hitStatus = EHitStatus.None;
        int finalDamageValue = damageValue;
        float DamageCoefficient = 1f;
        recievedDamage = 0;

        var attackerData = attacker.GetCharacterData();
        var victimData = this.Entity.GetCharacterData();
        // If either side has no character data, nothing is applied and the totals stay untouched.
        if (attackerData == null) return EHitStatus.None;
        if (victimData == null) return EHitStatus.None;

        // Hit types not listed here keep a coefficient of 1.
        switch (hitType)
        {
            case EHitType.Normal:
            case EHitType.Combo:
            case EHitType.AoeNormal:
            case EHitType.AoeCombol:
                DamageCoefficient = attackerData.GetDamagePower(damageElement);
                break;
            case EHitType.Skill:
            case EHitType.AoeSkill:
                DamageCoefficient = attackerData.GetSkillPower(damageElement);
                break;
            default:
                break;
        }
        //check if zero coeff-> no damage
        if (DamageCoefficient <= 0) return EHitStatus.None;
        //calculate damage total
        dataCalcualate = InitParamsForCalculate(attacker, this.Entity, hitType, damageElement, damageValue);
        // Each pre callback's return is added. With base 100 and callbacks returning 10 and 5, the
        // value becomes 115.
        for (int i = 0; i < PreDamageCalculate.Count; i++) finalDamageValue += PreDamageCalculate[i](dataCalcualate);
        // The multiply truncates toward zero: 115 with coefficient 1.2 becomes 138.
        finalDamageValue = (int)(finalDamageValue * DamageCoefficient);
        if ((applyDmgCondition & EApllyDamageCondition.Critical) != 0)
        {
            hitStatus |= EHitStatus.Critical;
            // The critical multiplier applies on top of the coefficient-scaled value.
            finalDamageValue = (int)(finalDamageValue * attackerData.GetCriticalPower(damageElement));
        }
        // The element's shield is subtracted. If the shield was larger, the leftover becomes the
        // new shield: 138 damage against a shield of 200 leaves a shield of 62 and damage of 0.
        // Otherwise the shield is spent to 0.
        finalDamageValue -= Entity.GetShield(damageElement);
        if (finalDamageValue < 0)
        {
            hitStatus |= EHitStatus.Absorb;// mark as hit highlighted
            Entity.SetShield(damageElement, (ushort)(-finalDamageValue));
            finalDamageValue = 0;
        }
        else
        {
            Entity.SetShield(damageElement, 0);
        }
        float realResistance = victimData.GetRealResistance(damageElement);
        float counterResistance = victimData.GetCounterResistance(damageElement);
        // With PierceResistance the resistance scaling is skipped entirely and only the status
        // flag is set.
        if ((applyDmgCondition & EApllyDamageCondition.PierceResistance) == 0)
        {
            float ResistancePercent;
            if (realResistance >= 0)
            {
                // Positive resistance shrinks damage: resistance 100 gives 100/200 = 0.5.
                ResistancePercent = 100f / (100f + realResistance);
            }
            else
            {
                // Negative resistance raises damage toward, but never reaching, double: resistance
                // -100 gives 2 - 100/200 = 1.5.
                ResistancePercent = 2f - 100f / (100f - realResistance);
            }
            finalDamageValue = (int)(finalDamageValue * ResistancePercent);
        }
        else
        {
            hitStatus |= EHitStatus.PierceResistance;
        }
        // Counter resistance only sets Greater or Less on the status; it never changes the damage
        // value.
        if (counterResistance > 0)
        {
            hitStatus |= EHitStatus.Greater;
        }
        else if (counterResistance < 0)
        {
            hitStatus |= EHitStatus.Less;
        }
        // Post callbacks still run when shield absorption has already brought the damage to 0, so
        // they can restore damage.
        for (int i = 0; i < PosDamageCalculate.Count; i++) finalDamageValue += PosDamageCalculate[i](dataCalcualate);
        finalDamageValue = Math.Max(0, finalDamageValue);

        if (finalDamageValue <= 0) hitStatus |= EHitStatus.Absorb;// shield condition or miss condition
        // set value back
        recievedDamage = (ushort)finalDamageValue;
        // total damage calculate 
        switch (damageElement)
        {
            // Elements outside these cases add to no total, but the damage is still reported
            // through recievedDamage.
            case EElemental.Physical:
                TotalDamagePhysical += recievedDamage;
                break;
            case EElemental.Fire:
                TotalDamageFire += recievedDamage;
                break;
            case EElemental.Ice:
                TotalDamageIce += recievedDamage;
                break;
            case EElemental.Lightning:
                TotalDamageLightning += recievedDamage;
                break;
            case EElemental.Poison:
                TotalDamagePoison += recievedDamage;
                break;
            case EElemental.Darkness:
                TotalDamageDarkness += recievedDamage;
                break;
            case EElemental.Arcane:
                TotalDamageArcane += recievedDamage;
                break;
            case EElemental.Light:
                TotalDamageLight += recievedDamage;
                break;
            default:
                break;
        }

        return hitStatus;
    }

    /// <summary>
    /// The casts only restate the parameter types. The returned dictionary is the shared field, not
    /// a fresh copy.
    /// </summary>
    Dictionary<string, object> InitParamsForCalculate(CEntity attacker, CEntity target, EHitType attacktype, EElemental damagetype, ushort damage)
    {
        var paramReturn = dataCalcualate;

        paramReturn["attacker"] = (CEntity)attacker;
        paramReturn["target"] = (CEntity)target;
        paramReturn["attacktype"] = (EHitType)attacktype;
        paramReturn["damagetype"] = (EElemental)damagetype;
        paramReturn["damage"] = (ushort)damage;

        return paramReturn;
    }

    void Reset()
    {
        TotalDamagePhysical = 0;
        TotalDamageFire = 0;
        TotalDamageIce = 0;
        TotalDamageLightning = 0;
        TotalDamagePoison = 0;
        TotalDamageDarkness = 0;
        TotalDamageArcane = 0;
        TotalDamageLight = 0;
    }
}
