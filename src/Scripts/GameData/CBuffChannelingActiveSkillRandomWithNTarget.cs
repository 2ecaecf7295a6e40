/*
 * Channels a sub-skill at characters found around the initial target, in shuffled order. InitBuff
 * reads the parameters from Values. InstanceBuff resolves the caster and target, collects the
 * characters in range of the target's position into lsTarget and shuffles them. On each interval
 * tick, UpdateBuff casts the configured sub-skill on the next list entry until NTarget casts are
 * spent. The channel also ends when the buff time runs out or the caster dies, moves or is
 * silenced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using JCore;
using MOBA;

public class CBuffChannelingActiveSkillRandomWithNTarget : CBuffBase
{
	public CBuffChannelingActiveSkillRandomWithNTarget(CCharacter character, int id, Dictionary<string, object> values) : base(character, id, values) { }
    private ushort				nCasterID;
	private ushort				nTargetID;
	private CCharacter			pCaster;
	private CCharacter			pTarget;
	private JTimer				pIntervalTimer;
	private float				fIntervalTime;
	private float				fBuffTime;
	private ushort				nRange;
	private ushort				nScanMode;
	private int					nNTarget;
	private int					nIndexTarget;
	private List<CCharacter>	lsTarget;

	private string				strSoundStart				= string.Empty;
	private string				strSubSkill					= string.Empty;
	
	private AudioSource			pSoundStart;
	
	private Vector3				vActionPosition				= Vector3.zero;

	public override void InitBuff()
	{
		this.nCasterID				=  ushort.Parse( Values["Caster"].ToString());
		this.nTargetID				=  ushort.Parse( Values["Target"].ToString());
		this.pIntervalTimer			= new JTimer();
		this.fIntervalTime			=   float.Parse( Values["IntervalTime"].ToString());
		this.fBuffTime				=   float.Parse( Values["BuffTime"].ToString());

		this.nRange					=  ushort.Parse( Values["Range"].ToString());
		this.nScanMode				=  ushort.Parse( Values["ScanMode"].ToString());

		this.strSubSkill			=   Values["SubSkill"].ToString();

		// NTarget is optional and stays 0 when absent. ActionActiveSkill decrements before it
		// checks, so 0 means no sub-skill is ever cast, and NTarget 3 allows casts on the first
		// three interval ticks only.
		if ( Values.ContainsKey("NTarget"))				this.nNTarget				=    int.Parse( Values["NTarget"].ToString());

		//Start Sound
		if ( Values.ContainsKey("SoundStart"))			this.strSoundStart			=  Values["SoundStart"].ToString();
	}

	public override void InstanceBuff()
	{
		// A zero countdown lets the first cast happen on the first interval tick instead of after
		// a full fIntervalTime.
		this.pIntervalTimer.SetCountDown( 0.0f);
		this.buffTimer.SetCountDown( this.fBuffTime);
		this.pCaster				= CEntityManager.Instance.FindEntityByUDID( this.nCasterID)	as CCharacter;
		this.pTarget				= CEntityManager.Instance.FindEntityByUDID( this.nTargetID)	as CCharacter;
		// The scan centre is captured once here, and lsTarget is built from it only in this
		// method, so later movement of the target does not change who can be hit.
		this.vActionPosition		= this.pTarget.GetPosition();

		//list target
		this.lsTarget				= new List<CCharacter>();
		CGameUtility.FindTargetAOE( this.pCaster.Team, this.vActionPosition, ( EScanMode) this.nScanMode, this.lsTarget, this.nRange);
		this.ShuffleNTarget( this.lsTarget);
		
		//Play Sound Start
		if ( this.strSoundStart.Length > 0)
		{
			string strTribe			= this.pCaster.GetCharacterData()._Model;
			this.pSoundStart		= CAudioManager.Instance.PlaySFX3D( CDataManager.SFX_HERO_BASE_PATH + strTribe + "/", this.strSoundStart, this.pTarget.CharController.transform, true);
		}
	}

	public override void UpgradeBuff(){}

	public override void UpdateBuff( float deltaTime)
	{
		this.buffTimer.Update( deltaTime);

		// Any one of these conditions ends the channel. The check runs before the interval timer,
		// so no cast happens on the frame the channel breaks.
		if ( this.buffTimer.IsJustDone() || !this.pCaster.IsAlive() || this.pCaster.CharController.IsState( "Move") || this.pCaster.IsSilent())
		{
			this.eState				= EBuffState.Stop;
			return;
		}

		this.pIntervalTimer.Update( deltaTime);
		if ( this.pIntervalTimer.IsJustDone())
		{
			this.ActionActiveSkill();

			this.pIntervalTimer.SetCountDown( this.fIntervalTime);
		}
	}

	public override void StopBuff()
	{
		this.StopParticle();

		if ( this.pSoundStart != null)			this.pSoundStart.Stop();
	}

	public override void DestroyBuff(){}

	private void ActionActiveSkill()
	{
		//NTarget
		this.nNTarget--;
		if ( this.nNTarget < 0)			return;

		//List Target
		if ( this.lsTarget == null)		return;
		if ( this.lsTarget.Count == 0)	return;

		// The index is advanced before use. With 3 targets starting from 0, the order is 1, 2, 0,
		// 1, and so on; the modulo wraps the list, so an NTarget larger than the list hits the
		// same characters again.
		this.nIndexTarget++;
		this.nIndexTarget			= this.nIndexTarget % this.lsTarget.Count;

		this.ActiveSkill( this.pCaster, this.lsTarget[ this.nIndexTarget], this.strSubSkill);
	}

	private void ActiveSkill( CCharacter caster, CCharacter target, string subSkill)
	{
		try
		{
			// SubSkill is two integers joined by '-', such as "2-1" for group gem index 2 and
			// sub-skill index 1. A missing part or non-numeric text throws, and the catch below
			// skips that cast without stopping the buff.
			string[] field						= subSkill.Split( '-');
			int groupGemIndex					= int.Parse( field[0]);
			int subSkillIndex					= int.Parse( field[1]);

			caster.ActiveSubSkill( groupGemIndex, subSkillIndex, target.UDID, null);
		}
		catch ( Exception)
		{
		}
	}

	private void ShuffleNTarget( List<CCharacter> lsTarget)
	{
		CCharacter target					= null;

		for ( int i = 0; i < lsTarget.Count; i++)
		{
			// Makes Count random swaps between two positions taken from LogicalRandomInRange(0,
			// 100) modulo the list size. When index1 equals index2, the swap leaves the list
			// unchanged.
			int index1						= CGameUtility.LogicalRandomInRange( 0, 100) % lsTarget.Count;
			int index2						= CGameUtility.LogicalRandomInRange( 0, 100) % lsTarget.Count;

			target							= lsTarget[ index1];
			lsTarget[ index1]				= lsTarget[ index2];
			lsTarget[ index2]				= target;
		}
	}
}
