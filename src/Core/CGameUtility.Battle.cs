using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using MOBA;

/// <summary>
/// The combat helpers of CGameUtility: target scans by EScanMode and shape, damage and buffs handed on to
/// the characters (CCharacter.ApplyDamage, CCharacter.ActionAddBuff / CBuffManager), hit particles
/// (CPoolerManager) and attributes of heroes.
/// Distances are measured on the ground (x, z) in world units, like the characters' attack ranges.
/// </summary>
public static partial class CGameUtility
{
	#region Logical Damage
	/// <summary>
	/// The character's damage of an element, spread a little by the logical randomness (seeded per match).
	/// </summary>
	public static ushort LogicalRandomDamage(CCharacter character, EElemental element)
	{
		if (character == null || character.GetCharacterData() == null)
		{
			return 0;
		}

		return _LogicalRandomSpread(character.GetCharacterData().GetDamage(element));
	}
	#endregion

	#region Apply Damage
	/// <summary>
	/// Applies the elemental damages of attacker to target through CCharacter.ApplyDamage, with the hit
	/// particle ("id-profile") on the target and the hit sound of the attacker's model.
	/// The four flags (0 or 1) become the EApllyDamageCondition of the hit.
	/// </summary>
	public static void ApplyDamage(CCharacter attacker, CCharacter target,
								   ushort nPhysicDamage, ushort nFireDamage, ushort nIceDamage, ushort nLightningDamage,
								   ushort nPoisonDamage, ushort nDarknessDamage, ushort nArcaneDamage, ushort nLightDamage,
								   byte isCritical, byte isAccuracy, byte isPierceShield, byte isPierceResistance,
								   EHitType hitType, string strParticleHit, string strSoundHit, bool isShowLabel = true)
	{
		if (attacker == null || target == null || !target.IsAlive())
		{
			return;
		}

		Dictionary<EElemental, ushort> dicDamage = new Dictionary<EElemental, ushort>();
		_AddDamage(dicDamage, EElemental.Physical, nPhysicDamage);
		_AddDamage(dicDamage, EElemental.Fire, nFireDamage);
		_AddDamage(dicDamage, EElemental.Ice, nIceDamage);
		_AddDamage(dicDamage, EElemental.Lightning, nLightningDamage);
		_AddDamage(dicDamage, EElemental.Poison, nPoisonDamage);
		_AddDamage(dicDamage, EElemental.Darkness, nDarknessDamage);
		_AddDamage(dicDamage, EElemental.Arcane, nArcaneDamage);
		_AddDamage(dicDamage, EElemental.Light, nLightDamage);

		EApllyDamageCondition condition = EApllyDamageCondition.None;
		if (isCritical != 0)			condition |= EApllyDamageCondition.isCritical;
		if (isAccuracy != 0)			condition |= EApllyDamageCondition.isAccuracy;
		if (isPierceShield != 0)		condition |= EApllyDamageCondition.isPierceShield;
		if (isPierceResistance != 0)	condition |= EApllyDamageCondition.isPierceResistance;

		SpawnParticle(target, strParticleHit);
		_PlaySoundHit(attacker, target, strSoundHit);

		target.ApplyDamage(attacker, hitType, dicDamage, condition, isShowLabel);
	}

	/// <summary>
	/// Damages every target of the scan mode in a circle of radius nRange around vCenter.
	/// lsHitList holds the UDIDs already hit (skipped); the targets hit now are added to it. It may be null.
	/// </summary>
	public static void ApplyDamageAOE(CCharacter attacker, List<ushort> lsHitList, Vector3 vCenter, EScanMode eScanMode, float nRange,
									  ushort nPhysicDamage, ushort nFireDamage, ushort nIceDamage, ushort nLightningDamage,
									  ushort nPoisonDamage, ushort nDarknessDamage, ushort nArcaneDamage, ushort nLightDamage,
									  byte isCritical, byte isAccuracy, byte isPierceShield, byte isPierceResistance,
									  EHitType hitType, string strParticleHit, string strSoundHit, bool isShowLabel = true)
	{
		if (attacker == null)
		{
			return;
		}

		List<CCharacter> lsTarget = _ScanTargets(attacker, attacker.Team, lsHitList, eScanMode, position => _IsInCircle(position, vCenter, nRange, 0));

		_ApplyDamageToTargets(attacker, lsTarget, lsHitList, 1.0f,
							  nPhysicDamage, nFireDamage, nIceDamage, nLightningDamage, nPoisonDamage, nDarknessDamage, nArcaneDamage, nLightDamage,
							  isCritical, isAccuracy, isPierceShield, isPierceResistance, hitType, strParticleHit, strSoundHit, isShowLabel);
	}

	/// <summary>
	/// As ApplyDamageAOE, but the damage falls with the distance to vCenter: full at the center,
	/// nMinPercentOfDamage percent at the edge of the circle.
	/// </summary>
	public static void ApplyDamageAOEWithRadius(CCharacter attacker, List<ushort> lsHitList, Vector3 vCenter, EScanMode eScanMode, float nRange, float nMinPercentOfDamage,
												ushort nPhysicDamage, ushort nFireDamage, ushort nIceDamage, ushort nLightningDamage,
												ushort nPoisonDamage, ushort nDarknessDamage, ushort nArcaneDamage, ushort nLightDamage,
												byte isCritical, byte isAccuracy, byte isPierceShield, byte isPierceResistance,
												EHitType hitType, string strParticleHit, string strSoundHit, bool isShowLabel = true)
	{
		if (attacker == null)
		{
			return;
		}

		float fMinRatio = Mathf.Clamp01(nMinPercentOfDamage / 100.0f);
		foreach (CCharacter target in _ScanTargets(attacker, attacker.Team, lsHitList, eScanMode))
		{
			if (!_IsInCircle(target.GetPosition(), vCenter, nRange, 0))
			{
				continue;
			}

			float fRatio = 1.0f;
			if (nRange > 0)
			{
				float fDistance = _GroundDistance(target.GetPosition(), vCenter);
				fRatio = Mathf.Lerp(1.0f, fMinRatio, Mathf.Clamp01(fDistance / nRange));
			}

			List<CCharacter> lsTarget = new List<CCharacter>();
			lsTarget.Add(target);
			_ApplyDamageToTargets(attacker, lsTarget, lsHitList, fRatio,
								  nPhysicDamage, nFireDamage, nIceDamage, nLightningDamage, nPoisonDamage, nDarknessDamage, nArcaneDamage, nLightDamage,
								  isCritical, isAccuracy, isPierceShield, isPierceResistance, hitType, strParticleHit, strSoundHit, isShowLabel);
		}
	}

	/// <summary>
	/// Damages every target of the scan mode in a sector of radius nRange around vCenter, facing
	/// qRotation's forward, nAngle degrees wide (nAngle / 2 on each side).
	/// </summary>
	public static void ApplyDamageAOEWithArc(CCharacter attacker, List<ushort> lsHitList, Vector3 vCenter, EScanMode eScanMode, float nRange, float nAngle, Quaternion qRotation,
											 ushort nPhysicDamage, ushort nFireDamage, ushort nIceDamage, ushort nLightningDamage,
											 ushort nPoisonDamage, ushort nDarknessDamage, ushort nArcaneDamage, ushort nLightDamage,
											 byte isCritical, byte isAccuracy, byte isPierceShield, byte isPierceResistance,
											 EHitType hitType, string strParticleHit, string strSoundHit, bool isShowLabel = true)
	{
		if (attacker == null)
		{
			return;
		}

		Vector3 vForward = qRotation * Vector3.forward;
		List<CCharacter> lsTarget = _ScanTargets(attacker, attacker.Team, lsHitList, eScanMode, position => _IsInArc(position, vCenter, nRange, nAngle, vForward));

		_ApplyDamageToTargets(attacker, lsTarget, lsHitList, 1.0f,
							  nPhysicDamage, nFireDamage, nIceDamage, nLightningDamage, nPoisonDamage, nDarknessDamage, nArcaneDamage, nLightDamage,
							  isCritical, isAccuracy, isPierceShield, isPierceResistance, hitType, strParticleHit, strSoundHit, isShowLabel);
	}

	/// <summary>
	/// Damages every target of the scan mode in a straight band that starts at vStart and runs nRange
	/// along vDirection, nWidth wide (nWidth / 2 on each side).
	/// </summary>
	public static void ApplyDamageAOEWithStraight(CCharacter attacker, List<ushort> lsHitList, Vector3 vStart, EScanMode eScanMode, float nRange, Vector3 vDirection, float nWidth,
												  ushort nPhysicDamage, ushort nFireDamage, ushort nIceDamage, ushort nLightningDamage,
												  ushort nPoisonDamage, ushort nDarknessDamage, ushort nArcaneDamage, ushort nLightDamage,
												  byte isCritical, byte isAccuracy, byte isPierceShield, byte isPierceResistance,
												  EHitType hitType, string strParticleHit, string strSoundHit, bool isShowLabel = true)
	{
		if (attacker == null)
		{
			return;
		}

		List<CCharacter> lsTarget = _ScanTargets(attacker, attacker.Team, lsHitList, eScanMode, position => _IsInStraight(position, vStart, nRange, vDirection, nWidth));

		_ApplyDamageToTargets(attacker, lsTarget, lsHitList, 1.0f,
							  nPhysicDamage, nFireDamage, nIceDamage, nLightningDamage, nPoisonDamage, nDarknessDamage, nArcaneDamage, nLightDamage,
							  isCritical, isAccuracy, isPierceShield, isPierceResistance, hitType, strParticleHit, strSoundHit, isShowLabel);
	}

	/// <summary>
	/// Damages every target of the scan mode in a cross centered on vCenter: two bands nThick wide, one
	/// along vDirection and one across it, each reaching nRange from the center on both sides.
	/// </summary>
	public static void ApplyDamageAOEWithPlus(CCharacter attacker, List<ushort> lsHitList, Vector3 vCenter, EScanMode eScanMode, float nRange, Vector3 vDirection, float nThick,
											  ushort nPhysicDamage, ushort nFireDamage, ushort nIceDamage, ushort nLightningDamage,
											  ushort nPoisonDamage, ushort nDarknessDamage, ushort nArcaneDamage, ushort nLightDamage,
											  byte isCritical, byte isAccuracy, byte isPierceShield, byte isPierceResistance,
											  EHitType hitType, string strParticleHit, string strSoundHit, bool isShowLabel = true)
	{
		if (attacker == null)
		{
			return;
		}

		List<CCharacter> lsTarget = _ScanTargets(attacker, attacker.Team, lsHitList, eScanMode, position => _IsInPlus(position, vCenter, nRange, vDirection, nThick));

		_ApplyDamageToTargets(attacker, lsTarget, lsHitList, 1.0f,
							  nPhysicDamage, nFireDamage, nIceDamage, nLightningDamage, nPoisonDamage, nDarknessDamage, nArcaneDamage, nLightDamage,
							  isCritical, isAccuracy, isPierceShield, isPierceResistance, hitType, strParticleHit, strSoundHit, isShowLabel);
	}

	/// <summary>
	/// Damages one target of the scan mode, picked with the logical randomness among those in the circle
	/// of radius nRange around vCenter.
	/// </summary>
	public static void ApplyDamageAOERandom(CCharacter attacker, List<ushort> lsHitList, Vector3 vCenter, EScanMode eScanMode, float nRange,
											ushort nPhysicDamage, ushort nFireDamage, ushort nIceDamage, ushort nLightningDamage,
											ushort nPoisonDamage, ushort nDarknessDamage, ushort nArcaneDamage, ushort nLightDamage,
											byte isCritical, byte isAccuracy, byte isPierceShield, byte isPierceResistance,
											EHitType hitType, string strParticleHit, string strSoundHit, bool isShowLabel = true)
	{
		if (attacker == null)
		{
			return;
		}

		List<CCharacter> lsCandidate = new List<CCharacter>();
		foreach (CCharacter target in _ScanTargets(attacker, attacker.Team, lsHitList, eScanMode))
		{
			if (_IsInCircle(target.GetPosition(), vCenter, nRange, 0))
			{
				lsCandidate.Add(target);
			}
		}
		if (lsCandidate.Count == 0)
		{
			return;
		}

		List<CCharacter> lsTarget = new List<CCharacter>();
		lsTarget.Add(lsCandidate[LogicalRandomInRange(0, lsCandidate.Count)]);
		_ApplyDamageToTargets(attacker, lsTarget, lsHitList, 1.0f,
							  nPhysicDamage, nFireDamage, nIceDamage, nLightningDamage, nPoisonDamage, nDarknessDamage, nArcaneDamage, nLightDamage,
							  isCritical, isAccuracy, isPierceShield, isPierceResistance, hitType, strParticleHit, strSoundHit, isShowLabel);
	}

	private static void _ApplyDamageToTargets(CCharacter attacker, List<CCharacter> lsTarget, List<ushort> lsHitList, float fRatio,
											  ushort nPhysicDamage, ushort nFireDamage, ushort nIceDamage, ushort nLightningDamage,
											  ushort nPoisonDamage, ushort nDarknessDamage, ushort nArcaneDamage, ushort nLightDamage,
											  byte isCritical, byte isAccuracy, byte isPierceShield, byte isPierceResistance,
											  EHitType hitType, string strParticleHit, string strSoundHit, bool isShowLabel)
	{
		for (int i = 0; i < lsTarget.Count; i++)
		{
			CCharacter target = lsTarget[i];
			if (lsHitList != null)
			{
				lsHitList.Add(target.UDID);
			}

			ApplyDamage(attacker, target,
						_Scale(nPhysicDamage, fRatio), _Scale(nFireDamage, fRatio), _Scale(nIceDamage, fRatio), _Scale(nLightningDamage, fRatio),
						_Scale(nPoisonDamage, fRatio), _Scale(nDarknessDamage, fRatio), _Scale(nArcaneDamage, fRatio), _Scale(nLightDamage, fRatio),
						isCritical, isAccuracy, isPierceShield, isPierceResistance, hitType, strParticleHit, strSoundHit, isShowLabel);
		}
	}

	private static void _AddDamage(Dictionary<EElemental, ushort> dicDamage, EElemental element, ushort damage)
	{
		if (damage > 0)
		{
			dicDamage[element] = damage;
		}
	}

	private static ushort _Scale(ushort value, float fRatio)
	{
		if (fRatio >= 1.0f)
		{
			return value;
		}
		return (ushort)Mathf.RoundToInt(value * Mathf.Max(fRatio, 0.0f));
	}

	private static void _PlaySoundHit(CCharacter attacker, CCharacter target, string strSoundHit)
	{
		if (string.IsNullOrEmpty(strSoundHit) || CAudioManager.Instance == null)
		{
			return;
		}

		string strModel = attacker.GetCharacterData() != null ? attacker.GetCharacterData()._Model : string.Empty;
		CAudioManager.Instance.PlaySFX3D(CDataManager.SFX_HERO_BASE_PATH + strModel + "/", strSoundHit, target.GetPosition(), false);
	}
	#endregion

	#region Apply Buff
	/// <summary>
	/// Adds the buff buffID to target (CCharacter.ActionAddBuff, which hands it to its CBuffManager).
	/// The buff's values are data, with "Caster" and "Target" set to the UDIDs of caster and target.
	/// </summary>
	public static CBuffBase ApplyBuff(CCharacter caster, CCharacter target, int buffID, Dictionary<string, string> data)
	{
		if (target == null)
		{
			return null;
		}

		Dictionary<string, object> values = new Dictionary<string, object>();
		if (data != null)
		{
			foreach (KeyValuePair<string, string> item in data)
			{
				values[item.Key] = item.Value;
			}
		}
		if (caster != null)
		{
			values["Caster"] = caster.UDID.ToString();
		}
		values["Target"] = target.UDID.ToString();

		return target.ActionAddBuff(buffID, values);
	}

	/// <summary>
	/// Adds the buff to every target of the scan mode in a circle of radius nRange around vCenter.
	/// lsHitList holds the UDIDs already buffed (skipped); the targets buffed now are added to it. It may be null.
	/// </summary>
	public static void ApplyBuffAOE(CCharacter caster, List<ushort> lsHitList, Vector3 vCenter, EScanMode eScanMode, float nRange, int buffID, Dictionary<string, string> data)
	{
		if (caster == null)
		{
			return;
		}

		List<CCharacter> lsTarget = _ScanTargets(caster, caster.Team, lsHitList, eScanMode, position => _IsInCircle(position, vCenter, nRange, 0));
		_ApplyBuffToTargets(caster, lsTarget, lsHitList, buffID, data);
	}

	/// <summary>
	/// Adds the buff to every target of the scan mode in a sector (see ApplyDamageAOEWithArc).
	/// </summary>
	public static void ApplyBuffAOEWithArc(CCharacter caster, List<ushort> lsHitList, Vector3 vCenter, EScanMode eScanMode, float nRange, float nAngle, Quaternion qRotation, int buffID, Dictionary<string, string> data)
	{
		if (caster == null)
		{
			return;
		}

		Vector3 vForward = qRotation * Vector3.forward;
		List<CCharacter> lsTarget = _ScanTargets(caster, caster.Team, lsHitList, eScanMode, position => _IsInArc(position, vCenter, nRange, nAngle, vForward));
		_ApplyBuffToTargets(caster, lsTarget, lsHitList, buffID, data);
	}

	/// <summary>
	/// Adds the buff to every target of the scan mode in a straight band (see ApplyDamageAOEWithStraight).
	/// </summary>
	public static void ApplyBuffAOEWithStraight(CCharacter caster, List<ushort> lsHitList, Vector3 vStart, EScanMode eScanMode, float nRange, Vector3 vDirection, float nWidth, int buffID, Dictionary<string, string> data)
	{
		if (caster == null)
		{
			return;
		}

		List<CCharacter> lsTarget = _ScanTargets(caster, caster.Team, lsHitList, eScanMode, position => _IsInStraight(position, vStart, nRange, vDirection, nWidth));
		_ApplyBuffToTargets(caster, lsTarget, lsHitList, buffID, data);
	}

	/// <summary>
	/// Adds the buff to every target of the scan mode in a cross (see ApplyDamageAOEWithPlus).
	/// </summary>
	public static void ApplyBuffAOEWithPlus(CCharacter caster, List<ushort> lsHitList, Vector3 vCenter, EScanMode eScanMode, float nRange, Vector3 vDirection, float nThick, int buffID, Dictionary<string, string> data)
	{
		if (caster == null)
		{
			return;
		}

		List<CCharacter> lsTarget = _ScanTargets(caster, caster.Team, lsHitList, eScanMode, position => _IsInPlus(position, vCenter, nRange, vDirection, nThick));
		_ApplyBuffToTargets(caster, lsTarget, lsHitList, buffID, data);
	}

	private static void _ApplyBuffToTargets(CCharacter caster, List<CCharacter> lsTarget, List<ushort> lsHitList, int buffID, Dictionary<string, string> data)
	{
		for (int i = 0; i < lsTarget.Count; i++)
		{
			if (lsHitList != null)
			{
				lsHitList.Add(lsTarget[i].UDID);
			}
			ApplyBuff(caster, lsTarget[i], buffID, data);
		}
	}
	#endregion

	#region Find Targets
	/// <summary>
	/// Adds to lsResult every character of the scan mode (seen from caster's team) whose distance to
	/// vCenter is within [minRange, nRange], leaving out the UDIDs of lsIgnore (may be null).
	/// </summary>
	public static void FindTargetAOE(CEntity caster, List<CCharacter> lsResult, List<ushort> lsIgnore, Vector3 vCenter, EScanMode eScanMode, float nRange, float minRange = 0)
	{
		if (caster == null || lsResult == null)
		{
			return;
		}

		foreach (CCharacter target in _ScanTargets(caster, caster.Team, lsIgnore, eScanMode))
		{
			if (_IsInCircle(target.GetPosition(), vCenter, nRange, minRange))
			{
				lsResult.Add(target);
			}
		}
	}

	/// <summary>
	/// Adds to lsResult every character of the scan mode seen from team, whose distance to vCenter is
	/// within [minRange, nRange].
	/// </summary>
	public static void FindTargetAOE(ETeam team, Vector3 vCenter, EScanMode eScanMode, List<CCharacter> lsResult, float nRange, float minRange = 0)
	{
		if (lsResult == null)
		{
			return;
		}

		foreach (CCharacter target in _ScanTargets(null, team, null, eScanMode))
		{
			if (_IsInCircle(target.GetPosition(), vCenter, nRange, minRange))
			{
				lsResult.Add(target);
			}
		}
	}

	/// <summary>
	/// One character of the scan mode within [minRange, nRange] of vCenter, other than pExcept, picked
	/// with the logical randomness; null when there is none.
	/// </summary>
	public static CCharacter FindTargetRandom(CEntity caster, CEntity pExcept, Vector3 vCenter, EScanMode eScanMode, float nRange, float minRange = 0)
	{
		if (caster == null)
		{
			return null;
		}

		List<CCharacter> lsCandidate = new List<CCharacter>();
		foreach (CCharacter target in _ScanTargets(caster, caster.Team, null, eScanMode))
		{
			if (target != pExcept && _IsInCircle(target.GetPosition(), vCenter, nRange, minRange))
			{
				lsCandidate.Add(target);
			}
		}
		if (lsCandidate.Count == 0)
		{
			return null;
		}
		return lsCandidate[LogicalRandomInRange(0, lsCandidate.Count)];
	}

	/// <summary>
	/// The character of the scan mode within [minRange, nRange] of vCenter that has the least health
	/// (the first one on a tie); null when there is none.
	/// </summary>
	public static CCharacter FindTargetMinHP(CEntity caster, Vector3 vCenter, EScanMode eScanMode, float nRange, float minRange = 0)
	{
		if (caster == null)
		{
			return null;
		}

		CCharacter result = null;
		foreach (CCharacter target in _ScanTargets(caster, caster.Team, null, eScanMode))
		{
			if (!_IsInCircle(target.GetPosition(), vCenter, nRange, minRange))
			{
				continue;
			}
			if (result == null || target.GetHealth() < result.GetHealth())
			{
				result = target;
			}
		}
		return result;
	}

	/// <summary>
	/// The characters in play that the scan mode selects, seen from team (and caster):
	/// bit 0 of EScanMode: alive only; bit 1: caster's team (else the other teams);
	/// bit 2: with bit 1, without the caster itself ("WithOutMC"); without bit 1, every team ("All").
	/// Characters whose object is inactive (not in play yet) and the UDIDs of lsIgnore are left out.
	/// </summary>
	private static List<CCharacter> _ScanTargets(CEntity caster, ETeam team, List<ushort> lsIgnore, EScanMode eScanMode, Predicate<Vector3> isInShape = null)
	{
		List<CCharacter> result = new List<CCharacter>();
		if (CEntityManager.Instance == null || CEntityManager.Instance.Characters == null)
		{
			return result;
		}

		byte mode = (byte)eScanMode;
		bool isAliveOnly = (mode & 0x01) != 0;
		bool isAlliance = (mode & 0x02) != 0;
		bool isExtended = (mode & 0x04) != 0;

		List<CCharacter> lsCharacter = CEntityManager.Instance.Characters;
		for (int i = 0; i < lsCharacter.Count; i++)
		{
			CCharacter target = lsCharacter[i];
			if (target == null || target.UnityGameObject == null || !target.UnityGameObject.activeInHierarchy)
			{
				continue;
			}
			if (isAliveOnly && !target.IsAlive())
			{
				continue;
			}
			if (isAlliance)
			{
				if (target.Team != team)
				{
					continue;
				}
				if (isExtended && caster != null && target == caster)
				{
					continue;
				}
			}
			else if (!isExtended && target.Team == team)
			{
				continue;
			}
			if (lsIgnore != null && lsIgnore.Contains(target.UDID))
			{
				continue;
			}
			if (isInShape != null && !isInShape(target.GetPosition()))
			{
				continue;
			}
			result.Add(target);
		}
		return result;
	}
	#endregion

	#region Shapes
	private static float _GroundDistance(Vector3 a, Vector3 b)
	{
		float dx = a.x - b.x;
		float dz = a.z - b.z;
		return Mathf.Sqrt(dx * dx + dz * dz);
	}

	private static Vector3 _GroundDirection(Vector3 direction)
	{
		direction.y = 0.0f;
		if (direction.sqrMagnitude < 0.000001f)
		{
			return Vector3.forward;
		}
		return direction.normalized;
	}

	private static bool _IsInCircle(Vector3 position, Vector3 vCenter, float nRange, float minRange)
	{
		float fDistance = _GroundDistance(position, vCenter);
		return fDistance <= nRange && fDistance >= minRange;
	}

	private static bool _IsInArc(Vector3 position, Vector3 vCenter, float nRange, float nAngle, Vector3 vForward)
	{
		if (!_IsInCircle(position, vCenter, nRange, 0))
		{
			return false;
		}

		Vector3 vOffset = position - vCenter;
		vOffset.y = 0.0f;
		if (vOffset.sqrMagnitude < 0.000001f)
		{
			return true;
		}
		return Vector3.Angle(_GroundDirection(vForward), vOffset) <= nAngle * 0.5f;
	}

	private static bool _IsInStraight(Vector3 position, Vector3 vStart, float nRange, Vector3 vDirection, float nWidth)
	{
		Vector3 vAlong = _GroundDirection(vDirection);
		Vector3 vSide = new Vector3(vAlong.z, 0.0f, -vAlong.x);
		Vector3 vOffset = position - vStart;
		vOffset.y = 0.0f;

		float fAlong = Vector3.Dot(vOffset, vAlong);
		float fSide = Vector3.Dot(vOffset, vSide);
		return fAlong >= 0.0f && fAlong <= nRange && Mathf.Abs(fSide) <= nWidth * 0.5f;
	}

	private static bool _IsInPlus(Vector3 position, Vector3 vCenter, float nRange, Vector3 vDirection, float nThick)
	{
		Vector3 vAlong = _GroundDirection(vDirection);
		Vector3 vSide = new Vector3(vAlong.z, 0.0f, -vAlong.x);
		Vector3 vOffset = position - vCenter;
		vOffset.y = 0.0f;

		float fAlong = Mathf.Abs(Vector3.Dot(vOffset, vAlong));
		float fSide = Mathf.Abs(Vector3.Dot(vOffset, vSide));
		float fHalfThick = nThick * 0.5f;
		return (fAlong <= nRange && fSide <= fHalfThick) || (fSide <= nRange && fAlong <= fHalfThick);
	}
	#endregion

	#region Particles And Models
	/// <summary>
	/// Spawns the particle "id-profile" (profile 0 when left out) on entity through CPoolerManager.
	/// </summary>
	/// <returns>The particle's object, or null for an empty particle or a missing entity.</returns>
	public static GameObject SpawnParticle(CEntity entity, string strParticle)
	{
		if (entity == null || string.IsNullOrEmpty(strParticle) || CPoolerManager.Instance == null)
		{
			return null;
		}

		string[] pParticle = strParticle.Split('-');
		string strID = pParticle[0].Trim();
		if (strID.Length == 0)
		{
			return null;
		}

		int nProfile = 0;
		if (pParticle.Length > 1)
		{
			int.TryParse(pParticle[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out nProfile);
		}
		return CPoolerManager.Instance.UseParticle(entity, strID, nProfile);
	}

	/// <summary>
	/// Spawns the particle "id-profile" on every target of the scan mode in the circle of radius nRange around vCenter.
	/// </summary>
	public static void SpawnParticleAOE(CCharacter caster, Vector3 vCenter, float nRange, EScanMode eScanMode, string strParticle)
	{
		if (caster == null || string.IsNullOrEmpty(strParticle))
		{
			return;
		}

		foreach (CCharacter target in _ScanTargets(caster, caster.Team, null, eScanMode))
		{
			if (_IsInCircle(target.GetPosition(), vCenter, nRange, 0))
			{
				SpawnParticle(target, strParticle);
			}
		}
	}

	/// <summary>
	/// Hides (or shows again) the skinned meshes of an entity's model.
	/// </summary>
	public static void HideSkinMeshRenderer(CEntity entity, bool isHide)
	{
		if (entity == null || entity.UnityGameObject == null)
		{
			return;
		}

		SkinnedMeshRenderer[] renderers = entity.UnityGameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = !isHide;
		}
	}

	/// <summary>
	/// World position of a dummy (bone or marker) of an entity's model, through its CDummyMapping;
	/// the entity's position when it has no model.
	/// </summary>
	public static Vector3 GetDummyPosition(CEntity entity, EDummyType eDummyType)
	{
		if (entity == null)
		{
			return Vector3.zero;
		}

		GameObject model = entity.UnityGameObject;
		if (model == null)
		{
			return entity.GetPosition();
		}

		CDummyMapping mapping = model.GetComponent<CDummyMapping>();
		if (mapping == null)
		{
			mapping = model.AddComponent<CDummyMapping>();
		}
		return mapping.GetDummy(eDummyType).transform.position;
	}
	#endregion

	#region Attributes
	/// <summary>
	/// Adds the quality, grade and item bonuses ({EEntityDataFields name: value}, any may be null) to the
	/// character's data as modifiers, then refills its health and shields to the new values.
	/// </summary>
	public static void ApplyAttributes(CCharacter character, Dictionary<string, object> qualityBonus, Dictionary<string, object> gradeBonus, Dictionary<string, float> itemBonus = null)
	{
		if (character == null || character.GetCharacterData() == null)
		{
			return;
		}

		CCharacterData data = character.GetCharacterData();
		if (qualityBonus != null)
		{
			foreach (KeyValuePair<string, object> item in qualityBonus)
			{
				_AddAttributeModifier(data, item.Key, item.Value);
			}
		}
		if (gradeBonus != null)
		{
			foreach (KeyValuePair<string, object> item in gradeBonus)
			{
				_AddAttributeModifier(data, item.Key, item.Value);
			}
		}
		if (itemBonus != null)
		{
			foreach (KeyValuePair<string, float> item in itemBonus)
			{
				_AddAttributeModifier(data, item.Key, item.Value);
			}
		}

		character.SetHealth(data.GetHP());
		for (EElemental element = EElemental.Physical; element < EElemental.Count; element++)
		{
			character.SetShield(element, data.GetShield(element));
		}
		if (character.CharController != null)
		{
			character.CharController.LoadData();
		}
	}

	private static void _AddAttributeModifier(CCharacterData data, string key, object value)
	{
		float fValue;
		if (value == null || !float.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) || fValue == 0)
		{
			return;
		}

		EEntityDataFields field;
		if (!Enum.TryParse(key, out field))
		{
			Debug.LogWarning("[CGameUtility] ApplyAttributes(): unknown attribute " + key + ".");
			return;
		}

		JNetworkLayer.JObjectProperties<float> attribute = data.GetAttribute(field);
		if (attribute == null)
		{
			return;
		}

		JNetworkLayer.JSerializeProperties.IPropertyModifier modifier = attribute.CreateModifier();
		if (modifier == null)
		{
			return;
		}
		attribute.AddModifier(modifier);
		modifier.SetValue(fValue);
	}

	/// <summary>
	/// The value of an attribute as the hero screens show it: val is the hero's own value (its level data
	/// with grade and quality bonuses), addVal the bonus of its equipment.
	/// </summary>
	/// <returns>val + addVal.</returns>
	public static float GetDisplayValue(JCharacter character, Dictionary<string, object> gradeData, Dictionary<string, object> qualityData,
										Dictionary<string, float> additionData, EEntityDataFields field, out float val, out float addVal)
	{
		val = 0.0f;
		addVal = 0.0f;
		if (character == null)
		{
			return 0.0f;
		}

		string key = field.ToString();
		CCharacterData levelData = character.LevelData;
		if (levelData != null)
		{
			JNetworkLayer.JObjectProperties<float> attribute = levelData.GetAttribute(field);
			if (attribute != null)
			{
				val = attribute.CurrentValue;
			}
		}
		val += _GetBonus(gradeData, key);
		val += _GetBonus(qualityData, key);

		if (additionData != null && additionData.ContainsKey(key))
		{
			addVal = additionData[key];
		}
		return val + addVal;
	}

	private static float _GetBonus(Dictionary<string, object> data, string key)
	{
		object value;
		float fValue;
		if (data != null && data.TryGetValue(key, out value) && value != null
			&& float.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
		{
			return fValue;
		}
		return 0.0f;
	}

	/// <summary>
	/// Shows the gained attributes ({EEntityDataFields name: value}) as floating texts at position
	/// through the auto cast component: the hero's listed attributes first (GetAttributeDisplay), then the others.
	/// </summary>
	public static void ShowTextAttributes(JCharacter character, Dictionary<string, object> attributes, CAutoCastCompoment autoCastComponent, Vector3 position)
	{
		if (character == null || attributes == null || autoCastComponent == null)
		{
			return;
		}

		List<string> keys = new List<string>();
		EElemental element = character.Info != null ? character.Info.Element : EElemental.Physical;
		int[] display = GetAttributeDisplay(element);
		for (int i = 0; i < display.Length; i++)
		{
			string key = ((EEntityDataFields)(byte)display[i]).ToString();
			if (display[i] != 0 && attributes.ContainsKey(key) && !keys.Contains(key))
			{
				keys.Add(key);
			}
		}
		foreach (string key in attributes.Keys)
		{
			if (!keys.Contains(key))
			{
				keys.Add(key);
			}
		}

		for (int i = 0; i < keys.Count; i++)
		{
			float fValue = _GetBonus(attributes, keys[i]);
			if (fValue == 0)
			{
				continue;
			}

			fValue = Mathf.RoundToInt(fValue * CDataManager.Instance.GetAttributeScale(keys[i]));
			string text = CLanguageManager.LoadKey("txt" + keys[i].ToLower()) + " " + (fValue > 0 ? "+" : string.Empty) + fValue;
			autoCastComponent.AddStatusText(position, "Text", text, Color.white, 4, "Text_White", "Text_White");
		}
	}
	#endregion
}
