/*
 * Charges up damage around the caster while the buff holder channels. The damage is released
 * early, scaled by the buff timer's percent, when the caster is stunned, tied or starts moving, or
 * when the buff holder is killed. If the buff time runs out instead, a follow-up sub-skill is cast
 * on the holder. InitBuff parses all settings inside one try block. InstanceBuff resolves the
 * caster, spawns the channeling particle on the holder and subscribes OnCharacterKilled to the
 * holder's OnKilled event. StopBuff removes that handler and returns the channeling particle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MOBA;

public class CBuffChannelingApplyDamageAOERadiusOrActiveSkill : CBuffBase
{
	/// <summary>
	/// The optional shake intensity and hit flags start at 0 here, so they stay 0 when InitBuff
	/// finds no matching key.
	/// </summary>
	public CBuffChannelingApplyDamageAOERadiusOrActiveSkill(CCharacter character, int id, Dictionary<string, object> values) : base(character, id, values) { this.m_nShakeIntensity = 0; this.m_isCritical = 0; this.m_isAccuracy = 0; this.m_isPierceShield = 0; this.m_isPierceResistance = 0; }
	
	private CCharacter	m_pCaster;
	private ushort		m_nCasterID;
	private float		m_fBuffTime;
	
	private ushort		m_nRange;
	private ushort		m_nScanMode;
	private ushort		m_nMinPercentOfDamage;

	private string[]	m_pParticleAOE;
	private string[]	m_pParticleChanneling;
	private GameObject	m_goParticleChanneling;
	
	private ushort		m_nPhysicDamage;
	private ushort		m_nFireDamage;
	private ushort		m_nIceDamage;
	private ushort		m_nLightningDamage;
	private ushort		m_nPoisonDamage;
	private ushort		m_nDarknessDamage;
	private ushort		m_nArcaneDamage;
	private ushort      m_nLightDamage;
	
	private ushort		m_nShakeIntensity;
	
	private byte		m_isCritical;
	private byte		m_isAccuracy;
	private byte		m_isPierceShield;
	private byte		m_isPierceResistance;
	
	private string		m_strSubSkill				= string.Empty;
	
	private string		m_strParticleHit			= string.Empty;
	
	private string		m_strParticleAOE			= string.Empty;
	
	private string		m_strParticleChanneling		= string.Empty;
		
	public override void InitBuff()
	{
		// The whole parse sits in one try block with an empty catch. The first missing or
		// malformed key ends parsing and leaves every later field at its default. strField records
		// the name of that key, but the catch does not use it.
		String strField		= String.Empty;

		try
		{
			strField		= "Caster";											this.m_nCasterID			=  ushort.Parse( this.Values[ "Caster"].ToString());
			strField		= "BuffTime";										this.m_fBuffTime			=   float.Parse( this.Values[ "BuffTime"].ToString());

			strField		= "Range";											this.m_nRange				=  ushort.Parse( this.Values[ "Range"].ToString());
			strField		= "ScanMode";										this.m_nScanMode			=  ushort.Parse( this.Values[ "ScanMode"].ToString());
			// MinPercentOfDamage is passed unchanged to ApplyDamageAOEWithRadius together with the
			// range and scan mode.
			strField		= "MinPercentOfDamage";								this.m_nMinPercentOfDamage	=  ushort.Parse( this.Values[ "MinPercentOfDamage"].ToString());
			
			// Here SubSkill is split on '|' in UpdateBuff, so "2|1" gives group gem index 2 and
			// sub-skill index 1.
			strField		= "SubSkill";										this.m_strSubSkill			=    Values[ "SubSkill"].ToString();
			
			strField		= "PhysicDamage";									this.m_nPhysicDamage		=  ushort.Parse( this.Values[ "PhysicDamage"].ToString());
			strField		= "FireDamage";										this.m_nFireDamage			=  ushort.Parse( this.Values[ "FireDamage"].ToString());
			strField		= "IceDamage";										this.m_nIceDamage			=  ushort.Parse( this.Values[ "IceDamage"].ToString());
			strField		= "LightningDamage";								this.m_nLightningDamage		=  ushort.Parse( this.Values[ "LightningDamage"].ToString());
			strField		= "PoisonDamage";									this.m_nPoisonDamage		=  ushort.Parse( this.Values[ "PoisonDamage"].ToString());
			strField		= "DarknessDamage";									this.m_nDarknessDamage		=  ushort.Parse( this.Values[ "DarknessDamage"].ToString());
			strField		= "ArcaneDamage";									this.m_nArcaneDamage		=  ushort.Parse( this.Values[ "ArcaneDamage"].ToString());
			strField		= "LightDamage";                                    this.m_nLightDamage			=  ushort.Parse( this.Values[ "LightDamage"].ToString());

			strField		= "ParticleHit";									if ( Values.ContainsKey( "ParticleHit"))				this.m_strParticleHit				=    Values[ "ParticleHit"].ToString();
			strField		= "ParticleAOE";									if ( Values.ContainsKey( "ParticleAOE"))				this.m_strParticleAOE				=    Values[ "ParticleAOE"].ToString();
			strField		= "ParticleChanneling";								if ( Values.ContainsKey( "ParticleChanneling"))			this.m_strParticleChanneling		=    Values[ "ParticleChanneling"].ToString();

			
			strField		= "ShakeIntensity";									if ( Values.ContainsKey( "ShakeIntensity"))				this.m_nShakeIntensity				=  ushort.Parse( this.Values[ "ShakeIntensity"].ToString());
			
			strField		= "isCritical";										if ( Values.ContainsKey( "isCritical"))					this.m_isCritical					=   byte.Parse( this.Values[ "isCritical"].ToString());
			strField		= "isAccuracy";										if ( Values.ContainsKey( "isAccuracy"))					this.m_isAccuracy					=   byte.Parse( this.Values[ "isAccuracy"].ToString());
			strField		= "isPierceShield";									if ( Values.ContainsKey( "isPierceShield"))				this.m_isPierceShield				=   byte.Parse( this.Values[ "isPierceShield"].ToString());
			strField		= "isPierceResistance";								if ( Values.ContainsKey( "isPierceResistance"))			this.m_isPierceResistance			=   byte.Parse( this.Values[ "isPierceResistance"].ToString());
						
		}
		catch ( Exception)
		{
		}
	}
	
	public override void InstanceBuff()
	{
		// PlayParticle runs before the caster lookup, so it still happens when a missing caster
		// stops the buff at once.
		this.PlayParticle();
		
		this.buffTimer.SetCountDown( this.m_fBuffTime);
		
		this.m_pCaster				= CEntityManager.Instance.FindEntityByUDID( this.m_nCasterID) as CCharacter;
		// A missing caster stops the buff before the OnKilled handler is subscribed, so no early
		// release can happen.
		if ( this.m_pCaster == null)
		{
			Debug.LogWarning( "[CBuffWaitToActiveSkill] InitBuff(). Caster is Null.");
			this.eState				= EBuffState.Stop;
			return;
		}
	
		// Splitting an empty string yields one empty element. An absent ParticleAOE or
		// ParticleChanneling therefore has Length 1 and fails the ">= 2" checks, so no particle is
		// used.
		this.m_pParticleAOE			= this.m_strParticleAOE.Split( '-');
		this.m_pParticleChanneling	= this.m_strParticleChanneling.Split( '-');

		if ( this.m_pParticleChanneling.Length >= 2)			this.m_goParticleChanneling		= CPoolerManager.Instance.UseParticle( this.Character, this.m_pParticleChanneling[0], int.Parse( this.m_pParticleChanneling[ 1])); // because we call buff dir ectly. so use UseParticle( CEntity)

		// Subscribing to the holder's OnKilled lets its death release the damage. The handler is
		// removed on the timed-out and interrupted paths below, in StopBuff, and by the handler
		// itself.
		this.Character.OnKilled																+= OnCharacterKilled; //If Character is killed => Apply Damage AOE
	}
	
	public override void UpgradeBuff(){}
	
	public override void UpdateBuff( float deltaTime)
	{
		this.buffTimer.Update( deltaTime);
		
		// When the full buff time passes without interruption, the sub-skill is cast on the holder
		// instead of dealing damage. With fewer than two '|' parts nothing is cast, but the buff
		// still stops.
		if ( this.buffTimer.IsJustDone())
		{
			string[] pField		= this.m_strSubSkill.Split( '|');
			if ( pField.Length >= 2)
			{
				this.m_pCaster.ActiveSubSkill( int.Parse( pField[ 0]), int.Parse( pField[ 1]), Character.UDID);
			}

			this.Character.OnKilled				-= OnCharacterKilled;

			this.eState							= EBuffState.Stop;

			return;
		}
		
		// Silence or death of the caster ends the channel without releasing any damage.
		if ( this.m_pCaster.IsSilent() || !this.m_pCaster.IsAlive())
		{
			this.m_pCaster.OnKilled				-= OnCharacterKilled;
	
			this.eState							= EBuffState.Stop;
			return;
		}
		
		// Stun, tie or movement of the caster releases the charged damage early, and then the buff
		// stops.
		if ( this.m_pCaster.IsStun() || this.m_pCaster.IsTie() || this.m_pCaster.CharController.IsState( "Move"))
		{
			this.ApplyDamageAOERadius();

			this.Character.OnKilled				-= OnCharacterKilled;
			this.eState							= EBuffState.Stop;

			return;
		}
	}
	
	public override void StopBuff()
	{
		this.Character.OnKilled				-= OnCharacterKilled;
		CPoolerManager.Instance.ReturnParticle( this.m_goParticleChanneling);
	}
	
	public override void DestroyBuff(){}

	private void OnCharacterKilled( CEntity obj)
	{
		// The handler unsubscribes itself first, so a single death releases the damage only once.
		this.Character.OnKilled				-= OnCharacterKilled;
		this.ApplyDamageAOERadius();
	}

	private void ApplyDamageAOERadius()
	{
		CMatchManager.Instance.ShakeIntensity							= this.m_nShakeIntensity;

		// ParticleAOE gives two ushort values here, joined by '-', which are passed to
		// ActionSpawnParticle on the holder.
		if ( this.m_pParticleAOE.Length >= 2)					this.Character.ActionSpawnParticle( ushort.Parse( this.m_pParticleAOE[ 0]), ushort.Parse( this.m_pParticleAOE[ 1]));
		
		//Caculate Damage From Buff Running Time
		float fPercent						= buffTimer.GetPercent();
		
		// Each damage value is multiplied by the buff timer's percent and truncated by the cast.
		// For example, a percent of 0.4 turns 250 into 100, and 0.33 turns 10 into 3. The fields
		// themselves are overwritten, so a later call would scale the already scaled numbers.
		this.m_nPhysicDamage				= (ushort)( fPercent * this.m_nPhysicDamage);
		this.m_nFireDamage					= (ushort)( fPercent * this.m_nFireDamage);
		this.m_nIceDamage					= (ushort)( fPercent * this.m_nIceDamage);
		this.m_nLightningDamage				= (ushort)( fPercent * this.m_nLightningDamage);
		this.m_nPoisonDamage				= (ushort)( fPercent * this.m_nPoisonDamage);
		this.m_nDarknessDamage				= (ushort)( fPercent * this.m_nDarknessDamage);
		this.m_nArcaneDamage				= (ushort)( fPercent * this.m_nArcaneDamage);
		this.m_nLightDamage					= (ushort)( fPercent * this.m_nLightDamage);
		
		// The blast is centred on the caster, not on the buff holder.
		Vector3 position					= this.m_pCaster.GetPosition();

		CGameUtility.ApplyDamageAOEWithRadius( this.m_pCaster, null, position, (EScanMode)this.m_nScanMode, this.m_nRange, this.m_nMinPercentOfDamage,
		                                       this.m_nPhysicDamage, this.m_nFireDamage, this.m_nIceDamage, this.m_nLightningDamage, this.m_nPoisonDamage, this.m_nDarknessDamage, this.m_nArcaneDamage, this.m_nLightDamage,
		                                       this.m_isCritical, this.m_isAccuracy, this.m_isPierceShield, this.m_isPierceResistance,
		                                       EHitType.RangeSkill, this.m_strParticleHit, string.Empty);

		// The state is set to Stop here as well, so the killed-event path also ends the buff.
		this.eState											= EBuffState.Stop;
	}
}
