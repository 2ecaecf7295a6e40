/*
 * Silences the owning character for a configured time while a particle plays. InitBuff reads
 * "BuffTime", and InstanceBuff starts the countdown and adds one silence count. UpdateBuff ends
 * the buff when the timer runs out or the owner dies, and StopBuff then removes the count.
 */
using MOBA;

using UnityEngine;
using System.Collections.Generic;

public class CBuffEffectSilent : CBuffBase
{
    float m_fBuffTime = 0.0f;

    public CBuffEffectSilent(CCharacter character, int id, System.Collections.Generic.Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        GetParticle("particle");
        m_fBuffTime = float.Parse(this.Values["BuffTime"].ToString());
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(m_fBuffTime);
        Character.AddSilentCount();
    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);

        if (buffTimer.IsJustDone() || Character.IsAlive() == false)
        {
            eState = CBuffBase.EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {
        StopParticle();
        // Balances the single AddSilentCount in InstanceBuff, so each instanced silence undoes
        // exactly its own count.
        Character.RemoveSilentCount();
    }

    public override void DestroyBuff()
    {
    }
}
