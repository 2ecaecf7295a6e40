/// <summary>
/// Deals the same fixed damage mix to one target at a regular interval for "bufftime" seconds.
/// InitBuff parses the interval, duration, caster and target ids, eight per-element damage amounts
/// and optional hit settings, and InstanceBuff arms both timers. UpdateBuff fires a damage tick
/// whenever the interval timer runs out and ends the buff when the duration timer does. Nothing
/// needs undoing, so StopBuff is empty.
/// </summary>
public class CBuffDurationApplyDamage : CBuffBase 
{
    /// <summary>
    /// Separate from the base buffTimer, which tracks the total duration; this timer paces the
    /// ticks and is re-armed after each one.
    /// </summary>
    private JCore.JTimer pIntervalTimer;
    private float fIntervalTime;
    private float fBuffTime;

    private ushort nCasterID = 0;
    private ushort nTargetID = 0;

    private CCharacter pCaster;
    private CCharacter pTarget;

    private ushort nPhysicDamage = 0;
    private ushort nFireDamage   = 0;
    private ushort nIceDamage    = 0;
    private ushort nLightningDamage = 0;
    private ushort nPoisonDamage  = 0;
    private ushort nDarknessDamage = 0;
    private ushort nArcaneDamage  = 0;
    private ushort nLightDamage   = 0;
    private string strParticleHit = string.Empty;
    private ushort nShakeIntensity = 0;
    private byte isCritical        = 0;
    private byte isAccuracy       = 0;
    private byte isPierceShield   = 0;
    private byte isPierceResistance = 0;
    
    public CBuffDurationApplyDamage(CCharacter character, int id, System.Collections.Generic.Dictionary<string, object> values)
        : base(character, id, values)
	{
        pIntervalTimer = new JCore.JTimer();
    }

    public override void InitBuff()
    {
        // Key names are case-sensitive as written: "intervaltime" and "bufftime" are lower case,
        // while "Caster", "Target" and the damage keys are capitalised.
        fIntervalTime = float.Parse(this.Values["intervaltime"].ToString());
        fBuffTime = float.Parse(this.Values["bufftime"].ToString());
        nCasterID = ushort.Parse(this.Values["Caster"].ToString());
        nTargetID = ushort.Parse(this.Values["Target"].ToString());

        nPhysicDamage = ushort.Parse(this.Values["PhysicDamage"].ToString());
        nFireDamage = ushort.Parse(this.Values["FireDamage"].ToString());
        nIceDamage = ushort.Parse(this.Values["IceDamage"].ToString());
        nLightningDamage = ushort.Parse(this.Values["LightningDamage"].ToString());
        nPoisonDamage = ushort.Parse(this.Values["PoisonDamage"].ToString());
        nDarknessDamage = ushort.Parse(this.Values["DarknessDamage"].ToString());
        nArcaneDamage = ushort.Parse(this.Values["ArcaneDamage"].ToString());
        nLightDamage = ushort.Parse(this.Values["LightDamage"].ToString());

        // Optional settings are reset before the ContainsKey checks, so an absent key gives 0 or
        // an empty string rather than a value left from an earlier InitBuff.
        strParticleHit = string.Empty;
        nShakeIntensity = 0;
        isCritical         = 0;
        isAccuracy        = 0;
        isPierceShield    = 0;
        isPierceResistance = 0;

        if (this.Values.ContainsKey("ParticleHit"))
        {
            strParticleHit = this.Values["ParticleHit"].ToString();
        }

        if (this.Values.ContainsKey("ShakeIntensity"))
        {
            nShakeIntensity = ushort.Parse(this.Values["ShakeIntensity"].ToString());
        }

        if (this.Values.ContainsKey("isCritical"))
        {
            isCritical = byte.Parse(this.Values["isCritical"].ToString());
        }

        if (this.Values.ContainsKey("isAccuracy"))
        {
            isAccuracy = byte.Parse(this.Values["isAccuracy"].ToString());
        }

        if (this.Values.ContainsKey("isPierceShield"))
        {
            isPierceShield = byte.Parse(this.Values["isPierceShield"].ToString());
        }

        if (this.Values.ContainsKey("isPierceResistance"))
        {
            isPierceResistance = byte.Parse(this.Values["isPierceResistance"].ToString());
        }

        pCaster = CEntityManager.Instance.FindEntityByUDID(nCasterID) as CCharacter;
        pTarget = CEntityManager.Instance.FindEntityByUDID(nTargetID) as CCharacter;
    }

    public override void InstanceBuff()
    {
        // A zero countdown arms the first tick right away instead of one interval after the buff
        // starts.
        pIntervalTimer.SetCountDown(0.0f);
        buffTimer.SetCountDown(this.fBuffTime);
    }

    public override void UpgradeBuff()
    {

    }

    public override void UpdateBuff(float deltaTime)
    {
        // The interval timer is updated before the duration timer, so a tick that falls due on the
        // final frame still lands before the buff is marked stopped.
        pIntervalTimer.Update(deltaTime);
        if (pIntervalTimer.IsJustDone())
        {
            // ShakeIntensity is shared match-wide state; each tick overwrites it just before
            // applying damage, with 0 when the config had no "ShakeIntensity".
            CMatchManager.Instance.ShakeIntensity = this.nShakeIntensity;
            CGameUtility.ApplyDamage(pCaster, pTarget, nPhysicDamage, nFireDamage, nIceDamage, nLightningDamage, nPoisonDamage, nDarknessDamage, nArcaneDamage, nLightDamage, isCritical, isAccuracy, isPierceShield, isPierceResistance, MOBA.EHitType.BuffDuration, strParticleHit, string.Empty, true);

            pIntervalTimer.SetCountDown(this.fIntervalTime);
        }

        buffTimer.Update(deltaTime);
        if (buffTimer.IsJustDone())
        {
            eState = CBuffBase.EBuffState.Stop;
        }
    }

    public override void StopBuff()
    {

    }

    public override void DestroyBuff()
    {

    }
}
