/*
 * Applies a flat stat bonus to the holder for a set time and can end it early when the caster is
 * killed. InitBuff parses a '-' separated list of codes. For each code 0, InstanceBuff subscribes
 * Caster_OnKilled to the caster's death event, and StopBuff unsubscribes in the same way. The
 * death handler only sets the state to Stop and leaves the cleanup to StopBuff.
 */
using UnityEngine;
using System.Collections.Generic;
using static JNetworkLayer.JSerializeProperties;
using JCore;
using MOBA;

public class CBuffModifyDataStatEndDependentOnCaster : CBuffBase
{
    private EEntityDataFields dataField = new EEntityDataFields();
    private float modifyValue;
    private IPropertyModifier modifier;
    /// <summary>
    /// Codes parsed from "dependentcaster", for example "0" gives {0}. Codes other than 0 are
    /// accepted but ignored by both switches.
    /// </summary>
    private int[] dependentCaster;
    public CBuffModifyDataStatEndDependentOnCaster(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    { }

    public override void InitBuff()
    {
        GetParticle("modifyparticle");
        dataField = (EEntityDataFields)(int.Parse(Values["datafield"].ToString()));
        modifyValue = float.Parse(Values["modifyvalue"].ToString());
        string[] split = Values["dependentcaster"].ToString().Split('-');
        dependentCaster = new int[split.Length];
        for(int i = 0; i < split.Length; i ++)
        {
            dependentCaster[i] = int.Parse(split[i]);
        }
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));
        modifier = Character.GetPropertyModifier(dataField.ToString());
        if (modifier != null)
        {
            // The full value is applied at once; the timer and the caster's death are the only
            // ways it ends.
            modifier.SetValue(modifyValue);
        }
        // With no caster, nothing is subscribed and the buff ends only on its timer.
        if(Caster != null)
        {
            for(int i = 0; i < dependentCaster.Length; i ++)
            {
                switch(dependentCaster[i])
                {
                    case 0:
                        // A code repeated in the list adds the handler once per occurrence, and
                        // StopBuff's matching loop removes one per occurrence.
                        Caster.OnKilled += new System.Action<CEntity>(Caster_OnKilled);
                        break;
                    default:
                        break;
                }
            }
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
        // This loop mirrors the one in InstanceBuff so that every added handler is removed.
        if (Caster != null)
        {
            for (int i = 0; i < dependentCaster.Length; i++)
            {
                switch (dependentCaster[i])
                {
                    case 0:
                        Caster.OnKilled -= new System.Action<CEntity>(Caster_OnKilled);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public override void DestroyBuff()
    {

    }

    private void Caster_OnKilled(CEntity obj)
    {
        // The buff is marked for stopping just as when the timer expires.
        eState = EBuffState.Stop;
    }
}
