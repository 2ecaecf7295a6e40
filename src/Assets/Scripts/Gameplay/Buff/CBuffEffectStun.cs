/*
 * Stuns the owning character for "BuffTime" seconds and can optionally hide its skinned meshes.
 * InitBuff parses the config, and InstanceBuff plays the particle, starts the timer, applies the
 * stun physical values and adds a stun count. Once UpdateBuff sees a timeout or the owner's death,
 * StopBuff stops the particle, shows the meshes again and removes the count.
 */
using MOBA;

using UnityEngine;
using System.Collections.Generic;

public class CBuffEffectStun : CBuffBase
{
    float m_fBuffTime = 0.0f;
    /// <summary>
    /// Optional config flag; only the value 1 hides the meshes, and a missing key leaves it at 0.
    /// </summary>
    int m_nHideMeshRender = 0;

    public CBuffEffectStun(CCharacter character, int id, System.Collections.Generic.Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        GetParticle("disableparticle");
        m_fBuffTime = float.Parse(this.Values["BuffTime"].ToString());

        if (Values.ContainsKey("IsHideMeshRender"))
        {
            m_nHideMeshRender = int.Parse(Values["IsHideMeshRender"].ToString());
        }
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(m_fBuffTime);

        CGameUtility.HideSkinMeshRenderer(Character, m_nHideMeshRender == 1);

        Character.SetStunPhysicalValue(Values);
        Character.AddStunCount();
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
        // Always passes false here, whether or not InstanceBuff hid anything.
        CGameUtility.HideSkinMeshRenderer(Character, false);

        Character.RemoveStunCount();
    }

    public override void DestroyBuff()
    {
    }
}
