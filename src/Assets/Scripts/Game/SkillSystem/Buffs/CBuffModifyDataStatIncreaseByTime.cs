/*
 * Applies a stat bonus that steps up over time: modifyValue at once, then a larger multiple every
 * timeinterval seconds until count steps have been made. The interval timer re-arms itself after
 * each tick. StopBuff, which ResetBuff also uses, zeroes and removes the modifier.
 */
using UnityEngine;
using JCore;
using System.Collections.Generic;
using static JNetworkLayer.JSerializeProperties;
using MOBA;

public class CBuffModifyDataStatIncreaseByTime : CBuffBase
{
    private EEntityDataFields dataField = new EEntityDataFields();
    private float modifyValue;
    private IPropertyModifier modifier;
    private float timeInterval;
    private JTimer timerInterval;
    private int count;
    private int tmpCount;
    public CBuffModifyDataStatIncreaseByTime(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    { }

    public override void InitBuff()
    {
        GetParticle("modifyparticle");
        dataField = (EEntityDataFields)(int.Parse(Values["datafield"].ToString()));
        modifyValue = float.Parse(Values["modifyvalue"].ToString());
        timeInterval = float.Parse(Values["timeinterval"].ToString());
        count = int.Parse(Values["count"].ToString());
        // Created once here and re-armed in InstanceBuff, so a reapplied buff restarts its
        // interval.
        timerInterval = new JTimer();
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));
        timerInterval.SetCountDown(timeInterval);
        modifier = Character.GetPropertyModifier(dataField.ToString());
        if (modifier != null)
        {
            modifier.SetValue(modifyValue);
        }
        // Steps start from zero on each instance.
        tmpCount = 0;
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
        timerInterval.Update(deltaTime);
        if(timerInterval.IsJustDone())
        {
            if(tmpCount < count)
            {
                // The multiplier is tmpCount + 2 because the start already applied one step.
                // Example: modifyValue 5 and count 2 give 5 at the start, 10 after one interval
                // and 15 after two, and the value then stays at 15.
                modifier.SetValue(modifyValue * (tmpCount + 2));
                tmpCount++;                
            }
            // The timer is re-armed even after count steps, so ticks continue but no longer change
            // the value.
            timerInterval.SetCountDown(timeInterval);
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
    }

    public override void DestroyBuff()
    {

    }

    public override void ResetBuff()
    {
        StopBuff();
    }
}
