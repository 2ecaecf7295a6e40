/*
 * Hooks a hero-specific callback into the owner's damage component for "eventtime" seconds.
 * InitBuff reads which event to use, whether it runs before or after damage, and a '-'-separated
 * data string. InstanceBuff picks the callback and registers it in the pre or post list, and
 * StopBuff unregisters it from the same list. An unknown event stops the buff without registering
 * anything.
 */
using MOBA;

using UnityEngine;
using System.Collections.Generic;
using System;

public class CBuffEvent : CBuffBase {
    /// <summary>
    /// Holds the chosen callback so StopBuff can remove the same delegate instance it registered;
    /// stays null for an unknown event, so StopBuff then does nothing.
    /// </summary>
    Func<Dictionary<string, object>,ushort> func = null;
    EBuffEvent buffEvent;
    ETimeCalculate timeCalculate;

    /// <summary>
    /// Parts of the "data" value split on '-'; for example "20-0.5" gives ["20","0.5"], and each
    /// callback parses the parts it needs.
    /// </summary>
    string[] data;
	
    public CBuffEvent(CCharacter character, int id, System.Collections.Generic.Dictionary<string, object> values)
        : base(character, id, values)
	{
        
	}

    public override void InitBuff()
	{
        buffEvent = (EBuffEvent)ushort.Parse(Values["buffevent"].ToString());
        timeCalculate = (ETimeCalculate)ushort.Parse(Values["timecalculate"].ToString());
        data = Values["data"].ToString().Split('-');
	}

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(float.Parse(Values["eventtime"].ToString()));

        switch(buffEvent)
        {
            case EBuffEvent.ThorSkill:
                func = ThorSkill;
                break;
            case EBuffEvent.TonyTonyChopper:
                func = TonyTonyChopperSkill;
                break;
            default:
                eState = EBuffState.Stop;
                break;
        }
        if (func != null) {
            // The list is chosen by timeCalculate, and StopBuff reads the same field, so it must
            // stay unchanged between registration and removal.
            if (timeCalculate == ETimeCalculate.PreTime)
            {
                Character.GetDamageComponent().RegisterPreEvents(func);
            }
            else
            {
                Character.GetDamageComponent().RegisterPosEvents(func);
            }
        }
        else
        {
            eState = EBuffState.Stop;
        }
    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);

        // Unlike the status buffs, this one ends only on the timer, not on the owner's death.
        if (buffTimer.IsJustDone())
        {
            eState = CBuffBase.EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {
        if (func != null)
        {
            if (timeCalculate == ETimeCalculate.PreTime)
            {
                Character.GetDamageComponent().UnregisterPreEvents(func);
            }
            else
            {
                Character.GetDamageComponent().UnregisterPosEvents(func);
            }
        }
    }

    public override void DestroyBuff()
    {

    }

    private ushort ThorSkill(Dictionary<string, object> dt = null)
    {
        if (dt != null)
        {
            CCharacter attacker = dt["attacker"] as CCharacter;
            if (attacker.GetCharacterData()._ID == "h8")
            {
                CEntity target = dt["target"] as CEntity;
                EHitType hittype = (EHitType)dt["attacktype"];

                if (hittype == EHitType.Skill)
                {
                    // Removes data[0] percent of the target's current health, truncated when
                    // stored; 1000 health with data[0] "10" leaves 900.
                    float fDamage = target.GetHealth() * float.Parse(data[0]) / 100.0f;
                    target.SetHealth((int)(target.GetHealth() - fDamage));
                }
            }
        }
        return 0;
    }
    private ushort TonyTonyChopperSkill(Dictionary<string, object> dt = null)
    {
        if (dt != null)
        {
            CCharacter Attacker = dt["attacker"] as CCharacter;
            if (Attacker.GetCharacterData()._ID == "h15")
            {
                EHitType hittype = (EHitType)dt["attacktype"];
                float fDamage = float.Parse(dt["damage"].ToString());
                if (hittype == EHitType.Skill)
                {
                    // Heals the attacker by data[1] × (data[0] + damage), truncated to ushort.
                    // With data "20-0.5" and 100 damage it heals 60, and the call returns 20 to
                    // the damage component.
                    Attacker.ApplyHeal(Attacker, (ushort)(float.Parse(data[1]) * (float.Parse(data[0]) + fDamage)));
                    return ushort.Parse(data[0]);
                }
            }
        }
        return 0;
    }
}
