/*
 * Applies one crowd-control effect, chosen by the numeric disabletype, for the disabletime
 * countdown, together with a particle and an optionally hidden skinned mesh. InstanceBuff adds one
 * count for the chosen type and StopBuff removes one count of the same type, so the two switches
 * must list the same cases.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CBuffCrowdControl : CBuffBase
{

    private float m_fBuffTime;
    private int m_nEffectType;
    /// <summary>
    /// Stays 0 when Values has no IsHideMeshRender key; only the value 1 hides the mesh.
    /// </summary>
    private int m_nHideMeshRender;
    public CBuffCrowdControl(CCharacter character, Int32 id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        GetParticle("disableparticle");

        m_fBuffTime = float.Parse(Values["disabletime"].ToString());
        m_nEffectType = int.Parse(Values["disabletype"].ToString());
        if(Values.ContainsKey("IsHideMeshRender")) m_nHideMeshRender = int.Parse(Values["IsHideMeshRender"].ToString());

    }

    public override void InstanceBuff()
    {
        PlayParticle();

        buffTimer.SetCountDown(m_fBuffTime);

        if (m_nHideMeshRender == 1)
        {
            CGameUtility.HideSkinMeshRenderer(Character, true);
        }
        
        // Types not listed here, such as 4, 8 and 9, apply no counter. Type 0 also passes the
        // whole Values dictionary to SetStunPhysicalValue before counting the stun.
        switch (m_nEffectType)
        {
            case 0:
                Character.SetStunPhysicalValue(Values);
                Character.AddStunCount();
                break;
            case 1:
                Character.AddSilentCount();
                break;
            case 2:
                Character.AddSleepCount();
                break;
            case 3:
                Character.AddTieCount();
                break;
            case 5:
                Character.AddImmortalCount();
                break;
            case 11:
                Character.AddCannotBeTargetedCount();
                break;
            case 6:
                Character.AddCannotBeCastedSkillCount();
                break;
            case 7:
                Character.AddCannotAttackCount();
                break;
            case 10:
                Character.AddIgnoreRegenFuryCount();
                break;
        }
    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        if (buffTimer.IsJustDone() || Character.IsAlive() == false)
        {
            eState = EBuffState.Stop;
        }

    }

    public override void StopBuff()
    {
        StopParticle();

        // Shows the skinned mesh again whatever m_nHideMeshRender holds, so the mesh is visible
        // after stop even if it was never hidden.
        CGameUtility.HideSkinMeshRenderer(Character, false);
        // Each case removes a fixed 1 rather than the value its Add call returned, matching the
        // single count added in InstanceBuff.
        switch (m_nEffectType)
        {
            case 0:
                Character.RemoveStunCount(1);
                break;
            case 1:
                Character.RemoveSilentCount(1);

                break;
            case 2:
                Character.RemoveSleepCount(1);

                break;
            case 3:
                Character.RemoveTieCount(1);
                break;
            case 5:
                Character.RemoveImmortalCount(1);
                break;
            case 11:
                Character.RemoveCannotBeTargetedCount(1);
                break;
            case 6:
                Character.RemoveCannotBeCastedSkillCount(1);
                break;
            case 7:
                Character.RemoveCannotAttackCount(1);

                break;
            case 10:
                Character.RemoveIgnoreRegenFuryCount(1);
                break;
        }
    }
    public override void DestroyBuff()
    {

    }

}
