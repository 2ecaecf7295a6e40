/*
 * Gives the holder a flat stat bonus only while Character.IsCacheBuff reports a given buff id.
 * Once a second, UpdateBuff calls IsCacheBuff and calls StartBuff when the result changes to true,
 * or EndBuff whenever it is false, keeping the on state in isBuffed. The whole buff ends when its
 * own timer does, and StopBuff then zeroes and removes the modifier.
 */
using UnityEngine;
using System.Collections.Generic;
using static JNetworkLayer.JSerializeProperties;
using JCore;
using MOBA;

public class CBuffModifyDataStatIfBuffTrigger : CBuffBase
{
    private EEntityDataFields dataField = new EEntityDataFields();
    private float modifyValue;
    private IPropertyModifier modifier;
    /// <summary>
    /// Id read from the "CacheBuff" key as a ushort and checked once per second.
    /// </summary>
    private ushort cacheBuff;
    private bool isBuffed;
    private JTimer intervalCheck;
    public CBuffModifyDataStatIfBuffTrigger(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    { }

    public override void InitBuff()
    {
        GetParticle("modifyparticle");
        dataField = (EEntityDataFields)(int.Parse(Values["datafield"].ToString()));
        modifyValue = float.Parse(Values["modifyvalue"].ToString());
        cacheBuff = ushort.Parse(Values["CacheBuff"].ToString());
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));
        modifier = Character.GetPropertyModifier(dataField.ToString());
        isBuffed = false;
        intervalCheck = new JTimer();
        // StartBuff is not called here, so the bonus is applied no earlier than the first check,
        // one second after the start.
        intervalCheck.SetCountDown(1.0f);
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
        intervalCheck.Update(deltaTime);
        if(intervalCheck.IsJustDone())
        {
            if(Character.IsCacheBuff(cacheBuff))
            {
                // isBuffed keeps StartBuff from rewriting modifyValue on every passing check.
                if(!isBuffed)
                {
                    StartBuff();
                    isBuffed = true;
                }
            }
            else
            {
                // EndBuff runs on every failing check and rewrites 0 each second while the other
                // buff is absent.
                EndBuff();
                isBuffed = false;
            }
            // The timer re-arms after each check, so checks continue until the buff stops.
            intervalCheck.SetCountDown(1.0f);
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

    private void StartBuff()
    {
        if(modifier != null)
        {
            modifier.SetValue(modifyValue);
        }        
    }
    private void EndBuff()
    {       
        modifier.SetValue(0);       
    }
}
