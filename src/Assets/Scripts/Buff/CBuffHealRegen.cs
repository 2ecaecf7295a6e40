/*
 * Heals the buff holder by a fixed amount every intervaltime seconds for healtime seconds,
 * crediting each heal to the character found by the healer UDID.
 */
using MOBA;
using System.Collections.Generic;
using UnityEngine;

public class CBuffHealRegen : CBuffBase
{
    private JCore.JTimer intervalTimer;
    private float intervalTime;
    private ushort heal;

    private ushort healerUDID;
    private CCharacter healer;

    public CBuffHealRegen(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        GetParticle("healparticle"); 
       
        intervalTime = float.Parse(Values["intervaltime"].ToString());
        intervalTimer = new JCore.JTimer();

        heal = ushort.Parse(Values["heal"].ToString());
        healerUDID = ushort.Parse(Values["healer"].ToString());
    }

    public override void InstanceBuff()
    {
        PlayParticle();

        intervalTimer.SetCountDown(intervalTime);
        buffTimer.SetCountDown(float.Parse(Values["healtime"].ToString()));

        // This is a direct cast, so a healer UDID that resolves to an entity that is not a
        // CCharacter throws InvalidCastException here.
        healer = (CCharacter)CEntityManager.Instance.FindEntityByUDID(healerUDID);
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        if (buffTimer.IsJustDone())
        {
            eState = EBuffState.Stop;
        }

        // The tick still runs on the stop frame, so if both timers finish in the same update the
        // last heal still applies. The interval timer is re-armed after every heal.
        intervalTimer.Update(deltaTime);
        if (intervalTimer.IsJustDone())
        {
            Character.ApplyHeal(healer, heal);
            intervalTimer.SetCountDown(intervalTime);
        }
    }

    public override void StopBuff()
    {
        StopParticle();
    }

    public override void DestroyBuff()
    {
    }
}
