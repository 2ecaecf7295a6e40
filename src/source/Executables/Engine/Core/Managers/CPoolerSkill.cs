/*
 * Keeps a singleton pool of skill entities, filled with ten on construction and grown by ten
 * whenever Get comes back empty. Each SpawnSkill call takes a pooled skill and writes the skill
 * id, level, caster and target into a CAction. It adds the action to the skill and passes the
 * optional parameter dictionary through SetStartParameter. The first overload picks the action
 * from the given command; the second always uses SKILL_SPAWN_TARGETPOSITION and appends a world
 * position.
 */
using UnityEngine;
using System.Collections.Generic;
using MOBA;

public class CPoolerSkill
{
    #region Member Var

    const int m_nDefaultSize = 10;            //Default pool size

    CPool<CSkill> m_Pooler;                    //Pool Container

    #endregion


    #region Constructor

    /// <summary>
    /// Private, so the pool is only built through GetInstance; all ten starting entities are named
    /// skill.
    /// </summary>
    CPoolerSkill()
    {

        //initialize pooler
        m_Pooler = new CPool<CSkill>();

        //initialize starting pool
        for (int i = 0; i < m_nDefaultSize; i++)
        {
            CSkill newEntity = (CSkill)CEntityManager.Instance.CreateObject(MOBA.EEntityType.Skill, "skill"
                , string.Empty, true, true, true, 0, string.Empty, 0, 0);
            m_Pooler.Add(newEntity);
        }
    }

    #endregion

    #region Singleton
    private static object s_SingletonLock = new object();
    private static CPoolerSkill s_Instance = null;

    /// <summary>
    /// Singleton instance.
    /// </summary>
    public static CPoolerSkill Instance
    {
        get
        {
            lock (s_SingletonLock)
            {
                return s_Instance;
            }
        }
    }

    /// <summary>
    /// Creates the instance on first call under the lock; Instance only returns whatever already
    /// exists.
    /// </summary>
    public static CPoolerSkill GetInstance()
    {
        lock (s_SingletonLock)
        {
            if (s_Instance == null)
            {
                s_Instance = new CPoolerSkill();
            }
            return s_Instance;
        }
    }

	/// <summary>
	/// Clears the pool before dropping the instance, so the next GetInstance starts with ten new
	/// entities.
	/// </summary>
	public static void DestroyInstance()
	{
		if(s_Instance!=null)
		{
			s_Instance.Clear();
		}
		s_Instance = null;
	}
    #endregion

    #region Pooler Control

    void IncreasePoolSize()
    {
        if (m_Pooler == null)
        {
            m_Pooler = new CPool<CSkill>();
        }

        for (int i = 0; i < m_nDefaultSize; i++)
        {
            CSkill newEntity = (CSkill)CEntityManager.Instance.CreateObject(MOBA.EEntityType.Skill
                , "skill"
                , string.Empty
                , true, true, true
                , 0
                , string.Empty
                , 0
                , 0);
            m_Pooler.Add(newEntity);
        }
    }

    void Clear()
    {
        m_Pooler.Clear();
    }

    #endregion

    #region Public Methods

    CSkill Get()
    {
        return m_Pooler.Get();
    }

    public void Return(CSkill obj)
    {
        m_Pooler.Return(obj);
    }

    /// <summary>
    /// SKILL_SPAWN_INSTANCE and SKILL_SPAWN_TARGETENTITY produce the same payload (skill id as a
    /// uint, level, caster, target) and differ only in the command. For any other command, no
    /// action is written.
    /// </summary>
    public void SpawnSkill(ushort casterUDID, uint skillID, ushort skillLevel, ushort targetUDID, MOBA.EAction cmdSkill,
        Dictionary<string, object> parameters = null)
    {
        // Grows the pool once and retries when no skill is free.
        CSkill invokedSkill = Get();
        if (invokedSkill == null)
        {
            IncreasePoolSize();
            invokedSkill = Get();
        }

        switch (cmdSkill)
        {
            case MOBA.EAction.SKILL_SPAWN_INSTANCE:
                {//SkillID,SkillLevel,CasterUDID,TargetUDID
                    CAction a = CAction.Create(cmdSkill);
                    a.Write(skillID);
                    a.Write(skillLevel);
                    a.Write(casterUDID);
                    a.Write(targetUDID);
                    invokedSkill.AddAction(a);
                    invokedSkill.SetStartParameter(parameters);
                }
                break;
            case MOBA.EAction.SKILL_SPAWN_TARGETENTITY:
                {//SkillID,SkillLevel,CasterUDID,TargetUDID
                    CAction a = CAction.Create(cmdSkill);
                    a.Write(skillID);
                    a.Write(skillLevel);
                    a.Write(casterUDID);
                    a.Write(targetUDID);
                    invokedSkill.AddAction(a);
                    invokedSkill.SetStartParameter(parameters);
                }
                break;
            default:
                break;
        }
    }

    public void SpawnSkill(ushort casterUDID, uint skillID, ushort skillLevel, Vector3 pos, ushort targetUDID,
        Dictionary<string, object> parameters = null)
    {
        CSkill invokedSkill = Get();
        if (invokedSkill == null)
        {
            IncreasePoolSize();
            invokedSkill = Get();
        }

        {
            // Writes the same leading fields as the entity overload, then the position as three
            // floats in x, y, z order.
            CAction action = CAction.Create(MOBA.EAction.SKILL_SPAWN_TARGETPOSITION);
            action.Write(skillID);
            action.Write(skillLevel);
            action.Write(casterUDID);
            action.Write(targetUDID);
            action.Write(pos.x);
            action.Write(pos.y);
            action.Write(pos.z);
            invokedSkill.AddAction(action);
            invokedSkill.SetStartParameter(parameters);
        }
    }
    #endregion
}
