/*
 * Channels area damage where each blast is centred on one random character near the target.
 * InitBuff parses the two radii, the damage values, the hit flags and the optional effects,
 * resolves the caster and target, and records the target's position. Each interval, UpdateBuff
 * asks FindTargetRandom for a character within Range of that point, applies ApplyDamageAOE around
 * the chosen character with radius RangeToApplyDamage, and spawns the ParticleAOE effect there.
 * Range decides who can be chosen, and RangeToApplyDamage sets how wide each blast is. The channel
 * ends when the buff time runs out or the caster dies, moves or is silenced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using JCore;
using MOBA;

public class CBuffChannelingApplyDamageAOERandomWithAOE : CBuffBase
{
	public CBuffChannelingApplyDamageAOERandomWithAOE(CCharacter character, int id, Dictionary<string, object> values) : base( character, id, values) { }
	
	private JTimer					pIntervalTimer;
	private float					fIntervalTime;
	private float					fBuffTime;

	private ushort					nCasterID;
	private ushort					nTargetID;
	private CCharacter				pCaster;
	private CCharacter				pTarget;
	private CCharacter				pTargetToApplyDamageAOE;

	private ushort					nRange;
	private ushort					nScanMode;
	private ushort					nRangeToApplyDamage;

	private ushort					nPhysicDamage;
	private ushort					nFireDamage;
	private ushort					nIceDamage;
	private ushort					nLightningDamage;
	private ushort					nPoisonDamage;
	private ushort					nDarknessDamage;
	private ushort					nArcaneDamage;
	private ushort					nLightDamage;
	
	private string[]				pParticleAOE;
	private string					strParticleAOE				= string.Empty;

	private string					strParticleHit				= string.Empty;

	private ushort					nShakeIntensity;
	
	private byte					isCritical;
	private byte					isAccuracy;
	private byte					isPierceShield;
	private byte					isPierceResistance;

	private bool					isFollow;

	private Vector3					vActionPosition				= Vector3.zero;
	
	public override void InitBuff()
	{
		// The interval timer is created here, so InitBuff must run before InstanceBuff.
		this.pIntervalTimer			= new JTimer();
		this.fIntervalTime			=   float.Parse( this.Values["intervaltime"].ToString());
		this.fBuffTime				=   float.Parse( this.Values["bufftime"].ToString());
		
		this.nCasterID				=  ushort.Parse( this.Values["Caster"].ToString());
		this.nTargetID				=  ushort.Parse( this.Values["Target"].ToString());
		this.nRange					=  ushort.Parse( this.Values["Range"].ToString());
		this.nScanMode				=  ushort.Parse( this.Values["ScanMode"].ToString());
		// RangeToApplyDamage is required and sets the radius of each blast around the chosen
		// character, separate from the search radius Range.
		this.nRangeToApplyDamage	=  ushort.Parse( this.Values["RangeToApplyDamage"].ToString());
		this.nPhysicDamage			=  ushort.Parse( this.Values["PhysicDamage"].ToString());
		this.nFireDamage			=  ushort.Parse( this.Values["FireDamage"].ToString());
		this.nIceDamage				=  ushort.Parse( this.Values["IceDamage"].ToString());
		this.nLightningDamage		=  ushort.Parse( this.Values["LightningDamage"].ToString());
		this.nPoisonDamage			=  ushort.Parse( this.Values["PoisonDamage"].ToString());
		this.nDarknessDamage		=  ushort.Parse( this.Values["DarknessDamage"].ToString());
		this.nArcaneDamage			=  ushort.Parse( this.Values["ArcaneDamage"].ToString());
		this.nLightDamage			=  ushort.Parse( this.Values["LightDamage"].ToString());
		// The optional settings are reset first, so absent keys leave no effects, no shake and
		// every flag at 0.
		this.strParticleAOE			= string.Empty;
		this.strParticleHit			= string.Empty;
		this.nShakeIntensity		= 0;
		this.isCritical				= 0;
		this.isAccuracy				= 0;
		this.isPierceShield			= 0;
		this.isPierceResistance		= 0;
		
		//Particle Begind AOE
		if ( Values.ContainsKey("ParticleAOE"))			this.strParticleAOE			=  Values["ParticleAOE"].ToString();
		//Particle Hit
		if ( Values.ContainsKey("ParticleHit"))			this.strParticleHit			=  Values["ParticleHit"].ToString();
		//Shake Intensity

		if ( Values.ContainsKey("ShakeIntensity"))		this.nShakeIntensity		= ushort.Parse( Values["ShakeIntensity"].ToString());
		
		if ( Values.ContainsKey("isCritical"))			this.isCritical				=  byte.Parse( Values["isCritical"].ToString());
		if ( Values.ContainsKey("isAccuracy"))			this.isAccuracy				=  byte.Parse( Values["isAccuracy"].ToString());
		if ( Values.ContainsKey("isPierceShield"))		this.isPierceShield			=  byte.Parse( Values["isPierceShield"].ToString());
		if ( Values.ContainsKey("isPierceResistance"))	this.isPierceResistance		=  byte.Parse( Values["isPierceResistance"].ToString());

		this.pCaster				= CEntityManager.Instance.FindEntityByUDID( this.nCasterID)			as CCharacter;
		this.pTarget				= CEntityManager.Instance.FindEntityByUDID( this.nTargetID)			as CCharacter;

		// ParticleAOE is split on '-' into a name and an int count or id. It is used only when
		// both parts are present.
		if ( !this.strParticleAOE.Equals( string.Empty))
		{
			this.pParticleAOE		= this.strParticleAOE.Split( '-');
		}

		
		// This is the search centre, the target's position at init.
		this.vActionPosition		= this.pTarget.GetPosition();
	}
	
	public override void InstanceBuff()
	{
		// A zero countdown makes the first random blast happen on the first interval tick.
		this.pIntervalTimer.SetCountDown( 0.0f);
		this.buffTimer.SetCountDown( this.fBuffTime);
	}
	
	public override void UpgradeBuff(){}
	
	public override void UpdateBuff( float deltaTime)
	{
		this.buffTimer.Update( deltaTime);
		
		// The buff timer and the caster's state are checked before the interval timer, so no blast
		// happens on the frame the channel ends.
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
				this.vActionPosition	= this.pTarget.GetPosition();
			}
			// A character within Range of the search centre is picked at random using the scan
			// mode. If no candidate is found the result is null, and that tick deals no damage.
			this.pTargetToApplyDamageAOE	= CGameUtility.FindTargetRandom( this.pCaster, null, this.vActionPosition, (EScanMode)this.nScanMode, this.nRange);

			if ( this.pTargetToApplyDamageAOE != null)
			{
				// The match-wide shake intensity is set only when a blast actually happens.
				CMatchManager.Instance.ShakeIntensity									= this.nShakeIntensity;
				//Apply Damage AOE
				CGameUtility.ApplyDamageAOE(this.pCaster, null, this.pTargetToApplyDamageAOE.GetPosition(), (EScanMode)this.nScanMode, this.nRangeToApplyDamage,
				                            this.nPhysicDamage, this.nFireDamage, this.nIceDamage, this.nLightningDamage, this.nPoisonDamage, this.nDarknessDamage, this.nArcaneDamage, this.nLightDamage,
				                            this.isCritical, this.isAccuracy, this.isPierceShield, this.isPierceResistance,
				                            EHitType.RangeSkill, this.strParticleHit, string.Empty);
				
				if ( this.pParticleAOE != null && this.pParticleAOE.Length > 1)
				{
					// The effect is spawned at the chosen character's position for each blast,
					// with the name and parsed number from ParticleAOE.
					GameObject goParticleAOE	= CPoolerManager.Instance.UseParticle( this.pTargetToApplyDamageAOE.GetPosition(), this.pParticleAOE[0], int.Parse( this.pParticleAOE[1]));
				}
			}
			// The interval is re-armed whether or not a target was found, so an empty tick still
			// waits a full fIntervalTime.
			this.pIntervalTimer.SetCountDown( this.fIntervalTime);
		}
	}
	
	public override void StopBuff(){}
	
	public override void DestroyBuff(){}
}
