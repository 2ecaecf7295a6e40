/*
 * Implements a timed self-destruct buff. InitBuff reads its settings from the Values dictionary
 * and resolves the caster, and InstanceBuff starts the countdown. On the tick the countdown
 * finishes, UpdateBuff marks the buff stopped and runs OnSuicide. OnSuicide adds the caster's own
 * elemental damage to each base damage whose include flag is set, passes the eight totals to
 * CGameUtility.ApplyDamageAOE around the holder's position, sets the holder's health to zero, and
 * starts the start sound and the area particle. StopBuff later releases that sound and particle,
 * so it depends on the fields OnSuicide fills.
 */
using UnityEngine;
using MOBA;
using System.Collections.Generic;
using JCore;
public class CBuffSuicide : CBuffBase
{
   
    
    /// <summary>
    /// Resolved once in InitBuff from nCasterID. It stays null when no character has that ID, and
    /// then OnSuicide does nothing at all.
    /// </summary>
    private CCharacter pCaster;

    private ushort nCasterID;
   

    private float fBuffTime;

    /// <summary>
    /// When a flag is set, the matching base damage below is raised by the caster's damage of that
    /// element at the moment of detonation. Each flag is false unless its key is present.
    /// </summary>
    private bool isIncludePhysicDmgData;
    private bool isIncludeFireDmgData;
    private bool isIncludeIceDmgData;
    private bool isIncludeLightningDmgData;
    private bool isIncludePoisonDmgData;
    private bool isIncludeDarknessData;
    private bool isIncludeArcaneDmgData;
    private bool isIncludeLightDmgData;

    /// <summary>
    /// Base damage per element from the configuration; any element whose key is left out stays
    /// zero.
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
    /// Per-element totals rebuilt from the base values at the start of each OnSuicide call, so no
    /// earlier sum carries over.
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
    /// Kept as bytes and passed unchanged to ApplyDamageAOE. Each is parsed from its key when
    /// present and is otherwise zero.
    /// </summary>
    private byte isCritical;
    private byte isAccuracy;
    private byte isPierceShield;
    private byte isPierceRes;
    /// <summary>
    /// Pooled particle taken in OnSuicide and given back to the pool in StopBuff.
    /// </summary>
    private GameObject goParticleAOE;
    private string strParticleHit = string.Empty;
    private string strParticleAOE = string.Empty;
    private string strSoundHit = string.Empty;
    private string strSoundStart = string.Empty;
    /// <summary>
    /// ParticleAOE split on '-'. For example, "Blast-2" gives ["Blast", "2"]: the first part is the
    /// particle name, and the second is parsed as an int for UseParticle.
    /// </summary>
    private string[] pParticleAOE;
    private AudioSource pSoundStart;

    private Vector3 vActionPosition = Vector3.zero;

    public CBuffSuicide(CCharacter character, int id, Dictionary<string,object> values) : base(character,id,values)
    {

    }

    public override void InitBuff()
    {
        // BuffTime, Range, ScanMode and Caster are read without a ContainsKey check, so if any of
        // them is missing InitBuff throws before the optional keys are read.
        fBuffTime = float.Parse(Values["BuffTime"].ToString());
        nRange = ushort.Parse(Values["Range"].ToString());
        nScanMode = ushort.Parse(Values["ScanMode"].ToString());
        nCasterID = ushort.Parse(Values["Caster"].ToString());
        
       
		// The include flags are unboxed with a direct cast, so the stored value must be a boxed
		// bool; a string such as "true" throws InvalidCastException.
		if (Values.ContainsKey("IncludePhysicDmgData"))
        {
            isIncludePhysicDmgData = (bool)Values["IncludePhysicDmgData"];
        }

        if (Values.ContainsKey("IncludeFireDmgData"))
        {
            isIncludeFireDmgData = (bool)Values["IncludeFireDmgData"];
        }

        if (Values.ContainsKey("IncludeIceDmgData"))
        {
            isIncludeIceDmgData = (bool)Values["IncludeIceDmgData"];
        }

        if (Values.ContainsKey("IncludeLightningDmgData"))
        {
            isIncludeLightningDmgData = (bool)Values["IncludeLightningDmgData"];
        }

        if (Values.ContainsKey("IncludePoisonDmgData"))
        {
            isIncludePoisonDmgData = (bool)Values["IncludePoisonDmgData"];
        }

        if (Values.ContainsKey("IncludeDarknessData"))
        {
            isIncludeDarknessData = (bool)Values["IncludeDarknessData"];
        }

        if (Values.ContainsKey("IncludeArcaneDmgData"))
        {
            isIncludeArcaneDmgData = (bool)Values["IncludeArcaneDmgData"];
        }

        if (Values.ContainsKey("IncludeLightDmgData"))
        {
            isIncludeLightDmgData = (bool)Values["IncludeLightDmgData"];
        }

        if (Values.ContainsKey("PhysicDamage"))
        {
            nPhysicDamage = ushort.Parse(Values["PhysicDamage"].ToString());
        }

        if (Values.ContainsKey("FireDamage"))
        {
            nFireDamage = ushort.Parse(Values["FireDamage"].ToString());
        }

        if (Values.ContainsKey("IceDamage"))
        {
            nIceDamage = ushort.Parse(Values["IceDamage"].ToString());
        }
        
        if (Values.ContainsKey("LightningDamage"))
        {
            nLightningDamage = ushort.Parse(Values["LightningDamage"].ToString());
        }

        if (Values.ContainsKey("PoisonDamage"))
        {
            nPoisonDamage = ushort.Parse(Values["PoisonDamage"].ToString());
        }

        if (Values.ContainsKey("DarknessDamage"))
        {
            nDarknessDamage = ushort.Parse(Values["DarknessDamage"].ToString());
        }

        if (Values.ContainsKey("ArcaneDamage"))
        {
            nArcaneDamage = ushort.Parse(Values["ArcaneDamage"].ToString());
        }

        if (Values.ContainsKey("LightDamage"))
        {
            nLightDamage = ushort.Parse(Values["LightDamage"].ToString());
        }



        if (Values.ContainsKey("ShakeIntensity"))
        {
            nShakeIntensity = ushort.Parse(Values["ShakeIntensity"].ToString());
        }

        if (Values.ContainsKey("ParticleHit"))
        {
            strParticleHit = Values["ParticleHit"].ToString();
        }

        if (Values.ContainsKey("ParticleAOE"))
        {
            strParticleAOE = Values["ParticleAOE"].ToString();
        }

        // The two sound keys are spelled "Soundhit" and "Soundstart", with lowercase "hit" and
        // "start", and the data must match that spelling.
        if (Values.ContainsKey("Soundhit"))
        {
            strSoundHit = Values["Soundhit"].ToString();
        }

        if (Values.ContainsKey("Soundstart"))
        {
            strSoundStart = Values["Soundstart"].ToString();
        }
        
        if(Values.ContainsKey("isCritical"))
        {
            isCritical = byte.Parse(Values["isCritical"].ToString());
        }
        
        if(Values.ContainsKey("isAccuracy"))
        {
            isAccuracy = byte.Parse(Values["isAccuracy"].ToString());
        }
        
        if(Values.ContainsKey("isPierceShield"))
        {
            isPierceShield = byte.Parse(Values["isPierceShield"].ToString());
        }
        
        if(Values.ContainsKey("isPierceResistance"))
        {
            isPierceRes = byte.Parse(Values["isPierceResistance"].ToString());
        }

        // The split happens only when a name was given. With no ParticleAOE key, pParticleAOE
        // stays null and OnSuicide skips the area particle.
        if (!strParticleAOE.Equals(string.Empty))
        {
            pParticleAOE = strParticleAOE.Split('-');
        }

        
		pCaster = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;
    }

    public override void InstanceBuff()
    {
        // Starts the countdown whose end triggers the detonation in UpdateBuff.
        buffTimer.SetCountDown(fBuffTime);

    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
       buffTimer.Update(deltaTime);

        // IsJustDone fires only on the tick the countdown finishes, so OnSuicide runs once per
        // countdown; the state is switched to Stop before the call.
        if(buffTimer.IsJustDone())
        {
            eState = EBuffState.Stop;
            OnSuicide();
        }
    }

    public override void StopBuff()
    {
       // The sound and particle exist only if OnSuicide got far enough to create them, hence the
       // null checks.
       if(pSoundStart != null)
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

    private void OnSuicide()
    {

        // With no caster or no holder, no damage is applied and the holder keeps its health.
        if (pCaster == null)
            return;

        if (Character == null)
            return;

        // The holder's position is captured once and serves as both the blast centre and the spawn
        // point of the area particle.
        vActionPosition = Character.GetPosition();

        // Written on every detonation, so a missing ShakeIntensity key writes zero.
        CMatchManager.Instance.ShakeIntensity = nShakeIntensity;

        //Get status from caster
        CCharacterData casterData = pCaster.GetCharacterData();

        // Worked example: base FireDamage 50 with IncludeFireDmgData set and a caster fire damage
        // of 30 gives nFireDamageLogic 80; without the flag it stays 50.
        nPhysicDamageLogic = nPhysicDamage;

        nFireDamageLogic = nFireDamage;
  
        nIceDamageLogic = nIceDamage;

        nLightningDamageLogic = nLightningDamage;
     
        nPoisonDamageLogic = nPoisonDamage;

        nDarknessDamageLogic = nDarknessDamage;
     
        nArcaneDamageLogic = nArcaneDamage;
  
        nLightDamageLogic = nLightDamage;

        if (isIncludePhysicDmgData){
            nPhysicDamageLogic += casterData.GetDamage(EElemental.Physical);
        }
        if (isIncludeFireDmgData)
        {
            nFireDamageLogic += casterData.GetDamage(EElemental.Fire);
        }
        if (isIncludeIceDmgData)
        {
            nIceDamageLogic += casterData.GetDamage(EElemental.Ice);
        }
        if (isIncludeLightningDmgData)
        {
            nLightningDamageLogic += casterData.GetDamage(EElemental.Lightning);
        }
        if (isIncludePoisonDmgData)
        {
            nPoisonDamageLogic += casterData.GetDamage(EElemental.Poison);
        }
        if (isIncludeDarknessData)
        {
            nDarknessDamageLogic += casterData.GetDamage(EElemental.Darkness);
        }
        if (isIncludeArcaneDmgData)
        {
            nArcaneDamageLogic += casterData.GetDamage(EElemental.Arcane);
        }
        if (isIncludeLightDmgData)
        {
            nLightDamageLogic += casterData.GetDamage(EElemental.Light);
        }

        
        //Initialized targets
        List<ushort> lsTargets = new List<ushort>();
        // The list holds only the holder's own UDID when it is passed to ApplyDamageAOE.
        lsTargets.Add(Character.UDID);

        //Apply Damge with math scan mode logic
        CGameUtility.ApplyDamageAOE(
            Character,
            lsTargets,
            vActionPosition,
            (EScanMode)nScanMode,
            nRange,
            nPhysicDamageLogic,
            nFireDamageLogic,
            nIceDamageLogic,
            nLightningDamageLogic,
            nPoisonDamageLogic,
            nDarknessDamageLogic,
            nArcaneDamageLogic,
            nLightDamageLogic,
            isCritical,
            isAccuracy,
            isPierceShield,
            isPierceRes,
            EHitType.Suicide,
            strParticleHit,
            strSoundHit,
            true
        );

        // Health is forced to zero after ApplyDamageAOE returns, so the holder ends at zero health
        // whatever the blast did to it.
        Character.SetHealth(0);

        lsTargets.Clear();
        lsTargets = null;

        if (strSoundStart.Length > 0)
        {
            // The sound folder is the hero SFX base path, then the caster's model name, then a
            // slash. The sound follows the caster's transform, not the blast position.
            string strModel = pCaster.GetCharacterData()._Model;

            pSoundStart = CAudioManager.Instance.PlaySFX3D(CDataManager.SFX_HERO_BASE_PATH + strModel + "/", strSoundStart, pCaster.CharController.transform,false);
        }

        // Both parts are required. A value without '-' gives one part, so no particle is spawned,
        // and a non-numeric second part makes int.Parse throw.
        if(pParticleAOE != null && pParticleAOE.Length > 1)
        {
            goParticleAOE = CPoolerManager.Instance.UseParticle(vActionPosition, pParticleAOE[0], int.Parse(pParticleAOE[1]),false);
        }
       
    }
}
