/*
 * Channels repeated random area damage around a target's position. InitBuff creates the interval
 * timer, parses the damage values, hit flags and optional sound and hit-effect names, resolves the
 * caster and target, and records the target's position. InstanceBuff starts both timers and plays
 * the start sound on the target. Each interval, UpdateBuff calls ApplyDamageAOERandom until the
 * buff time ends or the caster dies, moves or is silenced. The damage is credited to the buff
 * holder (Character), while the stop checks look at the looked-up caster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using JCore;
using MOBA;

public class CBuffChannelingApplyDamageAOERandom : CBuffBase
{
	public CBuffChannelingApplyDamageAOERandom(CCharacter character, int id, Dictionary<string, object> values) : base(character, id, values) { }
	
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
	private ushort				nLightDamage;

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
		// The interval timer is created here, so InitBuff must run before InstanceBuff and
		// UpdateBuff use it.
		this.pIntervalTimer			= new JTimer();
		// Keys are matched exactly: "intervaltime" and "bufftime" are lowercase, while
		// "SoundStart" and "SoundHit" are capitalised in this class.
		this.fIntervalTime			=   float.Parse( this.Values["intervaltime"].ToString());
		this.fBuffTime				=   float.Parse( this.Values["bufftime"].ToString());
		this.nCasterID				=  ushort.Parse( this.Values["Caster"].ToString());
		this.nTargetID				=  ushort.Parse( this.Values["Target"].ToString());
		this.nRange					=  ushort.Parse( this.Values["Range"].ToString());
		this.nScanMode				=  ushort.Parse( this.Values["ScanMode"].ToString());
		// Each damage key is required. A missing key or a value outside 0 to 65535 throws, which
		// aborts InitBuff.
		this.nPhysicDamage			=  ushort.Parse( this.Values["PhysicDamage"].ToString());
		this.nFireDamage			=  ushort.Parse( this.Values["FireDamage"].ToString());
		this.nIceDamage				=  ushort.Parse( this.Values["IceDamage"].ToString());
		this.nLightningDamage		=  ushort.Parse( this.Values["LightningDamage"].ToString());
		this.nPoisonDamage			=  ushort.Parse( this.Values["PoisonDamage"].ToString());
		this.nDarknessDamage		=  ushort.Parse( this.Values["DarknessDamage"].ToString());
		this.nArcaneDamage			=  ushort.Parse( this.Values["ArcaneDamage"].ToString());
		this.nLightDamage			=  ushort.Parse( this.Values["LightDamage"].ToString());
		
		// The optional settings are reset first, so an absent key leaves the effect and sounds
		// empty and every flag at 0.
		this.strParticleHit			= string.Empty;
		this.strSoundHit			= string.Empty;
		this.strSoundStart			= string.Empty;
		this.nShakeIntensity		= 0;
		this.isCritical				= 0;
		this.isAccuracy				= 0;
		this.isPierceShield			= 0;
		this.isPierceResistance		= 0;
		
		if ( this.Values.ContainsKey( "ParticleHit"))			this.strParticleHit			=    this.Values["ParticleHit"].ToString();
		//Start Sound
		if ( this.Values.ContainsKey( "SoundStart"))			this.strSoundStart			=   this.Values["SoundStart"].ToString();
		//Hit Sound
		if ( this.Values.ContainsKey( "SoundHit"))				this.strSoundHit			=   this.Values["SoundHit"].ToString();
		//Shake Intensity

		if ( this.Values.ContainsKey( "ShakeIntensity"))		this.nShakeIntensity		=  ushort.Parse( this.Values["ShakeIntensity"].ToString());
		
		if ( this.Values.ContainsKey( "isCritical"))			this.isCritical				=   byte.Parse( this.Values["isCritical"].ToString());
		if ( this.Values.ContainsKey( "isAccuracy"))			this.isAccuracy				=   byte.Parse( this.Values["isAccuracy"].ToString());
		if ( this.Values.ContainsKey( "isPierceShield"))		this.isPierceShield			=   byte.Parse( this.Values["isPierceShield"].ToString());
		if ( this.Values.ContainsKey( "isPierceResistance"))	this.isPierceResistance		=   byte.Parse( this.Values["isPierceResistance"].ToString());
		
		this.pCaster				= CEntityManager.Instance.FindEntityByUDID( this.nCasterID)	as CCharacter;
		this.pTarget				= CEntityManager.Instance.FindEntityByUDID( this.nTargetID)	as CCharacter;

		// This is the initial centre for every damage pass, the target's position at init.
		this.vActionPosition		= this.pTarget.GetPosition();
	}
	
	public override void InstanceBuff()
	{
		// A zero countdown lets the first pass land on the first interval tick rather than after a
		// full interval.
		this.pIntervalTimer.SetCountDown( 0.0f);
		// The buff time is read again from the same "bufftime" entry that InitBuff parsed into
		// fBuffTime.
		this.buffTimer.SetCountDown( float.Parse( this.Values["bufftime"].ToString()));
		//Play Sound Start
		if ( this.strSoundStart.Length > 0)
		{
			string strTribe			= this.pCaster.GetCharacterData()._Model;
			// The start sound is attached to the target's transform, so it plays from the target
			// rather than the caster.
			this.pSoundStart		= CAudioManager.Instance.PlaySFX3D( CDataManager.SFX_HERO_BASE_PATH + strTribe + "/", this.strSoundStart, this.pTarget.CharController.transform, true);
		}
	}
	
	public override void UpgradeBuff(){}
	
	public override void UpdateBuff( float deltaTime)
	{
		this.buffTimer.Update( deltaTime);
		
		// The buff timer is checked first, so no pass runs on the frame the channel ends.
		if ( this.buffTimer.IsJustDone() || !this.pCaster.IsAlive() || this.pCaster.CharController.IsState( "Move") || this.pCaster.IsSilent())
		{
			this.eState				= EBuffState.Stop;
			return;
		}
		
		this.pIntervalTimer.Update( deltaTime);
		if ( this.pIntervalTimer.IsJustDone())
		{
			//Get Target Result
			if ( this.isFollow)
			{
				// When following, the centre moves to the target's current position before each
				// pass.
				this.vActionPosition	= this.pTarget.GetPosition();
			}
			
			// The match-wide shake intensity is overwritten with this buff's value just before
			// each pass.
			CMatchManager.Instance.ShakeIntensity				= this.nShakeIntensity;
			//Apply Damage AOE
			CGameUtility.ApplyDamageAOERandom(this.Character, null, this.vActionPosition, (EScanMode)this.nScanMode, this.nRange,
			                                  this.nPhysicDamage, this.nFireDamage, this.nIceDamage, this.nLightningDamage, this.nPoisonDamage, this.nDarknessDamage, this.nArcaneDamage, this.nLightDamage,
			                                  this.isCritical, this.isAccuracy, this.isPierceShield, this.isPierceResistance,
			                                  EHitType.AoeSkill, this.strParticleHit, this.strSoundHit);
			
			// The interval is re-armed only after a pass, so passes are spaced fIntervalTime
			// apart.
			this.pIntervalTimer.SetCountDown( this.fIntervalTime);
		}
	}
	
	public override void StopBuff()
	{
		this.StopParticle();

		// The start sound is stopped only if one was started, which needs a non-empty SoundStart.
		if ( this.pSoundStart != null)			this.pSoundStart.Stop();
	}
	
	public override void DestroyBuff(){}
}
