/*
 * Deals damage over an area once per interval while the caster channels. InitBuff parses the
 * damage values, hit flags and optional effect names, resolves the caster and target, and records
 * the target's position. InstanceBuff starts both timers, plays the start sound on the caster and
 * spawns the area particle. UpdateBuff runs ApplyDamageAOE around the stored point each interval
 * until the buff time ends or the caster dies, moves or is silenced. StopBuff stops the sound and
 * hands the particle back to the pooler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using JCore;
using MOBA;

public class CBuffChannelingApplyDamageAOE : CBuffBase
{
	/// <summary>
	/// The interval timer is created in the constructor, so it already exists when InitBuff and
	/// InstanceBuff run.
	/// </summary>
	public CBuffChannelingApplyDamageAOE(CCharacter character, int id, Dictionary<string, object> values) : base(character, id, values) { this.pIntervalTimer = new JTimer(); }
    private JTimer				pIntervalTimer;
	private float				fIntervalTime;
	private float				fBuffTime;

	private ushort				nCasterID;
	private ushort				nTargetID;
	private CCharacter			pCaster;
	private CCharacter			pTarget;

	private ushort				nRange;
	private ushort				nScanMode;

	private ushort				nPhysicDamage;
	private ushort				nFireDamage;
	private ushort				nIceDamage;
	private ushort				nLightningDamage;
	private ushort				nPoisonDamage;
	private ushort				nDarknessDamage;
	private ushort				nArcaneDamage;
	private ushort              nLightDamage;

	private GameObject			goParticleAOE;
	private string[]			pParticleAOE;
	private string				strParticleAOE				= string.Empty;

	private string				strParticleHit				= string.Empty;

	private string				strSoundStart				= string.Empty;
	private string				strSoundHit					= string.Empty;
	
	private AudioSource			pSoundStart;
	
	private ushort				nShakeIntensity;
	
	private byte				isCritical;
	private byte				isAccuracy;
	private byte				isPierceShield;
	private byte				isPierceResistance;

	private bool				isFollow;

	private Vector3				vActionPosition				= Vector3.zero;
	
	public override void InitBuff()
	{
		// Keys are matched exactly. This class reads lowercase "intervaltime", "bufftime",
		// "soundstart" and "soundhit", so the data must use these spellings.
		this.fIntervalTime			=   float.Parse( Values["intervaltime"].ToString());
		this.fBuffTime				=   float.Parse( Values["bufftime"].ToString());
		this.nCasterID				=  ushort.Parse( Values["Caster"].ToString());
		this.nTargetID				=  ushort.Parse( Values["Target"].ToString());
		// Each damage key is required. A missing key throws KeyNotFoundException, and a value
		// outside 0 to 65535 makes ushort.Parse throw OverflowException, aborting InitBuff.
		this.nPhysicDamage			=  ushort.Parse( Values["PhysicDamage"].ToString());
		this.nFireDamage			=  ushort.Parse( Values["FireDamage"].ToString());
		this.nIceDamage				=  ushort.Parse( Values["IceDamage"].ToString());
		this.nLightningDamage		=  ushort.Parse( Values["LightningDamage"].ToString());
		this.nPoisonDamage			=  ushort.Parse( Values["PoisonDamage"].ToString());
		this.nDarknessDamage		=  ushort.Parse( Values["DarknessDamage"].ToString());
		this.nArcaneDamage			=  ushort.Parse( Values["ArcaneDamage"].ToString());
		this.nLightDamage           =  ushort.Parse( Values["LightDamage"].ToString());
		this.nRange					=  ushort.Parse( Values["Range"].ToString());
		this.nScanMode				=  ushort.Parse( Values["ScanMode"].ToString());
			
		// The optional settings are reset to their defaults first, so an absent key leaves
		// following off, effects and sounds empty, and every hit flag at 0.
		this.isFollow				= false;
		this.strParticleAOE			= string.Empty;
		this.strParticleHit			= string.Empty;
		this.strSoundHit			= string.Empty;
		this.strSoundStart			= string.Empty;
		this.nShakeIntensity		= 0;
		this.isCritical				= 0;
		this.isAccuracy				= 0;
		this.isPierceShield			= 0;
		this.isPierceResistance		= 0;
			
		// Only the value 1 turns following on; 0 or any other number keeps the damage centre where
		// the target stood at init.
		if ( Values.ContainsKey("IsFollow"))			this.isFollow				= ( 0x01 == ushort.Parse( Values["IsFollow"].ToString()));
		//Particle Begind AOE
		if ( Values.ContainsKey("ParticleAOE"))			this.strParticleAOE			=  Values["ParticleAOE"].ToString();
		//Particle Hit
		if ( Values.ContainsKey("ParticleHit"))			this.strParticleHit			=  Values["ParticleHit"].ToString();
		//Start Sound
		if ( Values.ContainsKey("soundstart"))			this.strSoundStart			=  Values["soundstart"].ToString();
		//Hit Sound
		if ( Values.ContainsKey("soundhit"))			this.strSoundHit			=  Values["soundhit"].ToString();
		//Shake Intensity

		if ( Values.ContainsKey("ShakeIntensity"))		this.nShakeIntensity		= ushort.Parse( Values["ShakeIntensity"].ToString());
		
		if ( Values.ContainsKey("isCritical"))			this.isCritical				=  byte.Parse( Values["isCritical"].ToString());
		if ( Values.ContainsKey("isAccuracy"))			this.isAccuracy				=  byte.Parse( Values["isAccuracy"].ToString());
		if ( Values.ContainsKey("isPierceShield"))		this.isPierceShield			=  byte.Parse( Values["isPierceShield"].ToString());
		if ( Values.ContainsKey("isPierceResistance"))	this.isPierceResistance		=  byte.Parse( Values["isPierceResistance"].ToString());
		
		this.pCaster				= CEntityManager.Instance.FindEntityByUDID( this.nCasterID)	as CCharacter;
		this.pTarget				= CEntityManager.Instance.FindEntityByUDID( this.nTargetID)	as CCharacter;

		// ParticleAOE is split on '-': the first part is the particle name and the second is
		// parsed as an int in InstanceBuff. With fewer than two parts, no area particle is
		// spawned.
		if ( !this.strParticleAOE.Equals( string.Empty))
		{
			pParticleAOE			= this.strParticleAOE.Split( '-');
		}

		// This is the initial damage centre, the target's position at the moment the buff is
		// initialised.
		this.vActionPosition		= this.pTarget.GetPosition();
	}

	public override void InstanceBuff()
	{
		// A zero countdown makes the first damage pass land on the first interval tick rather than
		// after a full interval.
		this.pIntervalTimer.SetCountDown( 0.0f);
		this.buffTimer.SetCountDown( this.fBuffTime);

		//Play Sound Start
		if ( this.strSoundStart.Length > 0)
		{
			string strTribe			= this.pCaster.GetCharacterData()._Model;
			this.pSoundStart		= CAudioManager.Instance.PlaySFX3D( CDataManager.SFX_HERO_BASE_PATH + strTribe + "/", this.strSoundStart, this.pCaster.CharController.transform);
		}

		//Generate Particle AOE
		if ( this.pParticleAOE != null && this.pParticleAOE.Length > 1)
		{
			if ( this.isFollow)
			{
				// When following, the particle is attached to the target entity; otherwise it is
				// placed at the fixed action position.
				this.goParticleAOE		= CPoolerManager.Instance.UseParticle( this.pTarget, this.pParticleAOE[0], int.Parse( this.pParticleAOE[1]));
			}
			else
			{
				this.goParticleAOE		= CPoolerManager.Instance.UseParticle( this.vActionPosition, this.pParticleAOE[0], int.Parse( this.pParticleAOE[1]));
			}
		}
	}

	public override void UpgradeBuff(){}

	public override void UpdateBuff( float deltaTime)
	{
		this.buffTimer.Update( deltaTime);

		// The buff timer is checked before the interval timer, so no damage is applied on the
		// frame the channel ends.
		if ( this.buffTimer.IsJustDone() || !this.pCaster.IsAlive() || this.pCaster.CharController.IsState( "Move") || this.pCaster.IsSilent())
		{
			this.eState				= EBuffState.Stop;
			return;
		}

		this.pIntervalTimer.Update( deltaTime);
		if ( this.pIntervalTimer.IsJustDone())
		{
			//Get Result Target
			if ( this.isFollow)
			{
				// When following, the damage centre is refreshed to the target's current position
				// before every pass.
				this.vActionPosition	= this.pTarget.GetPosition();
			}

			// The match-wide shake intensity is overwritten with this buff's value just before
			// each damage pass.
			CMatchManager.Instance.ShakeIntensity				= this.nShakeIntensity;
			//Apply Damage AOE
			CGameUtility.ApplyDamageAOE( this.pCaster, null, this.vActionPosition, ( EScanMode) this.nScanMode, this.nRange,
										 this.nPhysicDamage, this.nFireDamage, this.nIceDamage, this.nLightningDamage, this.nPoisonDamage, this.nDarknessDamage, this.nArcaneDamage, this.nLightDamage,
										 this.isCritical, this.isAccuracy, this.isPierceShield, this.isPierceResistance,
										 EHitType.RangeSkill, this.strParticleHit, this.strSoundHit);
			
			// The interval is re-armed only after a pass has run, so passes are spaced
			// fIntervalTime apart.
			this.pIntervalTimer.SetCountDown( this.fIntervalTime);
		}
	}

	public override void StopBuff()
	{
		if ( this.pSoundStart != null)			this.pSoundStart.Stop();
		// The particle is returned only if one was spawned, which needs a ParticleAOE value with
		// at least two parts.
		if ( this.goParticleAOE != null)		CPoolerManager.Instance.ReturnParticle( this.goParticleAOE);
	}

	public override void DestroyBuff(){}
}
