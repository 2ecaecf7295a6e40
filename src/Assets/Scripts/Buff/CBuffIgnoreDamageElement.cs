/*
 * Makes the buff holder immune to a configured set of damage elements for BuffTime seconds,
 * optionally showing a pooled particle. InitBuff reads one optional flag per element. InstanceBuff
 * raises the holder's ignore counter for each flagged element, and StopBuff lowers each of those
 * by one. Because the counters are raised and lowered by one rather than set, this buff withdraws
 * only its own increment. The buff ends when its timer completes or the holder dies.
 */
using MOBA;
using System;
using System.Collections.Generic;
using UnityEngine;

public class CBuffIgnoreDamageElement : CBuffBase
{
    #region Variables
    //-------------------------------------------
    private float fBuffTime;
    /// <summary>
    /// These are per-element flags: any nonzero value enables the element, and a key missing from
    /// Values leaves the flag at 0 (off).
    /// </summary>
    byte isIgnoreDmgPhysic;
    byte isIgnoreDmgFire;
    byte isIgnoreDmgIce;
    byte isIgnoreDmgLightning;
    byte isIgnoreDmgPoison;
    byte isIgnoreDmgDarkness;
    byte isIgnoreDmgArcane;
    byte isIgnoreDmgLight;
    /// <summary>
    /// This stays empty when no Particle key is given, which leaves pParticle null and suppresses
    /// the effect.
    /// </summary>
    string strParticle = string.Empty;

    // work variable
    private GameObject goParticle;
    /// <summary>
    /// Holds the particle spec split on '-'. Element 0 and the integer parsed from element 1 are
    /// the arguments passed to UseParticle.
    /// </summary>
    private string[] pParticle;

    #endregion

    public CBuffIgnoreDamageElement(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {
    }

    public override void InitBuff()
    {
        // BuffTime is required, unlike the element flags and Particle read below.
        fBuffTime = float.Parse(Values["BuffTime"].ToString());

        if (Values.ContainsKey("isIgnoreDmgPhysic")) { isIgnoreDmgPhysic = byte.Parse(Values["isIgnoreDmgPhysic"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgFire")) { isIgnoreDmgFire = byte.Parse(Values["isIgnoreDmgFire"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgIce")) { isIgnoreDmgIce = byte.Parse(Values["isIgnoreDmgIce"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgLightning")) { isIgnoreDmgLightning = byte.Parse(Values["isIgnoreDmgLightning"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgPoison")) { isIgnoreDmgPoison = byte.Parse(Values["isIgnoreDmgPoison"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgDarkness")) { isIgnoreDmgDarkness = byte.Parse(Values["isIgnoreDmgDarkness"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgArcane")) { isIgnoreDmgArcane = byte.Parse(Values["isIgnoreDmgArcane"].ToString()); }
        if (Values.ContainsKey("isIgnoreDmgLight")) { isIgnoreDmgLight = byte.Parse(Values["isIgnoreDmgLight"].ToString()); }

        if (Values.ContainsKey("Particle")) { strParticle = Values["Particle"].ToString(); }
        if (!strParticle.Equals(string.Empty))
        {
            pParticle = strParticle.Split('-');
        }
    }

    public override void InstanceBuff()
    {
        buffTimer.SetCountDown(fBuffTime);

        if (isIgnoreDmgPhysic > 0) { Character.AddIgnorePhysicDamageCount(); }
        if (isIgnoreDmgFire > 0) { Character.AddIgnoreFireDamageCount(); }
        if (isIgnoreDmgIce > 0) { Character.AddIgnoreIceDamageCount(); }
        if (isIgnoreDmgLightning > 0) { Character.AddIgnoreLightningDamageCount(); }
        if (isIgnoreDmgPoison > 0) { Character.AddIgnorePoisonDamageCount(); }
        if (isIgnoreDmgDarkness > 0) { Character.AddIgnoreDarknessDamageCount(); }
        if (isIgnoreDmgArcane > 0) { Character.AddIgnoreArcaneDamageCount(); }
        if (isIgnoreDmgLight > 0) { Character.AddIgnoreLightDamageCount(); }

        // A spec with no '-' splits into a single element and spawns nothing, which avoids an
        // index error on pParticle[1].
        if (pParticle != null && pParticle.Length > 1)
        {
            this.goParticle = CPoolerManager.Instance.UseParticle(Character, pParticle[0], int.Parse(pParticle[1]));
        }
    }

    public override void UpgradeBuff()
    {
    }

    public override void UpdateBuff(float deltaTime)
    {
        buffTimer.Update(deltaTime);
        // This only sets the state; the immunity counters are released in StopBuff, not here.
        if (buffTimer.IsJustDone() || Character.IsAlive() == false)
        {
            eState = EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {
        // Uses the same flags as InstanceBuff, so each counter raised there is lowered by exactly
        // one here.
        if (isIgnoreDmgPhysic > 0) { Character.RemoveIgnorePhysicDamageCount(1); }
        if (isIgnoreDmgFire > 0) { Character.RemoveIgnoreFireDamageCount(1); }
        if (isIgnoreDmgIce > 0) { Character.RemoveIgnoreIceDamageCount(1); }
        if (isIgnoreDmgLightning > 0) { Character.RemoveIgnoreLightningDamageCount(1); }
        if (isIgnoreDmgPoison > 0) { Character.RemoveIgnorePoisonDamageCount(1); }
        if (isIgnoreDmgDarkness > 0) { Character.RemoveIgnoreDarknessDamageCount(1); }
        if (isIgnoreDmgArcane > 0) { Character.RemoveIgnoreArcaneDamageCount(1); }
        if (isIgnoreDmgLight > 0) { Character.RemoveIgnoreLightDamageCount(1); }

        CPoolerManager.Instance.ReturnParticle(this.goParticle);
    }

    public override void DestroyBuff()
    {
    }
}
