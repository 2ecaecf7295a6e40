/*
 * Sets a flat bonus on one stat of the target character when that character's compare stat stands
 * in a chosen relation to a percent of the same stat on the entity it is targeting. InitBuff
 * parses all keys in one try block, InstanceBuff starts the countdown and fetches the modifier
 * from pTargetBuff, and UpdateModifier re-evaluates only when the targeted entity changes. For HP,
 * health itself is raised the first time the condition holds and lowered again in StopBuff, which
 * then zeroes and removes the modifier and clears the status icons.
 */
using System;
using System.Collections.Generic;

using MOBA;
using UnityEngine;

using static JNetworkLayer.JSerializeProperties;

public class CBuffModifyDataStatWithStatCompare : CBuffBase
{
    /// <summary>
    /// NotEqual has no case in UpdateModifier and falls to the default branch, leaving the
    /// condition false.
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
    private CCharacter pTargetEnemy;
    private GameObject goParticle;

    private EEntityDataFields eDataField;
    private EEntityDataFields eCompareDataField;
    private ECompareOperator eCompareType;
    private float fComparePercent;
    private float fModifyValue;


    private IPropertyModifier modifier;
    private bool bHealthGranted;

    public CBuffModifyDataStatWithStatCompare(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        string strException = string.Empty;
        // An exception in any parse is swallowed, so that key and every later one, including the
        // caster and target lookups, keep their defaults.
        try
        {
            strException = "Bufftime";
            fBuffTime = float.Parse(Values["Bufftime"].ToString());

            strException = "Particle";
            strParticle = Values["Particle"].ToString();

            strException = "DataField";
            eDataField = (EEntityDataFields)byte.Parse(Values["DataField"].ToString());
  
            strException = "CompareDataField";
            eCompareDataField = (EEntityDataFields)byte.Parse(Values["CompareDataField"].ToString());
   
            strException = "CompareType";
            eCompareType = (ECompareOperator)byte.Parse(Values["CompareType"].ToString());
      
            strException = "ComparePercent";
            fComparePercent = float.Parse(Values["ComparePercent"].ToString());

            strException = "ModifyValue";
            fModifyValue = float.Parse(Values["ModifyValue"].ToString());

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

        modifier = pTargetBuff.GetPropertyModifier(eDataField.ToString());
	}

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        // IsDone is checked each tick, so after expiry every update sets Stop and skips the
        // comparison.
        if (buffTimer.IsDone()) { eState = EBuffState.Stop; return; }

        UpdateModifier(deltaTime);
    }

    public override void StopBuff()
    {
        if (modifier != null)
        {
            // Reverses the health grant, clamped to at least 1 and rounded: health 150 with
            // ModifyValue 60 becomes 90, and health 40 becomes 1.
            if (eDataField == EEntityDataFields.HP && bHealthGranted)
            {
                bHealthGranted = false;
                float hp = 0;
                hp = pTargetBuff.GetHealth() - fModifyValue;
                hp = UnityEngine.Mathf.Max(hp, 1f);
                hp = UnityEngine.Mathf.RoundToInt(hp);

                pTargetBuff.SetHealth((int)hp);
            }

            modifier.SetValue(0);
            pTargetBuff.RemovePropertyModifier(eDataField.ToString(), modifier);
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
        if (this.eCompareType == ECompareOperator.None) { return; };
        if (this.eDataField == EEntityDataFields.None) { return; };

        if (this.eCompareDataField == EEntityDataFields.None) { return; };

        // Nothing is re-evaluated while the same entity stays targeted, so stat changes during
        // that time leave the bonus as it was.
        if (this.pTargetBuff.GetTargetEntity() == this.pTargetEnemy) { return; }; // Wait target change

        this.modifier.SetValue(0f);
        this.pTargetEnemy = this.pTargetBuff.GetTargetEntity() as CCharacter;
        // With no character targeted, the bonus stays cleared and the icon is not updated.
        if (this.pTargetEnemy == null) { return; };


        float fCompareSource = float.Parse(pTargetBuff.GetPropertyValue(this.eCompareDataField).ToString());
        float fCompareTarget = float.Parse(pTargetEnemy.GetPropertyValue(this.eCompareDataField).ToString());

        bool flag = false;
        switch (this.eCompareType)
        {
            case ECompareOperator.Equals:
                // The threshold is the enemy's stat times ComparePercent / 100: enemy 200 at 50
                // percent gives 100, so Less passes for a source of 80 and fails for 100.
                flag = fCompareSource == (fCompareTarget * this.fComparePercent/ 100f);
                break;
            case ECompareOperator.Less:
                flag = fCompareSource < (fCompareTarget * this.fComparePercent / 100f);
                break;
            case ECompareOperator.Greater:
                flag = fCompareSource > (fCompareTarget * this.fComparePercent / 100f);
                break;
            case ECompareOperator.LessEqual:
                flag = fCompareSource <= (fCompareTarget * this.fComparePercent / 100f);
                break;
            case ECompareOperator.GreaterEqual:
                flag = fCompareSource >= (fCompareTarget * this.fComparePercent / 100f);
                break;
            default:
                break;
        }
        flag = flag && this.modifier != null;
	  	
        if (flag)
        {
            modifier.SetValue(fModifyValue);
            // Health rises by ModifyValue only once until StopBuff clears the flag.
            if (eDataField == EEntityDataFields.HP && !bHealthGranted)
            {
                pTargetBuff.SetHealth((int)(((float)fModifyValue) + pTargetBuff.GetHealth()));
                bHealthGranted = true;
            }
        }

        // Shown for every evaluation that reaches here, whether or not the condition held.
        this.AddIconStatus(((byte)eDataField).ToString(), fModifyValue);
    }
}
