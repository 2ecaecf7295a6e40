/*
 * Runs a poison aura around the buff's own character, damaging everything in range of that
 * character's current position at a fixed interval until the aura's lifetime ends. It reads the
 * same Values keys as the stationary poison zone, but the zone follows its owner. The zone
 * particle is attached via the character rather than a world position, and each tick re-reads the
 * character's position. InitBuff must run before InstanceBuff, since it creates the interval timer
 * and parses the settings that InstanceBuff and UpdateBuff consume. StopBuff hands the pooled
 * particle back.
 */
using UnityEngine;
using System.Collections.Generic;
using JCore;
using MOBA;

public class CBuffPoisonAOEType2 : CBuffBase
{
    /// <summary>
    /// Interval between damage ticks. It is rearmed after every tick rather than running once.
    /// </summary>
    private JTimer pIntervalTimer;
    private float fIntervalTime;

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
    private ushort nShakeIntensity;
    private byte isCritical;
    private byte isAccuracy;
    private byte isPierceShield;
    private byte isPierceResistance;

    private string strParticleHit = string.Empty;
    private string strParticleAOE = string.Empty;

    /// <summary>
    /// The pooled aura particle. It stays null if poisonaoeparticle is absent or empty.
    /// </summary>
    private GameObject goPoisonAOE;
    private CCharacter pTarget = null;

    private Vector3 vTarget = Vector3.zero;

    public CBuffPoisonAOEType2(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        pIntervalTimer = new JTimer();
        // Required keys throw when missing. The ushort parses also reject negative values and
        // anything above 65535.
        fIntervalTime = float.Parse(Values["intervaltime"].ToString());
        nRange = ushort.Parse(Values["Range"].ToString());
        nScanMode = ushort.Parse(Values["ScanMode"].ToString());
        nPhysicDamage = ushort.Parse(Values["PhysicDamage"].ToString());
        nFireDamage = ushort.Parse(Values["FireDamage"].ToString());
        nIceDamage = ushort.Parse(Values["IceDamage"].ToString());
        nLightningDamage = ushort.Parse(Values["LightningDamage"].ToString());
        nPoisonDamage = ushort.Parse(Values["PoisonDamage"].ToString());
        nDarknessDamage = ushort.Parse(Values["DarknessDamage"].ToString());
        nArcaneDamage = ushort.Parse(Values["ArcaneDamage"].ToString());
        nLightDamage = ushort.Parse(Values["LightDamage"].ToString());

        // Defaults for the optional keys, applied before the checks below so that absent keys read
        // as empty or 0.
        strParticleHit = string.Empty;
        strParticleAOE = string.Empty;
        nShakeIntensity = 0;
        isCritical = 0;
        isAccuracy = 0;
        isPierceShield = 0;
        isPierceResistance = 0;
        if (Values.ContainsKey("poisonaoeparticlehit"))
        {
            strParticleHit = Values["poisonaoeparticlehit"].ToString();
        }
        if (Values.ContainsKey("poisonaoeparticle"))
        {
            strParticleAOE = Values["poisonaoeparticle"].ToString();
        }
        if (Values.ContainsKey("ShakeIntensity"))
        {
            nShakeIntensity = ushort.Parse(Values["ShakeIntensity"].ToString());
        }
        if (Values.ContainsKey("isCritical"))
        {
            isCritical = byte.Parse(Values["isCritical"].ToString());
        }
        if (Values.ContainsKey("isAccuracy"))
        {
            isAccuracy = byte.Parse(Values["isAccuracy"].ToString());
        }
        if (Values.ContainsKey("isPierceShield"))
        {
            isPierceShield = byte.Parse(Values["isPierceShield"].ToString());
        }
        if (Values.ContainsKey("isPierceResistance"))
        {
            isPierceResistance = byte.Parse(Values["isPierceResistance"].ToString());
        }

        // The target's position is looked up and stored but is not used by the ticks below, which
        // centre on the owner. The lookup still has to resolve to a character, because its result
        // is dereferenced directly.
        pTarget = CEntityManager.Instance.FindEntityByUDID(ushort.Parse(Values["target"].ToString())) as CCharacter;
        vTarget = pTarget.GetPosition();
    }

    public override void InstanceBuff()
    {
        pIntervalTimer.SetCountDown(fIntervalTime);
        // Lifetime and tick spacing are independent. For example, intervaltime 0.5 with
        // poisonaoetime 3 gives about six ticks.
        buffTimer.SetCountDown(float.Parse(Values["poisonaoetime"].ToString()));

        if (!string.IsNullOrEmpty(strParticleAOE))
        {
            // The setting is split on '-' into a particle name and an integer. For example,
            // "aura-1" becomes "aura" and 1. A value with no hyphen throws.
            goPoisonAOE = CPoolerManager.Instance.UseParticle(Character, strParticleAOE.Split('-')[0], int.Parse(strParticleAOE.Split('-')[1]));
        }
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        pIntervalTimer.Update(deltaTime);
        if (pIntervalTimer.IsJustDone())
        {
            // Shake level is pushed on each tick. It is 0 when ShakeIntensity was not given.
            CMatchManager.Instance.ShakeIntensity = nShakeIntensity;

            Vector3 vCasterPosition = Character.GetPosition();
            // Both the spawn and the damage use the character's position as of this frame, so the
            // aura moves with its owner from tick to tick.
            CGameUtility.SpawnParticleAOE(Character, Character.GetPosition(), nRange, (EScanMode)nScanMode, strParticleHit);
            CGameUtility.ApplyDamageAOE(Character, null, vCasterPosition, (EScanMode)nScanMode, nRange, nPhysicDamage, nFireDamage, nIceDamage, nLightningDamage, nPoisonDamage, nDarknessDamage, nArcaneDamage, nLightDamage, isCritical, isAccuracy, isPierceShield, isPierceResistance, EHitType.Skill, strParticleHit, string.Empty, true);

            // The tick is handled before the lifetime check, so a tick that falls due on the
            // expiry frame still deals damage.
            pIntervalTimer.SetCountDown(fIntervalTime);
        }

        buffTimer.Update(deltaTime);

        if (buffTimer.IsJustDone())
        {
            eState = EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {
        // Releases the aura particle obtained in InstanceBuff.
        CPoolerManager.Instance.ReturnParticle(goPoisonAOE);
    }

    public override void DestroyBuff()
    {
    }
}
