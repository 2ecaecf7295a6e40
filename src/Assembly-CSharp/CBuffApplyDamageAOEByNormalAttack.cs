/*
 * Buff that, while its timer runs, may strike an area each time its owner's normal-attack count
 * changes. InitBuff reads its setup from Values and looks up the caster and target entities by ID.
 * Each frame, UpdateBuff runs UpdateOnAttack and then the buff timer, and stops the buff when the
 * timer finishes. A trigger that passes the chance roll deals the configured per-element damage,
 * plus the caster's own damage of each element whose include flag is set. StopBuff halts the
 * latest start sound and returns the latest AOE particle to the pool.
 */
using UnityEngine;
using MOBA;
using System.Collections.Generic;
using JCore;

/// <summary>
/// CBuffApplyDamageAOEByNormalAttack
/// </summary>
public class CBuffApplyDamageAOEByNormalAttack : CBuffBase
{
    public CBuffApplyDamageAOEByNormalAttack(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    /// <summary>
    /// bufftime, chancepercent, Range, ScanMode, Caster and Target are required, and a missing one
    /// throws KeyNotFoundException. Every other key is optional and leaves its field at the default
    /// (false, 0 or empty) when absent.
    /// </summary>
    public override void InitBuff()
    {
        fBuffTime = float.Parse(Values["bufftime"].ToString());
        nChanceApplyDamage = int.Parse(Values["chancepercent"].ToString());
        nRange = ushort.Parse(Values["Range"].ToString());
        nScanMode = ushort.Parse(Values["ScanMode"].ToString());

        nCasterID = ushort.Parse(Values["Caster"].ToString());
        nTargetID = ushort.Parse(Values["Target"].ToString());

        // The include flags are unboxed with a bool cast, so these values must be stored as bool
        // objects; a string such as "true" throws InvalidCastException.
        if (Values.ContainsKey("IncludePhysicDmgData"))
            isIncludePhysicDmgData = (bool)Values["IncludePhysicDmgData"];

        if (Values.ContainsKey("IncludeFireDmgData"))
            isIncludeFireDmgData = (bool)Values["IncludeFireDmgData"];

        if (Values.ContainsKey("IncludeIceDmgData"))
            isIncludeIceDmgData = (bool)Values["IncludeIceDmgData"];

        if (Values.ContainsKey("IncludeLightningDmgData"))
            isIncludeLightningDmgData = (bool)Values["IncludeLightningDmgData"];

        if (Values.ContainsKey("IncludePoisonDmgData"))
            isIncludePoisonDmgData = (bool)Values["IncludePoisonDmgData"];

        if (Values.ContainsKey("IncludeDarknessData"))
            isIncludeDarknessData = (bool)Values["IncludeDarknessData"];

        if (Values.ContainsKey("IncludeArcaneDmgData"))
            isIncludeArcaneDmgData = (bool)Values["IncludeArcaneDmgData"];

        if (Values.ContainsKey("IncludeLightDmgData"))
            isIncludeLightDmgData = (bool)Values["IncludeLightDmgData"];

        if (Values.ContainsKey("PhysicDamage"))
            nPhysicDamage = ushort.Parse(Values["PhysicDamage"].ToString());

        if (Values.ContainsKey("FireDamage"))
            nFireDamage = ushort.Parse(Values["FireDamage"].ToString());

        if (Values.ContainsKey("IceDamage"))
            nIceDamage = ushort.Parse(Values["IceDamage"].ToString());

        if (Values.ContainsKey("LightningDamage"))
            nLightningDamage = ushort.Parse(Values["LightningDamage"].ToString());

        if (Values.ContainsKey("PoisonDamage"))
            nPoisonDamage = ushort.Parse(Values["PoisonDamage"].ToString());

        if (Values.ContainsKey("DarknessDamage"))
            nDarknessDamage = ushort.Parse(Values["DarknessDamage"].ToString());

        if (Values.ContainsKey("ArcaneDamage"))
            nArcaneDamage = ushort.Parse(Values["ArcaneDamage"].ToString());

        if (Values.ContainsKey("LightDamage"))
            nLightDamage = ushort.Parse(Values["LightDamage"].ToString());

        if (Values.ContainsKey("ShakeIntensity"))
            nShakeIntensity = ushort.Parse(Values["ShakeIntensity"].ToString());

        if (Values.ContainsKey("ParticleHit"))
            strParticleHit = Values["ParticleHit"].ToString();

        if (Values.ContainsKey("ParticleAOE"))
            strParticleAOE = Values["ParticleAOE"].ToString();

        if (Values.ContainsKey("Soundhit"))
            strSoundHit = Values["Soundhit"].ToString();

        if (Values.ContainsKey("Soundstart"))
            strSoundStart = Values["Soundstart"].ToString();

        if (Values.ContainsKey("isCritical"))
            isCritical = byte.Parse(Values["isCritical"].ToString());

        if (Values.ContainsKey("isAccuracy"))
            isAccuracy = byte.Parse(Values["isAccuracy"].ToString());

        if (Values.ContainsKey("isPierceShield"))
            isPierceShield = byte.Parse(Values["isPierceShield"].ToString());

        if (Values.ContainsKey("isPierceResistance"))
            isPierceRes = byte.Parse(Values["isPierceResistance"].ToString());

        // The as cast gives null when an ID is not found or names an entity that is not a
        // CCharacter, and UpdateOnAttack then does nothing.
        pCaster = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;
        pTarget = CEntityManager.Instance.FindEntityByUDID(nTargetID) as CCharacter;

        // ParticleAOE is split on '-' into a particle name and an integer used when spawning; for
        // example, "Blast-2" gives {"Blast", "2"}. Without a second part, no AOE particle is
        // spawned.
        if (!strParticleAOE.Equals(string.Empty))
        {
            pParticleAOE = strParticleAOE.Split(new char[1] { '-' });
        }

        if (pCaster == null)
            return;

        if (pTarget == null)
            return;
    }

    public override void InstanceBuff()
    {
        // The buff lasts bufftime seconds from instancing.
        buffTimer.SetCountDown(fBuffTime);
    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        // Runs before the timer update, so a normal attack on the frame the timer ends still gets
        // its chance.
        UpdateOnAttack(deltaTime);

        buffTimer.Update(deltaTime);

        if (buffTimer.IsJustDone())
            eState = EBuffState.Stop;
    }

    public override void StopBuff()
    {
        // Both fields hold only the latest trigger's sound and particle, because each trigger
        // overwrites them.
        if (pSoundStart != null)
        {
            pSoundStart.Stop();
        }

        if(goParticleAOE != null)
        {
            CPoolerManager.Instance.ReturnParticle(goParticleAOE);
        }
    }

    public override void DestroyBuff()
    {

    }

    /// <summary>
    /// Fires at most once per call: the owner's normal-attack count must have changed and the
    /// chance roll must pass. The count check reads Character, the buff owner, while damage comes
    /// from pCaster, so the two can be different characters.
    /// </summary>
    private void UpdateOnAttack(float deltaTime)
    {
        if (pCaster == null)
            return;

        if (pTarget == null)
            return;

        if (Character.StatisticalComponent.HasChange(ECharacterStaticalField.NumberOfNormalAttack) == false)
            return;

        if (CGameUtility.LogicalRandomChance(nChanceApplyDamage) == false)
            return;

        // The strike is centred on where the target's own target stands, not on pTarget itself.
        vActionPosition = pTarget.GetTargetEntity().GetPosition();

        // Shared match value that is set on every trigger; without a ShakeIntensity key it is set
        // to 0.
        CMatchManager.Instance.ShakeIntensity = nShakeIntensity;


        //Collect damage from character
        CCharacterData pData = pCaster.GetCharacterData();

        // Totals restart from the configured values on each trigger, so the caster's bonus is not
        // added on top of a previous trigger's total.
        nPhysicDamageLogic = nPhysicDamage;
        nFireDamageLogic = nFireDamage;
        nIceDamageLogic = nIceDamage;
        nLightningDamageLogic = nLightningDamage;
        nPoisonDamageLogic = nPoisonDamage;
        nDarknessDamageLogic = nDarknessDamage;
        nArcaneDamageLogic = nArcaneDamage;
        nLightDamageLogic = nLightDamage;

        // Example: PhysicDamage 50 with its flag set and a caster physical damage of 120 gives
        // 170. The totals stay ushort, so a sum past 65535 wraps.
        if (isIncludePhysicDmgData)
            nPhysicDamageLogic += pData.GetDamage(EElemental.Physical);

        if (isIncludeFireDmgData)
            nFireDamageLogic += pData.GetDamage(EElemental.Fire);

        if (isIncludeIceDmgData)
            nIceDamageLogic += pData.GetDamage(EElemental.Ice);
            
        if (isIncludeLightningDmgData)
            nLightningDamageLogic += pData.GetDamage(EElemental.Lightning);

        if(isIncludePoisonDmgData)
            nPoisonDamageLogic += pData.GetDamage(EElemental.Poison);

        if (isIncludeDarknessData)
            nDarknessDamageLogic += pData.GetDamage(EElemental.Darkness);

        if (isIncludeArcaneDmgData)
            nArcaneDamageLogic += pData.GetDamage(EElemental.Arcane);

        if (isIncludeLightDmgData)
            nLightDamageLogic += pData.GetDamage(EElemental.Light);

        // A fresh list is handed to ApplyDamageAOE on each trigger and dropped after the call.
        List<ushort> pTargetList = new List<ushort>();

        CGameUtility.ApplyDamageAOE(pCaster, pTargetList, vActionPosition, (EScanMode)nScanMode, nRange, 
                                    nPhysicDamageLogic, nFireDamageLogic, nIceDamageLogic, nLightningDamageLogic, nPoisonDamageLogic,
                                    nDarknessDamageLogic, nArcaneDamageLogic, nLightDamageLogic,
                                    isCritical, isAccuracy, isPierceShield, isPierceRes,  EHitType.AoeSkill, strParticleHit, strSoundHit, true);

        pTargetList.Clear();
        pTargetList = null;

        // The start sound plays at the caster from a folder named after its model; for example,
        // model "Knight" gives SFX_HERO_BASE_PATH + "Knight/".
        if (strSoundStart.Length > 0)
        {
            string strModel = pCaster.GetCharacterData()._Model;
            pSoundStart = CAudioManager.Instance.PlaySFX3D(CDataManager.SFX_HERO_BASE_PATH + strModel + '/', strSoundStart, pCaster.GetPosition(), false);
        }

        if (pParticleAOE != null && pParticleAOE.Length > 1)
        {
            // pParticleAOE[1] must parse as an int, or int.Parse throws here during a trigger
            // rather than in InitBuff.
            goParticleAOE = CPoolerManager.Instance.UseParticle(vActionPosition, pParticleAOE[0], int.Parse(pParticleAOE[1]));
        }
    }



    private float fBuffTime;
    /// <summary>
    /// Value of the chancepercent key, handed to LogicalRandomChance on each trigger.
    /// </summary>
    private int nChanceApplyDamage;

    private CCharacter pCaster;
    private CCharacter pTarget;

    /// <summary>
    /// Entity IDs from the Caster and Target keys, resolved once in InitBuff.
    /// </summary>
    private ushort nCasterID;
    private ushort nTargetID;

    private UnityEngine.Vector3 vActionPosition = Vector3.zero;

    private string strParticleHit = string.Empty;
    private string strParticleAOE = string.Empty;
    private string strSoundHit = string.Empty;
    private string strSoundStart = string.Empty;

    private bool isIncludePhysicDmgData;
    private bool isIncludeFireDmgData;
    private bool isIncludeIceDmgData;
    private bool isIncludeLightningDmgData;
    private bool isIncludePoisonDmgData;
    private bool isIncludeDarknessData;
    private bool isIncludeArcaneDmgData;
    private bool isIncludeLightDmgData;

    /// <summary>
    /// Configured per-element base damage, 0 when its key is absent.
    /// </summary>
    private ushort nPhysicDamage;
    private ushort nFireDamage;
    private ushort nIceDamage;
    private ushort nLightningDamage;
    private ushort nPoisonDamage;
    private ushort nDarknessDamage;
    private ushort nArcaneDamage;
    private ushort nLightDamage;

    /// <summary>
    /// Per-trigger totals sent to ApplyDamageAOE.
    /// </summary>
    private ushort nPhysicDamageLogic;
    private ushort nFireDamageLogic;
    private ushort nIceDamageLogic;
    private ushort nLightningDamageLogic;
    private ushort nPoisonDamageLogic;
    private ushort nDarknessDamageLogic;
    private ushort nArcaneDamageLogic;
    private ushort nLightDamageLogic;

    private ushort nRange;
    private ushort nScanMode;
    private ushort nShakeIntensity;
    /// <summary>
    /// Byte flags passed straight to ApplyDamageAOE, 0 unless their keys are given.
    /// </summary>
    private byte isCritical;
    private byte isAccuracy;
    private byte isPierceShield;
    private byte isPierceRes;
    private GameObject goParticleAOE;

    private string[] pParticleAOE;

    private AudioSource pSoundStart;
}
