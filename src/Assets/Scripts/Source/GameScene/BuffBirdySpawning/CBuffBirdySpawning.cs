/*
 * Runs a repeating cycle on the target while the buff lasts. The target first channels, then deals
 * area damage around itself. It then hides its mesh and sleeps for a set time, and finally shows
 * its mesh again. An outer state waits until the target's controller reports "Ready" and then
 * starts a cycle. An inner step machine moves through the phases, at most one step per update. A
 * finished cycle drops back to the outer idle state, so a new cycle starts whenever the target is
 * Ready again, until the buff timer expires. The target's OnIntoEndPiece event and StopBuff both
 * call Reset, which shows the mesh again and gives back the tie count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JCore;
using MOBA;

public class CBuffBirdySpawning : CBuffBase
{
	/// <summary>
	/// Outer state: Idle waits for the target's Ready state, and Active drives EStep.
	/// </summary>
	private enum EState : byte
	{
		Idle,
		Active
	}
	
	/// <summary>
	/// Phases of one cycle, run in declaration order. Active, ApplyDamage, Spawning and Respawn
	/// each do their work once and move on at the next update; Chaneling and Sleeping wait on their
	/// timers; Idle ends the cycle.
	/// </summary>
	private enum EStep : byte
	{
		Active,
		Chaneling,
		ApplyDamage,
		Spawning,
		Sleeping,
		Respawn,
		Idle
	}
	
	private EState m_eState;
	private EStep m_eStep;

	private CCharacter m_pCaster;
	private CCharacter m_pTarget;

	private ushort m_nCasterID;
	private ushort m_nTargetID;

	private float m_fBuffTime;
	
	private float m_fChannelingDuration;
	private float m_fSleepingDuration;
	
	private JTimer m_pChannelingTimer;
	private JTimer m_pSleepingTimer;

	private ushort m_nPhysicDamage;
	private ushort m_nFireDamage;
	private ushort m_nIceDamage;
	private ushort m_nLightningDamage;
	private ushort m_nPoisonDamage;
	private ushort m_nDarknessDamage;
	private ushort m_nArcaneDamage;
	private ushort m_nLightDamage;

	private ushort m_nRange;
	private ushort m_nScanMode;

	private ushort m_nShakeIntensity;

	private string m_strParticleChanneling = string.Empty;
	private string m_strParticleSleeping = string.Empty;
	private string m_strParticleAOE = string.Empty;
	private string m_strParticleIntoSleeping = string.Empty;
	private string m_strParticleOutofSleeping = string.Empty;
	private string m_strParticleHit = string.Empty;

	private string m_strSoundStart = string.Empty;
	private string m_strSoundHit = string.Empty;

	private byte m_isCritical;
	private byte m_isAccuracy;
	private byte m_isPierceShield;
	private byte m_isPierceRes;

	private GameObject m_goParticleChanneling;
	/// <summary>
	/// Particle settings split on '-', for example "name-2" becomes ["name","2"]; element 0 is
	/// passed to UseParticle as-is and element 1 is parsed as an int.
	/// </summary>
	private string[] m_pParticleChanneling;

	private GameObject m_goParticleSleeping;
	private string[] m_pParticleSleeping;

	private GameObject m_goParticleAOE;
	private string[] m_pParticleAOE;

	private GameObject m_goParticleIntoSleeping;
	private string[] m_pParticleIntoSleeping;

	private GameObject m_goParticleOutofSleeping;
	private string[] m_pParticleOutofSleeping;
	
	private AudioSource m_pSoundStart;
	
	/// <summary>
	/// The amount returned by AddTieCount, kept so that RemoveTieCount takes back exactly what this
	/// buff added.
	/// </summary>
	private int m_nTieCount;

	private Vector3 m_vActionPosition = Vector3.zero;
	
	public CBuffBirdySpawning(CCharacter character, int id, Dictionary<string, object> values) : base(character, id, values)
	{
		// The timers are created here rather than in InitBuff, so they exist before any phase sets
		// their countdowns.
		m_pChannelingTimer = new JTimer();
		m_pSleepingTimer = new JTimer();
	}
	
	public override void InitBuff()
	{
		// Caster, Target, the three durations, Range and ScanMode are read with the indexer and
		// must be present; the damage values, particles, sounds and flags are optional and default
		// to 0 or empty.
		m_nCasterID = Convert.ToUInt16(Values["Caster"].ToString());
		m_nTargetID = Convert.ToUInt16(Values["Target"].ToString());

		m_pCaster = CEntityManager.Instance.FindEntityByUDID(m_nCasterID) as CCharacter;
		m_pTarget = CEntityManager.Instance.FindEntityByUDID(m_nTargetID) as CCharacter;

		m_fBuffTime = Convert.ToSingle(Values["BuffTime"].ToString());
		m_fChannelingDuration = Convert.ToSingle(Values["ChannelingDuration"].ToString());
		m_fSleepingDuration = Convert.ToSingle(Values["SleepingDuration"].ToString());

		m_nRange = Convert.ToUInt16(Values["Range"].ToString());
		m_nScanMode = Convert.ToUInt16(Values["ScanMode"].ToString());

		{
			if (Values.ContainsKey("PhysicDamage"))
			{
				m_nPhysicDamage = Convert.ToUInt16(Values["PhysicDamage"].ToString());
			}

			if (Values.ContainsKey("FireDamage"))
			{
				m_nFireDamage = Convert.ToUInt16(Values["FireDamage"].ToString());
			}

			if (Values.ContainsKey("IceDamage"))
			{
				m_nIceDamage = Convert.ToUInt16(Values["IceDamage"].ToString());
			}

			if (Values.ContainsKey("LightningDamage"))
			{
				m_nLightningDamage = Convert.ToUInt16(Values["LightningDamage"].ToString());
			}

			if (Values.ContainsKey("PoisonDamage"))
			{
				m_nPoisonDamage = Convert.ToUInt16(Values["PoisonDamage"].ToString());
			}

			if (Values.ContainsKey("DarknessDamage"))
			{
				m_nDarknessDamage = Convert.ToUInt16(Values["DarknessDamage"].ToString());
			}

			if (Values.ContainsKey("ArcaneDamage"))
			{
				m_nArcaneDamage = Convert.ToUInt16(Values["ArcaneDamage"].ToString());
			}

			if (Values.ContainsKey("LightDamage"))
			{
				m_nLightDamage = Convert.ToUInt16(Values["LightDamage"].ToString());
			}
		}

		if (Values.ContainsKey("ShakeIntensity"))
		{
			m_nShakeIntensity = Convert.ToUInt16(Values["ShakeIntensity"].ToString());
		}

		if (Values.ContainsKey("ParticleHit"))
		{
			m_strParticleHit = Values["ParticleHit"].ToString();
		}

		if (Values.ContainsKey("ParticleAOE"))
		{
			m_strParticleAOE = Values["ParticleAOE"].ToString();
		}

		if (Values.ContainsKey("ParticleSleeping"))
		{
			m_strParticleSleeping = Values["ParticleSleeping"].ToString();
		}

		if (Values.ContainsKey("ParticleChanneling"))
		{
			m_strParticleChanneling = Values["ParticleChanneling"].ToString();
		}

		if (Values.ContainsKey("ParticleIntoSleeping"))
		{
			m_strParticleIntoSleeping = Values["ParticleIntoSleeping"].ToString();
		}

		if (Values.ContainsKey("ParticleOutofSleeping"))
		{
			m_strParticleOutofSleeping = Values["ParticleOutofSleeping"].ToString();
		}

		if (Values.ContainsKey("SoundHit"))
		{
			m_strSoundHit = Values["SoundHit"].ToString();
		}

		if (Values.ContainsKey("SoundStart"))
		{
			m_strSoundStart = Values["SoundStart"].ToString();
		}

		if (Values.ContainsKey("isCritical"))
		{
			m_isCritical = Convert.ToByte(Values["isCritical"].ToString());
		}

		if (Values.ContainsKey("isAccuracy"))
		{
			m_isAccuracy = Convert.ToByte(Values["isAccuracy"].ToString());
		}

		if (Values.ContainsKey("isPierceShield"))
		{
			m_isPierceShield = Convert.ToByte(Values["isPierceShield"].ToString());
		}

		if (Values.ContainsKey("isPierceResistance"))
		{
			m_isPierceRes = Convert.ToByte(Values["isPierceResistance"].ToString());
		}

		// A particle string without a '-' splits into one element, and the length checks in the
		// step methods then skip that particle.
		if (!m_strParticleAOE.Equals(string.Empty))
		{
			m_pParticleAOE = m_strParticleAOE.Split('-');
		}

		if (!m_strParticleSleeping.Equals(string.Empty)) 
		{
			m_pParticleSleeping = m_strParticleSleeping.Split('-');
		}

		if (!m_strParticleChanneling.Equals(string.Empty))
		{
			m_pParticleChanneling = m_strParticleChanneling.Split('-');
		}
		
		if (!m_strParticleIntoSleeping.Equals(string.Empty))
		{
			m_pParticleIntoSleeping = m_strParticleIntoSleeping.Split('-');
		}

		if (!m_strParticleOutofSleeping.Equals(string.Empty))
		{
			m_pParticleOutofSleeping = m_strParticleOutofSleeping.Split('-');
		}
	}
	
	public override void InstanceBuff()
	{
		buffTimer.SetCountDown(m_fBuffTime);
		
		m_eState = EState.Idle;
		m_eStep = EStep.Active;
		
		m_nTieCount = 0;
		
		// Subscribing here means an end-piece event on the target interrupts the cycle through
		// Reset; StopBuff removes this handler.
		m_pTarget.OnIntoEndPiece += Reset;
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
			// Returning here keeps the final update from starting a new phase; StopBuff then does
			// the cleanup.
			return;
		}

		UpdateState(deltaTime);
	}

	public override void StopBuff()
	{
		// Unsubscribes before calling Reset, so a later target event cannot reset a stopped buff.
		m_pTarget.OnIntoEndPiece -= Reset;
		// Shows the mesh again and removes the tie count in case the buff stops during the
		// sleeping phase.
		Reset();
		if (m_pSoundStart != null)
		{
			m_pSoundStart.Stop();
		}
		
		if (m_goParticleAOE != null)
		{
			CPoolerManager.Instance.ReturnParticle(m_goParticleAOE);
		}

		if (m_goParticleSleeping != null)
		{
			CPoolerManager.Instance.ReturnParticle(m_goParticleSleeping);
		}
		
		if (m_goParticleChanneling != null)
		{
			CPoolerManager.Instance.ReturnParticle(m_goParticleChanneling);
		}
	}

	public override void DestroyBuff()
	{
	}

	private void Reset()
	{
		// Sending the cycle back to Idle and Active means the next Ready state starts a fresh
		// cycle from channeling.
		m_eState = EState.Idle;
		m_eStep = EStep.Active;

		CGameUtility.HideSkinMeshRenderer(m_pTarget, false);
		m_pTarget.RemoveTieCount(m_nTieCount);
		m_nTieCount = 0;
	}
	
	private void UpdateState(float dt)
	{
		switch(m_eState)
		{
			case EState.Idle:
			{
				// A new cycle starts only while the target's controller is in the Ready state.
				if (m_pTarget.CharController.IsState("Ready"))
				{
					m_eState = EState.Active;
					m_eStep = EStep.Active;
				}
				break;
			}
				
			case EState.Active:
			{
				UpdateStep(dt);
				
				// Reaching the Idle step returns control to the outer state, which then waits for
				// Ready before repeating.
				if (m_eStep == EStep.Idle)
				{
					m_eState = EState.Idle;
				}
				break;
			}
				
			default:
			{
				break;
			}
		}
	}
	
	private void UpdateStep(float dt)
	{
		// With no target, the step stays where it is and nothing happens.
		if (this.m_pTarget == null)
		{
			return;
		}
		
		switch(m_eStep)
		{
			case EStep.Active:
			{
				StepActive();
				m_eStep = EStep.Chaneling;
				break;
			}
				
			case EStep.Chaneling:
			{
				m_pChannelingTimer.Update(dt);
				// The cycle moves on only once the countdown set in StepActive has finished.
				if (m_pChannelingTimer.IsDone())
				{
					m_eStep = EStep.ApplyDamage;
				}
				break;
			}

			case EStep.ApplyDamage: 
			{
				StepApplyDamage();
				m_eStep = EStep.Spawning;
				break;
			}
				
			case EStep.Spawning:
			{
				StepSpawning();
				m_eStep = EStep.Sleeping;
				break;
			}
				
			case EStep.Sleeping: 
			{
				m_pSleepingTimer.Update(dt);
				if (m_pSleepingTimer.IsDone())
				{
					m_eStep = EStep.Respawn;
				}
				break;
			}
				
			case EStep.Respawn:
			{
				StepRespawn();
				m_eStep = EStep.Idle;
				break;
			}
				
			case EStep.Idle:
			{
				break;
			}
				
			default:
			{
				break;
			}
		}
	}
	
	// Particle Channeling
	private void StepActive()
	{
		// Restarts the channel countdown for every cycle, so each cycle channels for the full
		// ChannelingDuration.
		m_pChannelingTimer.SetCountDown(m_fChannelingDuration);
		
		m_nTieCount = 0;
		// m_nTieCount is reset first, so this holds only the amount added in this cycle, which
		// StepRespawn or Reset later removes.
		m_nTieCount += m_pTarget.AddTieCount();
		
		m_vActionPosition = m_pTarget.GetPosition();

		if (m_pParticleChanneling != null && m_pParticleChanneling.Length > 1)
		{
			m_goParticleChanneling = CPoolerManager.Instance.UseParticle(m_vActionPosition, m_pParticleChanneling[0], int.Parse(m_pParticleChanneling[1]));
		}
	}
	
	private void StepApplyDamage()
	{
		CMatchManager.Instance.ShakeIntensity = m_nShakeIntensity;
		
		// Particle, Sound Hit
		m_vActionPosition = m_pTarget.GetPosition();
		// The target itself is passed as the damage source, and the centre is the target's current
		// position rather than where channeling began.
		CGameUtility.ApplyDamageAOE(m_pTarget, null, m_vActionPosition, (EScanMode)m_nScanMode, m_nRange, m_nPhysicDamage, m_nFireDamage, m_nIceDamage, m_nLightningDamage, m_nPoisonDamage, m_nDarknessDamage, m_nArcaneDamage, m_nLightDamage, m_isCritical, m_isAccuracy, m_isPierceShield, m_isPierceRes, EHitType.AoeBuff, m_strParticleHit, m_strSoundHit, true);
		
		// Remove Particle Channeling
		if (m_goParticleChanneling != null)
		{
			// The channeling particle is returned as soon as the damage lands, because channeling
			// ends at this point.
			CPoolerManager.Instance.ReturnParticle(m_goParticleChanneling);
		}
	}
	
	private void StepSpawning()
	{
		// Hides the target's mesh for the sleeping phase; StepRespawn or Reset shows it again.
		CGameUtility.HideSkinMeshRenderer(m_pTarget, true);
		m_pSleepingTimer.SetCountDown(m_fSleepingDuration);
		
		// Particle Sleeping
		m_vActionPosition = m_pTarget.GetPosition();
		if (m_pParticleSleeping != null && m_pParticleSleeping.Length > 1)
		{
			m_goParticleSleeping = CPoolerManager.Instance.UseParticle(m_vActionPosition, m_pParticleSleeping[0], int.Parse(m_pParticleSleeping[1]));
		}

		// Particle IntoSleeping
		if (m_pParticleIntoSleeping != null && m_pParticleIntoSleeping.Length > 1)
		{
			m_goParticleIntoSleeping = CPoolerManager.Instance.UseParticle(m_vActionPosition, m_pParticleIntoSleeping[0], int.Parse(m_pParticleIntoSleeping[1]));
		}
	}
	
	private void StepRespawn()
	{
		// Reverses StepSpawning and StepActive: shows the mesh again and removes this cycle's tie
		// count.
		CGameUtility.HideSkinMeshRenderer(m_pTarget, false);
		m_pTarget.RemoveTieCount(m_nTieCount);
		m_nTieCount = 0;
		
		// Remove Particle Sleeping
		if (m_goParticleSleeping != null)
		{
			CPoolerManager.Instance.ReturnParticle(m_goParticleSleeping);
		}

		// Particle Respawn
		m_vActionPosition = m_pTarget.GetPosition();
		// The out-of-sleep particle is placed at the target's position at the moment it respawns.
		if (m_pParticleOutofSleeping != null && m_pParticleOutofSleeping.Length > 1)
		{
			m_goParticleOutofSleeping = CPoolerManager.Instance.UseParticle(m_vActionPosition, m_pParticleOutofSleeping[0], int.Parse(m_pParticleOutofSleeping[1]));
		}
	}
}
