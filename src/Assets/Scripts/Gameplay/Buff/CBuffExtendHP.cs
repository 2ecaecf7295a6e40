/*
 * Grants a flat amount of extra health for "BuffTime" seconds. InitBuff resolves the caster and
 * target by id and reads "ExtendHP". InstanceBuff sets the target's HP property modifier to that
 * amount and raises current health by it, and StopBuff takes the health back and clears the
 * modifier. If the target has no HP modifier, nothing is applied.
 */
using MOBA;

using UnityEngine;
using System.Collections.Generic;
using JNetworkLayer;
using static JNetworkLayer.JSerializeProperties;

public class CBuffExtendHP : CBuffBase {

    CCharacter m_pCaster;
    CCharacter m_pTarget;
    ushort m_nCasterID;
    ushort m_nTargetID;
    float m_fBuffTime;

    float m_fExtendHP;

    /// <summary>
    /// Kept from InstanceBuff so StopBuff can zero and remove exactly the modifier it set; null
    /// means nothing was applied and nothing is undone.
    /// </summary>
    IPropertyModifier modifier;

    public CBuffExtendHP(CCharacter character, int id, System.Collections.Generic.Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        GetParticle("BuffParticle");

        m_nCasterID = ushort.Parse(Values["Caster"].ToString());
        m_nTargetID = ushort.Parse(Values["Target"].ToString());

        m_pCaster = CEntityManager.Instance.FindEntityByUDID(m_nCasterID) as CCharacter;
        m_pTarget = CEntityManager.Instance.FindEntityByUDID(m_nTargetID) as CCharacter;

        m_fBuffTime = float.Parse(Values["BuffTime"].ToString());
        m_fExtendHP = float.Parse(Values["ExtendHP"].ToString());
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(m_fBuffTime);

        modifier = m_pTarget.GetPropertyModifier(EEntityDataFields.HP.ToString());
        if (modifier!=null)
        {
            modifier.SetValue(m_fExtendHP);
            m_pTarget.SetHealth((int)(m_fExtendHP + m_pTarget.GetHealth()));
            AddIconStatus(((byte)9).ToString(), m_fExtendHP);
        }
    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);

        if (buffTimer.IsJustDone())
        {
            eState = CBuffBase.EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {
        StopParticle();

        if (modifier!=null)
        {
            int vv = 0;
            // A target at 0 health stays at 0. Otherwise the bonus is removed but health is kept
            // at least 1: with a bonus of 100, 150 becomes 50 but 60 becomes 1.
            vv = m_pTarget.GetHealth() > 0 ? Mathf.Max(1, (int)(m_pTarget.GetHealth() - m_fExtendHP)) : 0;
            m_pTarget.SetHealth(vv);

            modifier.SetValue(0);
            m_pTarget.RemovePropertyModifier(EEntityDataFields.HP.ToString(), modifier);
            modifier = null;
        }
    }

    public override void DestroyBuff()
    {
    }
}
