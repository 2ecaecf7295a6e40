/*
 * Watches another character's OnKilled event. If the entity reported has the owner's UDID, it
 * calls ActiveSkillIndex for a configured skill index on the owner. The first kill event or the
 * buff timer's expiry stops the buff, and StopBuff detaches the handler attached in InstanceBuff.
 */
using UnityEngine;
using System.Collections.Generic;
using MOBA;

public class CBuffResetSkillWhenTargetDie : CBuffBase
{
    private EEntityDataFields dataField;
    private int skillIndex;
    private ushort targetUDID;
    private CCharacter target;
    public CBuffResetSkillWhenTargetDie(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        GetParticle("particle");
        // skillindex and targetudid are required; targetudid must also fit a ushort.
        skillIndex = int.Parse(Values["skillindex"].ToString());
        targetUDID = ushort.Parse(Values["targetudid"].ToString());
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        buffTimer.SetCountDown(float.Parse(Values["bufftime"].ToString()));
        target = CEntityManager.Instance.FindEntityByUDID(targetUDID) as CCharacter;
        // The found target is dereferenced without a check, so the UDID must resolve to a
        // character.
        target.OnKilled += OnKilled;
    }

    private void OnKilled(CEntity obj)
    {
        if (obj.UDID == Character.UDID)
        {
            Character.ActiveSkillIndex(skillIndex);
        }
        // Stops the buff on any kill event, not only when the UDID check passes.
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
