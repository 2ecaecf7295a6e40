/*
 * Gives the target character a stat bonus that depends on a comparison between it and whatever
 * entity it is currently targeting. InitBuff reads each setting only if its key exists.
 * InstanceBuff starts the countdown and fetches the modifier for eDataField from pTargetBuff, and
 * every UpdateBuff tick runs UpdateModifier until the timer is done. UpdateModifier re-evaluates
 * only when the targeted entity changes: it compares one stat on both sides and sets the bonus and
 * the status icon from the result. StopBuff zeroes and removes the modifier and clears all status
 * icons.
 */
using System.Collections.Generic;

using MOBA;
using UnityEngine;

using static JNetworkLayer.JSerializeProperties;

public class CBuffModifyDataStatPercentWithStatCompare : CBuffBase
{
    /// <summary>
    /// Parsed from the CompareType value as a byte; None turns the comparison off in
    /// UpdateModifier.
    /// </summary>
    private enum ECompare : byte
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
    /// <summary>
    /// The enemy last evaluated; UpdateModifier compares the current target against it to detect a
    /// change.
    /// </summary>
    private CCharacter pTargetEnemy;
    private GameObject goParticle;

    private EEntityDataFields eDataField;
    private EEntityDataFields eCompareDataField;
    private ECompare eCompareType;
    private float fCompareValue;
    private float fModifyPercent;

    private IPropertyModifier modifier;

    public CBuffModifyDataStatPercentWithStatCompare(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
        Debug.Log("65");
    }

    public override void InitBuff()
    {
        // Collects the name of each absent key followed by an underscore; a missing key leaves its
        // field at its default, so for example no CompareType leaves ECompare.None.
        string strException = string.Empty;

        fBuffTime = float.Parse(Values["Bufftime"].ToString());

        nCasterID = ushort.Parse(Values["Caster"].ToString());
        nTargetID = ushort.Parse(Values["Target"].ToString());

        pCasterBuff = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;
        pTargetBuff = CEntityManager.Instance.FindEntityByUDID(nTargetID) as CCharacter;

        if (Values.ContainsKey("Particle"))
        {
            strParticle = Values["Particle"].ToString();
        }
        else
        {
            strException += "Particle_";
        }

        if (Values.ContainsKey("DataField"))
        {
            eDataField = (EEntityDataFields)byte.Parse(Values["DataField"].ToString());
        }
        else
        {
            strException += "DataField_";
        }

        if (Values.ContainsKey("CompareDataField"))
        {
            eCompareDataField = (EEntityDataFields)byte.Parse(Values["CompareDataField"].ToString());
        }
        else
        {
            strException += "CompareDataField_";
        }

        if (Values.ContainsKey("CompareType"))
        {
            eCompareType = (ECompare)byte.Parse(Values["CompareType"].ToString());
        }
        else
        {
            strException += "CompareType_";
        }

        if (Values.ContainsKey("CompareValue"))
        {
            fCompareValue = float.Parse(Values["CompareValue"].ToString());
        }
        else
        {
            strException += "CompareValue_";
        }

        if (Values.ContainsKey("ModifyPercent"))
        {
            fModifyPercent = float.Parse(Values["ModifyPercent"].ToString());
        }
        else
        {
            strException += "ModifyPercent_";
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
        // IsDone is checked every tick, so once the countdown ends, each later update keeps the
        // state at Stop and skips the modifier.
        if (buffTimer.IsDone()) { eState = EBuffState.Stop; return; }

        UpdateModifier(deltaTime);
    }

    public override void StopBuff()
    {
        if (modifier != null)
        {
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
        if (this.eCompareType == ECompare.None) { return; };
        if (this.eDataField == EEntityDataFields.None) { return; };

        if (this.eCompareDataField == EEntityDataFields.None) { return; };
        // HP is excluded, so for that field the modifier is never set here.
        if (this.eDataField == EEntityDataFields.HP) { return; }

        // The comparison runs only when the targeted entity differs from the last one, so changes
        // in either stat while the same enemy stays targeted do not re-evaluate the bonus.
        if (this.pTargetBuff.GetTargetEntity() == this.pTargetEnemy) { return; }; // Wait target change

        // Reset first, so a failed comparison or a lost target leaves no bonus from the previous
        // enemy.
        this.modifier.SetValue(0f);
        this.pTargetEnemy = this.pTargetBuff.GetTargetEntity() as CCharacter;
        // With no character targeted, the icon still updates to show 0.
        if (this.pTargetEnemy == null) { this.AddIconStatus(((byte)eDataField).ToString(), 0f); return; }

        float fCompareSource = float.Parse(pTargetBuff.GetPropertyValue(this.eCompareDataField).ToString());
        float fCompareTarget = float.Parse(pTargetEnemy.GetPropertyValue(this.eCompareDataField).ToString());

        bool flag = false;
        switch (this.eCompareType)
        {
            case ECompare.Equals:
                // The threshold is the enemy's stat scaled by 1 + CompareValue, a fraction rather
                // than a percent: enemy 100 with CompareValue 0.2 gives 120, so Greater passes for
                // a source of 130 and fails for 120.
                flag = fCompareSource == fCompareTarget * (1.0f + this.fCompareValue);
                break;
            case ECompare.Less:
                flag = fCompareSource < fCompareTarget * (1.0f + this.fCompareValue);
                break;
            case ECompare.Greater:
                flag = fCompareSource > fCompareTarget * (1.0f + this.fCompareValue);
                break;
            case ECompare.LessEqual:
                flag = fCompareSource <= fCompareTarget * (1.0f + this.fCompareValue);
                break;
            case ECompare.GreaterEqual:
                flag = fCompareSource >= fCompareTarget * (1.0f + this.fCompareValue);
                break;
            case ECompare.NotEqual:
                flag = fCompareSource != fCompareTarget * (1.0f + this.fCompareValue);
                break;
            default:
                break;
        }

        float value = 0f;

        if (flag)
        {
            // The bonus is a percent of the owning Character's current eDataField value, for
            // example 80 * 25 / 100 = 20, and it is written to the modifier taken from
            // pTargetBuff.
            value = float.Parse(this.Character.GetPropertyValue(this.eDataField).ToString()) * fModifyPercent / 100.0f;
            if (modifier != null)
            {
                modifier.SetValue(value);
            }
        }

        // The icon, keyed by the field's byte value, shows the bonus actually applied, or 0 when
        // the comparison failed.
        this.AddIconStatus(((byte)eDataField).ToString(), value);
    }
}
