/*
 * Sets a flat bonus on one stat of the target character while its current fury stands in a chosen
 * relation to a percent of its maximum fury, re-evaluated every tick until the countdown ends.
 * InitBuff parses every key inside one try block, InstanceBuff starts the countdown and fetches
 * the modifier from pTargetBuff, and UpdateModifier clears and reapplies the bonus on each update.
 * When the field is HP, health itself is raised the first time the condition holds and lowered
 * again in StopBuff.
 */
using System;
using System.Collections.Generic;

using MOBA;
using UnityEngine;

using static JNetworkLayer.JSerializeProperties;

public class CBuffModifyDataStatWithFuryTrigger : CBuffBase
{
    /// <summary>
    /// NotEqual has no case in UpdateModifier, so it falls to the default branch and never
    /// triggers.
    /// </summary>
    private enum ECompareOperator : byte
    {
        None = 0,
        Equals = 1,
        Less = 2,
        Greater = 3,
        LessEqual = 4,
        GreaterEqual = 5,
        NotEqual = 6,
    }

    private string strParticle = string.Empty;

    private float fBuffTime;

    private ushort nCasterID;
    private ushort nTargetID;
    private CCharacter pCasterBuff;
    private CCharacter pTargetBuff;
    private GameObject goParticle;

    private ECompareOperator m_eTriggerOperator;
    private float m_fTriggerPercent;

    private EEntityDataFields m_eModifyField;
    private float m_fModifyValue;

    private IPropertyModifier modifier;
    private bool m_bHealthAdded;

    public CBuffModifyDataStatWithFuryTrigger(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        string strException = string.Empty;
        // Keys are read in order, with strException naming the current one; an exception is
        // swallowed, which leaves that key and all later ones at their defaults, including the
        // caster and target lookups at the end.
        try
        {
            strException = "Bufftime";
            fBuffTime = float.Parse(Values["Bufftime"].ToString());

            strException = "Particle";
            strParticle = Values["Particle"].ToString();

            strException = "ModifyField";
            m_eModifyField = (EEntityDataFields)byte.Parse(Values["ModifyField"].ToString());

            strException = "ModifyValue";
            m_fModifyValue = float.Parse(Values["ModifyValue"].ToString());

            strException = "TriggerOperator";
            m_eTriggerOperator = (ECompareOperator)byte.Parse(Values["TriggerOperator"].ToString());

            strException = "TriggerPercent";
            m_fTriggerPercent = float.Parse(Values["TriggerPercent"].ToString());


            strException = "Caster";
            nCasterID = ushort.Parse(Values["Caster"].ToString());

            strException = "Target";
            nTargetID = ushort.Parse(Values["Target"].ToString());

            pCasterBuff = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;
            pTargetBuff = CEntityManager.Instance.FindEntityByUDID(nTargetID) as CCharacter;

        }
        catch (Exception)
        {
        }

    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(fBuffTime);

        modifier = pTargetBuff.GetPropertyModifier(m_eModifyField.ToString());
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        if (buffTimer.IsDone()) { eState = EBuffState.Stop; return; }

        UpdateModifier(deltaTime);
    }

    public override void StopBuff()
    {
        if (modifier != null)
        {
            // Takes back the health granted in UpdateModifier, never dropping below 1: health 200
            // with ModifyValue 80 becomes 120, while health 50 becomes max(-30, 1) = 1.
            if (m_eModifyField == EEntityDataFields.HP && m_bHealthAdded)
            {
                float hp = 0;
                hp = pTargetBuff.GetHealth() - m_fModifyValue;
                hp = UnityEngine.Mathf.Max(hp, 1f);
                hp = UnityEngine.Mathf.RoundToInt(hp);

                pTargetBuff.SetHealth((int)hp);
            }

            modifier.SetValue(0);
            pTargetBuff.RemovePropertyModifier(m_eModifyField.ToString(), modifier);
            modifier = null;
        }

        RemoveAllIconStatus();
    }

    public override void DestroyBuff()
    {
    }

    private void UpdateModifier(float dt)
    {
        if (this.modifier == null) { return; };
        if (this.m_eTriggerOperator == ECompareOperator.None) { return; };
        if (this.m_eModifyField == EEntityDataFields.None) { return; };
        
        // Cleared every tick so the bonus lasts only while the condition still holds.
        this.modifier.SetValue(0f);

        float current_fury = pTargetBuff.GetFury();
        // The threshold is a percent of the character data's max fury: max 100 with TriggerPercent
        // 50 gives 50, so GreaterEqual triggers at a fury of 60 but not at 40.
        float max_fury = pTargetBuff.GetCharacterData().GetFury();

        bool flag = false;
        switch (this.m_eTriggerOperator)
        {
            case ECompareOperator.Equals:
                flag = current_fury == (max_fury * this.m_fTriggerPercent / 100f);
                break;
            case ECompareOperator.Less:
                flag = current_fury < (max_fury * this.m_fTriggerPercent / 100f);
                break;
            case ECompareOperator.Greater:
                flag = current_fury > (max_fury * this.m_fTriggerPercent / 100f);
                break;
            case ECompareOperator.LessEqual:
                flag = current_fury <= (max_fury * this.m_fTriggerPercent / 100f);
                break;
            case ECompareOperator.GreaterEqual:
                flag = current_fury >= (max_fury * this.m_fTriggerPercent / 100f);
                break;
            default:
                break;
        }
        flag = flag && this.modifier != null;
		
        if (flag)
        {
            modifier.SetValue(m_fModifyValue);
            // m_bHealthAdded is never cleared, so health is granted at most once per buff even if
            // the condition toggles.
            if (m_eModifyField == EEntityDataFields.HP && !m_bHealthAdded)
            {
                m_bHealthAdded = true;
                pTargetBuff.SetHealth((int)(((float)m_fModifyValue) + pTargetBuff.GetHealth()));
            }
        }

        // The icon shows m_fModifyValue on every tick that passes the guards, whether or not the
        // condition held.
        this.AddIconStatus(((byte)m_eModifyField).ToString(), m_fModifyValue);
    }
}
