/*
 * Scales the character's model by a configured factor for a configured time. The local scale is
 * multiplied by the factor when the buff starts and divided by it when the buff stops. The buff
 * also stops early if the character dies.
 */
using System.Collections.Generic;
using UnityEngine;

public class CBuffSetScale : CBuffBase
{
    private float m_fBuffTime;
    /// <summary>
    /// A factor such as 1.5 turns a scale of (1,1,1) into (1.5,1.5,1.5), and StopBuff divides it
    /// back.
    /// </summary>
    private float m_fScale = 1f;

    public CBuffSetScale(CCharacter character, int id, Dictionary<string, object> values) : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        this.GetParticle("Particle");
        this.m_fBuffTime = float.Parse(this.Values["BuffTime"].ToString());

        this.m_fScale = float.Parse(this.Values["Scale"].ToString());
    }

    public override void InstanceBuff()
    {
        this.PlayParticle(null);
        this.buffTimer.SetCountDown(this.m_fBuffTime);

        this.Character.UnityGameObject.transform.localScale *= this.m_fScale;
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        this.buffTimer.Update(deltaTime);
        if (this.buffTimer.IsJustDone() || !this.Character.IsAlive())
        {
            this.eState = CBuffBase.EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {
        this.StopParticle(null);

        // Divides whatever the scale is now, so the original is restored only if nothing else
        // rescaled the object in the meantime.
        this.Character.UnityGameObject.transform.localScale /= this.m_fScale;
    }

    public override void DestroyBuff()
    {
    }
}
