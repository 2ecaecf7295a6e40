/*
 * Sweeps a narrow damage arc across a wider angle over the buff's lifetime. InitBuff reads the
 * tuning values, resolves the caster and target, and points the arc at one edge of the sweep.
 * InstanceBuff arms the damage timer at zero, so the first hit lands on the first update. Each
 * time that timer fires, UpdateBuff damages an arc around the target's position, turns the
 * direction by one step and re-arms the timer, until the buff timer ends the buff.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JCore;
using MOBA;

public class CBuffApplyDamageAOERotateLeftToRight : CBuffBase
{
	private JTimer pApplyDamageTimer;
	/// <summary>
	/// Width in degrees of each damage arc, and also the angle the direction turns after each hit;
	/// the AngleOffset value overrides the default.
	/// </summary>
	private ushort nAngleOffset = 5;
	/// <summary>
	/// Total sweep angle in degrees, overridable by AngleRotate; the starting direction is turned
	/// back by half of it.
	/// </summary>
	private ushort nAngleRotate = 60;
	
	private float fApplyDamageTime;
	private float fRotateTime;
	private float fDurationTime;
	
	private CCharacter pCasterEntity;
	private CCharacter pTargetEntity;
	
	/// <summary>
	/// Current arc direction on the horizontal plane; InitBuff sets it and every hit turns it by
	/// nAngleOffset.
	/// </summary>
	private Vector3 vDirecion = Vector3.zero;
	
	private ushort nCasterID;
	private ushort nTargetID;
	
	private ushort nRange;
	
	private ushort nScanMode;
	private ushort nPhysicDamage;
	private ushort nFireDamage;
	private ushort nIceDamage;
	private ushort nLightningDamage;
	private ushort nPoisonDamage;
	private ushort nDarknessDamage;
	private ushort nArcaneDamage;
	private ushort nLightDamage;
	
	private string strParticleHit = string.Empty;
	private ushort nShakeIntensity;
	
	private byte isCritical;
	private byte isAccuracy;
	private byte isPierceShield;
	private byte isPierceResistance;
	
	public CBuffApplyDamageAOERotateLeftToRight(CCharacter character, int id, Dictionary<string, object> values) : base(character, id, values)
	{
	}
	
	public override void InitBuff()
	{
		// GetParticle clears the list the base constructor filled from the particle key, so this
		// buff plays and stops the rotateparticle entries instead.
		GetParticle("rotateparticle");
		pApplyDamageTimer = new JTimer();
		fRotateTime = float.Parse(Values["rotatetime"].ToString());
		fDurationTime = float.Parse(Values["durationtime"].ToString());
		
        // These keys are read with the indexer, so each one must be present in Values or the
        // dictionary throws; the keys below that are checked with ContainsKey are optional and
        // keep their defaults.
        nCasterID = Convert.ToUInt16(Values["Caster"].ToString());
        nTargetID = Convert.ToUInt16(Values["Target"].ToString());
        nRange = Convert.ToUInt16(Values["Range"].ToString());
        nScanMode = Convert.ToUInt16(Values["ScanMode"].ToString());
        nPhysicDamage = Convert.ToUInt16(Values["PhysicDamage"].ToString());
        nFireDamage = Convert.ToUInt16(Values["FireDamage"].ToString());
        nIceDamage = Convert.ToUInt16(Values["IceDamage"].ToString());
        nLightningDamage = Convert.ToUInt16(Values["LightningDamage"].ToString());
        nPoisonDamage = Convert.ToUInt16(Values["PoisonDamage"].ToString());
        nDarknessDamage = Convert.ToUInt16(Values["DarknessDamage"].ToString());
        nArcaneDamage = Convert.ToUInt16(Values["ArcaneDamage"].ToString());
        nLightDamage = Convert.ToUInt16(Values["LightDamage"].ToString());
		
		if (Values.ContainsKey("AngleOffset")) 
		{
			nAngleOffset = Convert.ToUInt16(Values["AngleOffset"].ToString());
		}
		
		if (Values.ContainsKey("AngleRotate")) 
		{
			nAngleRotate = Convert.ToUInt16(Values["AngleRotate"].ToString());
		}

		// Time between hits, chosen so that steps of nAngleOffset cover nAngleRotate within the
		// duration; for example 3 s * 5 / 60 = 0.25 s per hit, which is about 12 steps.
		fApplyDamageTime = fDurationTime * nAngleOffset / nAngleRotate;

        if (Values.ContainsKey("ParticleHit"))
        {
            strParticleHit = Values["ParticleHit"].ToString();
        }

        if (Values.ContainsKey("ShakeIntensity"))
        {
            nShakeIntensity = Convert.ToUInt16(Values["ShakeIntensity"].ToString());
        }
        
        if (Values.ContainsKey("isCritical"))
        {
            isCritical = Convert.ToByte(Values["isCritical"].ToString());
        }

        if (Values.ContainsKey("isAccuracy"))
        {
            isAccuracy = Convert.ToByte(Values["isAccuracy"].ToString());
        }

        if (Values.ContainsKey("isPierceShield"))
        {
            isPierceShield = Convert.ToByte(Values["isPierceShield"].ToString());
        }

        if (Values.ContainsKey("isPierceResistance"))
        {
            isPierceResistance = Convert.ToByte(Values["isPierceResistance"].ToString());
        }

		pCasterEntity = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;
		pTargetEntity = CEntityManager.Instance.FindEntityByUDID(nTargetID) as CCharacter;
		
		// The sweep is based on the owning character's facing, but the hits are centred on the
		// target's position.
		vDirecion = Character.GetRotation()  * Vector3.forward;
		// Turns the facing by minus half the sweep around the up axis, so with the default of 60
		// degrees the arc starts 30 degrees to one side and moves toward the other side in steps
		// of nAngleOffset.
		vDirecion = Quaternion.AngleAxis(nAngleRotate * -0.5f, Vector3.up) * vDirecion;
	}
	
	public override void InstanceBuff()
	{
		PlayParticle();
		// A zero countdown makes the first hit happen on the first UpdateBuff, facing the starting
		// edge.
		pApplyDamageTimer.SetCountDown(0.0f);
		buffTimer.SetCountDown(fDurationTime);
	}

	public override void UpgradeBuff()
	{
	}
	
	public override void UpdateBuff(float deltaTime)
	{
		pApplyDamageTimer.Update(deltaTime);
		if (pApplyDamageTimer.IsJustDone())
		{
            // Set just before each hit so that the shake goes with this damage.
            CMatchManager.Instance.ShakeIntensity = nShakeIntensity;
            
			CGameUtility.ApplyDamageAOEWithArc(
                pCasterEntity,
			    null, 
			    pTargetEntity.GetPosition(), 
                (MOBA.EScanMode)nScanMode,
			    nRange,
			    nAngleOffset,
			    Quaternion.LookRotation(vDirecion),
			    nPhysicDamage,
			    nFireDamage,
			    nIceDamage,
			    nLightningDamage,
			    nPoisonDamage,
			    nDarknessDamage,
			    nArcaneDamage,
			    nLightDamage,
			    isCritical,
			    isAccuracy,
			    isPierceShield,
			    isPierceResistance,
                MOBA.EHitType.AoeSkill,
                strParticleHit,
                string.Empty,
                true);

			// Advances the sweep only after the hit, so the next arc covers the neighbouring
			// slice.
			vDirecion = Quaternion.AngleAxis(nAngleOffset, Vector3.up) * vDirecion;
			
			pApplyDamageTimer.SetCountDown(fApplyDamageTime);
		}
		
		buffTimer.Update(deltaTime);
		if(buffTimer.IsJustDone())
		{	
			// Only the buff timer ends the buff; the damage timer does not affect when the buff
			// stops.
			eState = EBuffState.Stop;
		}
	}

	public override void StopBuff()
	{
		// Removes the same rotateparticle entries that InstanceBuff spawned.
		StopParticle();
	}

	public override void DestroyBuff()
	{
	}
}
