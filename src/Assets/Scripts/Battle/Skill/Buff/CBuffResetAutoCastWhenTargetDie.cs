/*
 * Watches another character for its OnKilled event. If the entity the event reports has the same
 * UDID as this buff's owner, the buff queues an auto-cast item at the top of the owner's queue.
 * Either way, the first OnKilled, or the end of the buff timer, stops the buff. The target is
 * resolved and subscribed in InstanceBuff and unsubscribed in StopBuff.
 */
using UnityEngine;
using System.Collections.Generic;
using MOBA;

public class CBuffResetAutoCastWhenTargetDie : CBuffBase
{
    private EEntityDataFields dataField;
    private ushort targetUDID;
    private CCharacter target;

    private EAutoCastType autoCastType;
    private int animState;
    private List<string> particles;
    public CBuffResetAutoCastWhenTargetDie(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        GetParticle("particle");
        targetUDID = ushort.Parse(Values["targetudid"].ToString());
        // The enum name is matched case-insensitively; an unknown name throws.
        autoCastType = (EAutoCastType)System.Enum.Parse(typeof(EAutoCastType), Values["autocasttype"].ToString(), true);
        animState = int.Parse(Values["animstate"].ToString());
        // Comma-separated particle names. For example, "a,b" becomes ["a", "b"], and this list is
        // handed to the auto-cast item.
        particles = new List<string>(Values["particles"].ToString().Split(','));
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));
        target = CEntityManager.Instance.FindEntityByUDID(targetUDID) as CCharacter;
        // The handler must be removed in StopBuff; the target lookup has to succeed, because its
        // result is dereferenced here.
        target.OnKilled += OnKilled;
    }

    private void OnKilled(CEntity obj)
    {
        if(obj.UDID == Character.UDID)
        {
            Character.AutoCastComponent.AddTopAutoCastItem(autoCastType, animState, particles);
        }
        // Any kill event ends the buff, whether or not the UDID check above matched.
        eState = EBuffState.Stop;
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        if(buffTimer.IsJustDone())
        {
            eState = EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {
        StopParticle();
        target.OnKilled -= OnKilled;
    }

    public override void DestroyBuff()
    {
    }
}
