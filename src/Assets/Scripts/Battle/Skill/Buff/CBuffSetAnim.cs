/*
 * Forces the owner's animation state for a set time and keeps a set-anim count on the character
 * raised while doing so. InstanceBuff increments the count and StopBuff decrements it, so every
 * start is balanced by one stop.
 */
using UnityEngine;
using System.Collections.Generic;
using JCore;
using MOBA;

public class CBuffSetAnim : CBuffBase
{
    private EAnimState animState;

    public CBuffSetAnim(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        GetParticle("animparticle");
        // The value is parsed as a ushort and then cast to sbyte, keeping only the low 8 bits. For
        // example, 255 gives -1 and 300 gives 44.
        animState = (EAnimState)(sbyte)ushort.Parse(Values["animstate"].ToString());
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(float.Parse(Values["animtime"].ToString()));
        Character.UnityGameObject.GetComponent<CCharacterController>().SetAnimState(animState);
        Character.AddSetAnimCount();
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        // Ends early if the owner dies, so the count is released without waiting for animtime.
        if(buffTimer.IsJustDone() || !Character.IsAlive())
        {
            eState = EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {
        StopParticle();
        Character.RemoveSetAnimCount();
    }

    public override void DestroyBuff()
    {
    }
}
