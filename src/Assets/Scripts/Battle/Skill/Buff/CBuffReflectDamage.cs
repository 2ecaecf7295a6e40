/*
 * Reflects a fixed package of elemental damage back at attackers of a chosen character for as long
 * as the buff lasts. InitBuff parses the damage values and filters and resolves the caster and
 * target characters by UDID. InstanceBuff hooks ReflectDamage onto the target's OnAttacked event
 * and starts the timer, and StopBuff unhooks it. Those two calls must stay paired, or the handler
 * keeps firing after the buff ends. Each reflected hit uses the configured amounts, not the damage
 * actually received.
 */
using UnityEngine;
using System.Collections.Generic;
using MOBA;

public class CBuffReflectDamage : CBuffBase
{
    private float fBuffTime;
    private ECharacterAttackType eAttackerType;
    /// <summary>
    /// Compared against each incoming hit's type in ReflectDamage.
    /// </summary>
    private EHitType eHittype;
    /// <summary>
    /// UDIDs of the caster and of the character whose attackers are punished. They are resolved to
    /// characters at the end of InitBuff.
    /// </summary>
    private ushort nCasterID;
    private ushort nTargetID;

    private CCharacter pCaster;
    private CCharacter pTarget;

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
    private string strSoundStart = string.Empty;
    private string strSoundHit = string.Empty;

    public CBuffReflectDamage(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        GetParticle("buffparticle");

        // Required keys: a missing key, or a number outside the ushort range of 0 to 65535, throws
        // here.
        fBuffTime = float.Parse(Values["bufftime"].ToString());
        // The attack-type filter is read as a ushort and cast to the enum. Only attackers whose
        // attack type equals this value are reflected.
        eAttackerType = (ECharacterAttackType)ushort.Parse(Values["AttackerType"].ToString());

        nCasterID = ushort.Parse(Values["Caster"].ToString());
        nTargetID = ushort.Parse(Values["Target"].ToString());

        nPhysicDamage = ushort.Parse(Values["PhysicDamage"].ToString());
        nFireDamage = ushort.Parse(Values["FireDamage"].ToString());
        nIceDamage = ushort.Parse(Values["IceDamage"].ToString());
        nLightningDamage = ushort.Parse(Values["LightningDamage"].ToString());
        nPoisonDamage = ushort.Parse(Values["PoisonDamage"].ToString());
        nDarknessDamage = ushort.Parse(Values["DarknessDamage"].ToString());
        nArcaneDamage = ushort.Parse(Values["ArcaneDamage"].ToString());
        nLightDamage = ushort.Parse(Values["LightDamage"].ToString());

        // Optional values start empty or 0, so unset keys do not carry stale data into
        // ApplyDamage.
        strParticleHit = string.Empty;
        strSoundHit = string.Empty;
        strSoundStart = string.Empty;
        nShakeIntensity = 0;
        isCritical = 0;
        isAccuracy = 0;
        isPierceShield = 0;
        isPierceResistance = 0;
        if (Values.ContainsKey("ParticleHit"))
        {
            strParticleHit = Values["ParticleHit"].ToString();
        }
        if (Values.ContainsKey("SoundStart"))
        {
            strSoundStart = Values["SoundStart"].ToString();
        }
        if (Values.ContainsKey("SoundHit"))
        {
            strSoundHit = Values["SoundHit"].ToString();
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

        pCaster = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;
        // pTarget must resolve to a character, because InstanceBuff and StopBuff dereference it to
        // attach and detach the handler.
        pTarget = CEntityManager.Instance.FindEntityByUDID(nTargetID) as CCharacter;
    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(fBuffTime);
        // Subscribes the reflection. StopBuff removes exactly this delegate.
        pTarget.OnAttacked += ReflectDamage;
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        if(buffTimer.IsJustDone())
        {
            eState = EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {
        StopParticle();
        // Detaching here ends reflection as soon as the buff stops.
        pTarget.OnAttacked -= ReflectDamage;
    }

    public override void DestroyBuff()
    {
    }

    /// <summary>
    /// Called from the target's OnAttacked with the attacking entity, the hit type and the incoming
    /// damage by element. The incoming damage dictionary is not read: reflection always uses the
    /// fixed fields.
    /// </summary>
    private void ReflectDamage(CEntity character, EHitType hitType, Dictionary<EElemental, ushort> dicDamage)
    {
        var attacker = character as CCharacter;
        // Hits from other attack types are ignored.
        if (attacker.GetCharacterData().GetCharacterAttackType() != eAttackerType)
            return;
        if (hitType != eHittype)
            return;

        // Damage is dealt from pTarget to the attacker and tagged as a Splash hit, with the
        // configured hit particle and sound.
        CGameUtility.ApplyDamage(pTarget, attacker, nPhysicDamage, nFireDamage, nIceDamage, nLightningDamage, nPoisonDamage, nDarknessDamage, nArcaneDamage, nLightDamage, isCritical, isAccuracy, isPierceShield, isPierceResistance, EHitType.Splash, strParticleHit, strSoundHit, true);
    }
}
