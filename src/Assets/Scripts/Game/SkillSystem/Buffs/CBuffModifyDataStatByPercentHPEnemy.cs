/*
 * Turns a stat bonus on while the holder's current target is above a health percentage and turns
 * it off otherwise. The target comes from the attack and target-switch events. UpdateBuff also
 * rechecks it once a second, so the bonus follows the target's health between events. StartBuff
 * writes modifyValue into the holder's modifier and EndBuff writes 0, and isBuffed makes StartBuff
 * run only when the bonus goes from off to on. The buff stops when its timer finishes, and
 * StopBuff zeroes the modifier and unsubscribes all three handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using static JNetworkLayer.JSerializeProperties;
using JCore;
using MOBA;

public class CBuffModifyDataStatByPercentHPEnemy : CBuffBase
{
    private EEntityDataFields dataField = new EEntityDataFields();
    private float modifyValue;
    /// <summary>
    /// Threshold on the same scale as GetHealthPercentage, compared with strict greater-than.
    /// Example with 50: a target at 60 gets the bonus, and a target at exactly 50 does not.
    /// </summary>
    private float percentHP;
    private IPropertyModifier modifier;
    private string particle;
    private CCharacter target;
    /// <summary>
    /// True while modifyValue is applied; it stops StartBuff from rewriting the same value on every
    /// passing check.
    /// </summary>
    private bool isBuffed;
    private JTimer intervalCheck;
    public CBuffModifyDataStatByPercentHPEnemy(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    { }

    public override void InitBuff()
    {
        GetParticle("modifyparticle");
        dataField = (EEntityDataFields)(int.Parse(Values["datafield"].ToString()));
        modifyValue = float.Parse(Values["modifyvalue"].ToString());
        percentHP = float.Parse(Values["percenthp"].ToString());
        particle = Values["particle"].ToString();     
    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));
        modifier = Character.GetPropertyModifier(dataField.ToString());       
        isBuffed = false;
        intervalCheck = new JTimer();
        // The first periodic check comes one second after the start; until then, only the attack
        // and switch events can turn the bonus on.
        intervalCheck.SetCountDown(1.0f);
        Character.OnPassPiece += new System.Action(OnPassPiece);
        Character.OnSwitchTarget += new System.Action<CEntity>(OnSwitchTarget);
        Character.OnAttack += new System.Action<CEntity, MOBA.EHitType>(OnAttack);
    }
    
    private void OnAttack(CEntity arg1, MOBA.EHitType arg2)
    {        
        // A null argument leaves target null, which takes the else branch and turns the bonus off.
        target = (CCharacter)(arg1);
        if(target != null && target.GetHealthPercentage() > percentHP)
        {
            if(!isBuffed)
            {
                StartBuff();
                isBuffed = true;
            }
        }
        else
        {
            // EndBuff runs on every failing check, not only on a change, so the modifier is
            // rewritten to 0 each time while the condition stays false.
            EndBuff();
            isBuffed = false;
        }
    }

    private void OnSwitchTarget(CEntity obj)
    {
        target = (CCharacter)(obj);
        if (target != null && target.GetHealthPercentage() > percentHP)
        {
            if (!isBuffed)
            {
                StartBuff();
                isBuffed = true;
            }
        }
        else
        {
            EndBuff();
            isBuffed = false;
        }
    }

    /// <summary>
    /// The bonus is zeroed without clearing isBuffed, so a later passing check does not restore it
    /// until a failing check has reset isBuffed.
    /// </summary>
    private void OnPassPiece()
    {
        if(modifier != null)
        {
            modifier.SetValue(0);            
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
        // A separate timer re-arms itself after each check, so health is polled once per second
        // alongside the event checks.
        intervalCheck.Update(deltaTime);
        if(intervalCheck.IsJustDone())
        {
            // Same rule as the event handlers, applied to the last target they stored.
            if (target != null && target.GetHealthPercentage() > percentHP)
            {
                if (!isBuffed)
                {
                    StartBuff();
                    isBuffed = true;
                }
            }
            else
            {
                EndBuff();
                isBuffed = false;
            }
            intervalCheck.SetCountDown(1.0f);
        }
    }

    public override void StopBuff()
    {
        StopParticle();
        if (modifier != null)
        {
            modifier.SetValue(0);
            modifier = null;
        }
        Character.OnPassPiece -= new System.Action(OnPassPiece);
        Character.OnSwitchTarget -= new System.Action<CEntity>(OnSwitchTarget);
        Character.OnAttack -= new System.Action<CEntity, MOBA.EHitType>(OnAttack);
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
