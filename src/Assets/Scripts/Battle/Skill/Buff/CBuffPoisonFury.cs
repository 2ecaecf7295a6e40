/*
 * Drains fury from the buff's character at fixed intervals for the length of the poison. On each
 * drain it can play a hit particle on the character recorded as the attacker. InitBuff resolves
 * that attacker and the drain amount. InstanceBuff starts the buff timer and arms the interval at
 * zero so the first drain happens on the first update. StopBuff ends the looping particle.
 */
using UnityEngine;
using System.Collections.Generic;
using JCore;
using MOBA;

public class CBuffPoisonFury : CBuffBase
{
    private JTimer intervalTimer;
    private float intervalTime;
    private string poisonParticleHit;

    private CCharacter attacker;
    private ushort nAttackerUDID;
    private float nFuryLostPerSecond;

    public CBuffPoisonFury(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        GetParticle("poisonparticle");
        intervalTime = float.Parse(Values["intervaltime"].ToString());
        intervalTimer = new JTimer();
        // With a udid key the attacker is looked up by that id; without it, the buff's own
        // character stands in as the attacker.
        if(Values.ContainsKey("udid"))
        {
            nAttackerUDID = ushort.Parse(Values["udid"].ToString());
            attacker = CEntityManager.Instance.FindEntityByUDID(nAttackerUDID) as CCharacter;
        }
        else
        {
            attacker = Character;
        }
        // Despite the key name, this amount is removed once per interval. With intervaltime 0.5
        // and a value of 10, that is 20 fury per second.
        nFuryLostPerSecond = float.Parse(Values["FuryLostPerSecond"].ToString());

        poisonParticleHit = string.Empty;
        if(Values.ContainsKey("poisonparticlehit"))
        {
            poisonParticleHit = Values["poisonparticlehit"].ToString();
        }
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(float.Parse(Values["poisontime"].ToString()));
        // A zero countdown makes the first drain fire on the first update instead of waiting a
        // full interval.
        intervalTimer.SetCountDown(0f);
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        intervalTimer.Update(deltaTime);
        // Expiry is only flagged here. The interval check below still runs in the same frame, so a
        // drain due then still applies.
        if(buffTimer.IsJustDone())
        {
            eState = EBuffState.Stop;
        }
        if(intervalTimer.IsJustDone())
        {
            if(!string.IsNullOrEmpty(poisonParticleHit))
            {
                // The hit particle setting is split into name-number, such as "hit-1". It is
                // placed on the attacker, not on the poisoned character.
                CPoolerManager.Instance.UseParticle(attacker, poisonParticleHit.Split('-')[0], int.Parse(poisonParticleHit.Split('-')[1]));
            }
            Character.ReduceFury(nFuryLostPerSecond);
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
