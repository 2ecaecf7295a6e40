/*
 * Raises a stat by a percentage of its current value for a set time, and ends early if the holder
 * dies. When the stat is HP, the holder is also healed by the same amount, and a status icon shows
 * the value until StopBuff removes it along with the modifier.
 */
using UnityEngine;
using System.Collections.Generic;
using static JNetworkLayer.JSerializeProperties;
using JCore;
using MOBA;

public class CBuffModifyDataStatPercent : CBuffBase
{
    private EEntityDataFields dataField = new EEntityDataFields();
    private float modifyPercent;
    private float value;
    private IPropertyModifier modifier;
    public CBuffModifyDataStatPercent(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    { }

    public override void InitBuff()
    {
        GetParticle("modifyparticle");
        dataField = (EEntityDataFields)(int.Parse(Values["datafield"].ToString()));
        modifyPercent = float.Parse(Values["modifypercent"].ToString());
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));
        modifier = Character.GetPropertyModifier(dataField.ToString());
        if (modifier != null)
        {
            // The percentage is taken of the stat's value at the moment the buff starts and does
            // not follow later changes. Example: a stat of 250 with modifyPercent 12 gives 30. The
            // modifier and the heal use the int part, while the icon gets the unrounded float.
            value = ((float.Parse(Character.GetPropertyValue(dataField).ToString()) * modifyPercent) / 100);
            modifier.SetValue((int)value);
            if (dataField == EEntityDataFields.HP)
            {
                Character.ApplyHeal(Character, (int)value);
            }
            AddIconStatus(((byte)dataField).ToString(), value);
        }
    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        // Death ends the buff on the next update, as well as the timer running out.
        if (buffTimer.IsJustDone() || !Character.IsAlive())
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
        RemoveAllIconStatus();
    }

    public override void DestroyBuff()
    {

    }
}
