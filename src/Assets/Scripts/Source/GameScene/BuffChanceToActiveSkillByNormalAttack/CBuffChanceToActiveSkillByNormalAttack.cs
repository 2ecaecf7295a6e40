/*
 * While the buff lasts, it listens to the caster's attacks and, on a normal or normal-AOE hit,
 * rolls a chance to fire sub-skills. One configured set of sub-skills fires on the caster and the
 * other on the hit target. InstanceBuff subscribes to OnAttack and StopBuff unsubscribes, so the
 * handler runs only between those two calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JCore;
using MOBA;

public class CBuffChanceToActiveSkillByNormalAttack : CBuffBase
{
	private CCharacter m_pTarget;
	private CCharacter m_pCaster;
	
	private ushort m_nCasterID;
	
	private JTimer m_pCoolDownTimer;
	
	private float m_fBuffTime;
	
	private int m_nChance;
	
	private string[] m_lsSkillToMySelf;
	private string[] m_lsSkillToTarget;
	
	public CBuffChanceToActiveSkillByNormalAttack(CCharacter character, int id, Dictionary<string, object> values) : base(character, id, values)
	{
		m_pCoolDownTimer = new JTimer();
	}
	
	public override void InitBuff()
	{
		m_fBuffTime = float.Parse(Values["BuffTime"].ToString());
		m_nChance = int.Parse(Values["Chance"].ToString());
		// Each list is split on '|': the first element is the skill ID and each remaining element
		// is a sub-skill ID, so "12|1|2" fires sub-skills 1 and 2 of skill 12.
		m_lsSkillToMySelf = Values["SkillToMySelfs"].ToString().Split('|');
		m_lsSkillToTarget = Values["SkillToTargets"].ToString().Split('|');
		
		m_nCasterID = Convert.ToUInt16(Values["Caster"].ToString());
		m_pCaster = CEntityManager.Instance.FindEntityByUDID(m_nCasterID) as CCharacter;
	}
	
	public override void InstanceBuff()
	{
		buffTimer.SetCountDown(m_fBuffTime);
		
		if (m_pCaster != null)
		{
			m_pCaster.OnAttack += OnAttack;
		}
	}
	
	public override void UpgradeBuff()
	{
	}
	
	public override void UpdateBuff(float deltaTime)
	{
		buffTimer.Update(deltaTime);
		if(buffTimer.IsJustDone())
		{	
			this.eState = EBuffState.Stop;
		}
	}
	
	public override void StopBuff()
	{
		if (m_pCaster != null)
		{
			m_pCaster.OnAttack -= OnAttack;
		}
	}
	
	public override void DestroyBuff()
	{
	}
		
	private void OnAttack(CEntity target, EHitType hitType)
	{
		if (target == null)
		{
			return;
		}
		
		bool isCheck = false;
		// Only Normal and AoeNormal hits can trigger the skills; every other hit type is ignored.
		isCheck = isCheck || hitType == EHitType.Normal;
		isCheck = isCheck || hitType == EHitType.AoeNormal;
		if (!isCheck)
		{
			return;
		}
		
		// Random Chance to Active Skill
		if(!CGameUtility.LogicalRandomChance(m_nChance))
		{
			return;
		}
		
		string check = string.Empty;
		try
		{
			check = "MySelf";
			// A list with a single element names a skill but no sub-skills, so nothing fires for
			// it.
			if (m_lsSkillToMySelf.Length > 1)
			{
				int skillID = int.Parse(m_lsSkillToMySelf[0]);
				for (int i = 1; i < m_lsSkillToMySelf.Length; ++i)
				{
					int subID = int.Parse(m_lsSkillToMySelf[i]);
					m_pCaster.ActiveSubSkill(skillID, subID, m_pCaster.UDID, null);
				}
			}
			
			check = "Target";
			if (m_lsSkillToTarget.Length > 1)
			{
				int skillID = int.Parse(m_lsSkillToTarget[0]);
				for (int i = 1; i < m_lsSkillToTarget.Length; ++i)
				{
					int subID = int.Parse(m_lsSkillToTarget[i]);
					// Each sub-skill is still activated by the caster, but it is aimed at the
					// attacked entity's UDID.
					m_pCaster.ActiveSubSkill(skillID, subID, target.UDID, null);
				}
			}
		}
		catch(Exception)
		{
		}
	}
}
