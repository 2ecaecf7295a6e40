/*
 * One-shot buff: when instanced, it plays its particle and activates the skill from the skillid
 * key at the level from the level key, or level 1 without it. It stops on its first update, and
 * StopBuff ends the particle.
 */
using MOBA;
using System.Collections.Generic;
using JCore;
using UnityEngine;

/// <summary>
/// CBuffActiveSkill
/// Description: This buff is used by character object will be used to active a skill
/// </summary>
public class CBuffActiveSkill : CBuffBase
{
    #region Public Methods

    public CBuffActiveSkill(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        GetParticle("particle");
        skillID = int.Parse(Values["skillid"].ToString());

        if (Values.ContainsKey("level"))
        {
            level = int.Parse(Values["level"].ToString());
        }
        else
        {
            level = 1;
        }
    }

    public override void InstanceBuff()
    {
        PlayParticle();
        Character.ActiveSkillID(skillID, level);
    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        // No timer is kept; the first update ends the buff, after InstanceBuff has already
        // activated the skill.
        eState = EBuffState.Stop;
    }

    public override void StopBuff()
    {
        StopParticle();
    }

    public override void DestroyBuff()
    {

    }

    #endregion

    #region Private Fields
    private int skillID;
    private int level;
    #endregion
}
