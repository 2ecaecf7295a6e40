/*
 * Adds a fixed amount to one character stat for a set time through a property modifier, and shows
 * a particle and a status icon while active. InitBuff reads the field and the amount, InstanceBuff
 * applies them and starts the timer, and StopBuff zeroes and detaches the modifier.
 */
using UnityEngine;
using System.Collections.Generic;

using MOBA;

public class CBuffModifyDataStat : CBuffBase
{
    MOBA.EEntityDataFields dataField;
    float modifyValue;

    JNetworkLayer.JSerializeProperties.IPropertyModifier modifier;

    public CBuffModifyDataStat(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        GetParticle("modifyparticle");
        // Parsed as int and narrowed to byte before the enum cast, so 260 becomes 4.
        dataField = (MOBA.EEntityDataFields)(byte)(int.Parse(Values["datafield"].ToString()));
        modifyValue = float.Parse((Values["modifyvalue"].ToString()));
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));

        modifier = Character.GetPropertyModifier(dataField.ToString());
        if (modifier != null)
        {
            modifier.SetValue(modifyValue);

            // Additional Case
            if (dataField == EEntityDataFields.HP)
            {
                // For HP, the character is also healed by the amount cast to int, so 12.7 heals
                // 12.
                Character.ApplyHeal(Character, (int)modifyValue);
            }

            AddIconStatus(((byte)dataField).ToString(), (float)modifyValue);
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

        // The null check keeps a repeated stop, or one where no modifier was found, from touching
        // the character.
        if (modifier != null)
        {
            modifier.SetValue(0);
            Character.RemovePropertyModifier(dataField.ToString(), modifier);
            modifier = null;
        }

        RemoveAllIconStatus();
    }

    public override void DestroyBuff()
    {

    }
}
