/*
 * Adds modifyValue to a stat on every countvalue-th normal attack, up to count steps, for the
 * buff's duration. OnAttack reads the holder's normal-attack total from its StatisticalComponent
 * and acts only when that total has just changed. The bonus builds up in tmpModifyValue, and
 * StopBuff, which ResetBuff also calls, zeroes and removes it.
 */
using UnityEngine;
using System.Collections.Generic;
using static JNetworkLayer.JSerializeProperties;
using JCore;
using MOBA;

public class CBuffModifyDataStatIncreaseByAttackCount : CBuffBase
{
    private EEntityDataFields dataField = new EEntityDataFields();
    private float modifyValue;
    private float tmpModifyValue;
    private IPropertyModifier modifier;
    /// <summary>
    /// Maximum number of steps the bonus can gain.
    /// </summary>
    private int count;
    /// <summary>
    /// Step interval in normal attacks; 0 turns stepping off.
    /// </summary>
    private int countvalue;
    private int tmpCount;
    public CBuffModifyDataStatIncreaseByAttackCount(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {        
    }

    public override void InitBuff()
    {
        GetParticle("modifyparticle");
        dataField = (EEntityDataFields)(int.Parse(Values["datafield"].ToString()));
        modifyValue = float.Parse(Values["modifyvalue"].ToString());
        count = int.Parse(Values["count"].ToString());
        countvalue = int.Parse(Values["countvalue"].ToString());
    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));
        modifier = Character.GetPropertyModifier(dataField.ToString());
        tmpModifyValue = 0;
        if(modifier != null)
        {
            modifier.SetValue(tmpModifyValue);
        }
        tmpCount = 0;
        Character.OnAttack+=new System.Action<CEntity, MOBA.EHitType>(OnAttack);
    }

    private void OnAttack(CEntity arg1, MOBA.EHitType arg2)
    {
        // Attack events that do not change the normal-attack statistic are ignored.
        if(!Character.StatisticalComponent.HasChange(ECharacterStaticalField.NumberOfNormalAttack))
        {
            return;
        }
        // Example: countvalue 3, count 2, modifyValue 10: when the total reaches 3 and then 6 the
        // bonus becomes 10 and then 20, and at 9 nothing is added because tmpCount has reached 2.
        // Checking countvalue != 0 first avoids a modulo by zero.
        if (countvalue != 0 && (Character.StatisticalComponent.GetStatical(ECharacterStaticalField.NumberOfNormalAttack) % countvalue == 0) && tmpCount < count)
        {
            PlayParticle();
            tmpModifyValue += modifyValue;
            modifier.SetValue(tmpModifyValue);
            tmpCount++;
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
            eState = EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {
        StopParticle();
        if (modifier != null)
        {
            modifier.SetValue(0);
            Character.RemovePropertyModifier(dataField.ToString(), modifier);
            modifier = null;
        }
        Character.OnAttack -= new System.Action<CEntity, MOBA.EHitType>(OnAttack);
    }

    public override void DestroyBuff()
    {

    }

    public override void ResetBuff()
    {
        // A reset runs the full stop, so the bonus is zeroed and the attack handler is removed.
        StopBuff();
    }
}
