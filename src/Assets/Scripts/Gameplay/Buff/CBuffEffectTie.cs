/*
 * Roots the owning character with the same lifecycle as the other timed status buffs. "BuffTime"
 * is parsed in InitBuff, and InstanceBuff adds one tie count while a particle plays. The buff
 * stops on timeout or the owner's death, and StopBuff removes the count.
 */
using MOBA;

using UnityEngine;
using System.Collections.Generic;

public class CBuffEffectTie : CBuffBase
{
    float m_fBuffTime = 0.0f;

    public CBuffEffectTie(CCharacter character, int id, System.Collections.Generic.Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        GetParticle("Particle");
        m_fBuffTime = float.Parse(this.Values["BuffTime"].ToString());
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(m_fBuffTime);
        Character.AddTieCount();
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
        // Pairs with the one AddTieCount in InstanceBuff.
        Character.RemoveTieCount();
    }

    public override void DestroyBuff()
    {
    }
}
