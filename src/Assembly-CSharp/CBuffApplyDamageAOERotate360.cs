/*
 * Buff that sweeps two opposite damage arcs around its owner while drawing two pooled laser lines
 * from effect dummies. InitBuff reads the damage setup and points one direction 90 degrees and the
 * other 270 degrees from the owner's facing at that moment. InstanceBuff starts the particle, both
 * timers and the lines. Each interval, UpdateBuff hits both arcs from the owner's current position
 * and turns both directions by nAngleOffset about the up axis; on every call it also moves the
 * line ends. StopBuff ends the particle and hands the lines back to the pooler.
 */
using UnityEngine;
using System.Collections.Generic;
using MOBA;
using JCore;

/// <summary>
/// CBuffApplyDamageAOERotate360
/// </summary>
public class CBuffApplyDamageAOERotate360 : CBuffBase
{
    public CBuffApplyDamageAOERotate360(CCharacter character, int id, Dictionary<string, object> values)
        : base(character, id, values)
    {

    }

    public override void InitBuff()
    {
        GetParticle("rotateparticle");

        pIntervalTimer = new JTimer();
        fDuractionTime = float.Parse(Values["rotatetime"].ToString());
        // nAngleOffset is already 15 here because field initializers run before the constructor
        // body. With rotatetime 2 the interval is 2 * 15 / 720 ≈ 0.042 s, so within rotatetime the
        // arcs step 48 times and each turns 720 degrees.
        fIntervalTime = fDuractionTime * nAngleOffset / 720;

        nRange = ushort.Parse(Values["Range"].ToString());
        nScanMode = ushort.Parse(Values["ScanMode"].ToString());

        // All eight damage keys, rotatetime, Range and ScanMode are required, and the damage is
        // fixed from config with no caster stats added.
        nPhysicDamage = ushort.Parse(Values["PhysicDamage"].ToString());
        nFireDamage = ushort.Parse(Values["FireDamage"].ToString());
        nIceDamage = ushort.Parse(Values["IceDamage"].ToString());
        nLightningDamage = ushort.Parse(Values["LightningDamage"].ToString());
        nPoisonDamage = ushort.Parse(Values["PoisonDamage"].ToString());
        nDarknessDamage = ushort.Parse(Values["DarknessDamage"].ToString());
        nArcaneDamage = ushort.Parse(Values["ArcaneDamage"].ToString());
        nLightDamage = ushort.Parse(Values["LightDamage"].ToString());

        // Defaults are reset here, so keys left out of Values give no hit particle, no shake and
        // zero flags.
        strParticleHit = string.Empty;
        nShakeIntensity = 0;
        isCritical = 0;
        isAccuracy = 0;
        isPierceShield = 0;
        isPierceResistance = 0;

        if (Values.ContainsKey("ParticleHit"))
            strParticleHit = Values["ParticleHit"].ToString();

        if (Values.ContainsKey("ShakeIntensity"))
            nShakeIntensity = ushort.Parse(Values["ShakeIntensity"].ToString());

        if (Values.ContainsKey("isCritical"))
            isCritical = byte.Parse(Values["isCritical"].ToString());

        if (Values.ContainsKey("isAccuracy"))
            isAccuracy = byte.Parse(Values["isAccuracy"].ToString());

        if (Values.ContainsKey("isPierceShield"))
            isPierceShield = byte.Parse(Values["isPierceShield"].ToString());

        if (Values.ContainsKey("isPierceResistance"))
            isPierceResistance = byte.Parse(Values["isPierceResistance"].ToString());

        // Rotating the facing's forward vector by 90 and 270 degrees about up gives the owner's
        // right and left. Both directions are fixed here and only turn through UpdateBuff, so the
        // owner turning later does not steer the arcs.
        vDirecionRight = Character.GetRotation() * Vector3.forward;
        vDirecionRight = Quaternion.AngleAxis(90.0f, Vector3.up) * vDirecionRight;

        vDirecionLeft = Character.GetRotation() * Vector3.forward;
        vDirecionLeft = Quaternion.AngleAxis(270.0f, Vector3.up) * vDirecionLeft;


    }

    public override void InstanceBuff()
    {
        PlayParticle();

        // The interval timer starts at zero instead of a full interval; UpdateBuff reloads it with
        // fIntervalTime after each hit.
        pIntervalTimer.SetCountDown(0.0f);
        // durationtime is read here, not in InitBuff, and bounds the buff's life separately from
        // rotatetime.
        buffTimer.SetCountDown(float.Parse(Values["durationtime"].ToString()));

        // The lines start at Effect_1 and Effect_2 and aim toward Effect_11 and Effect_12, so
        // these dummies must exist on the owner's DummyMapping.
        start_1 = Character.CharController.DummyMapping.GetDummy(EDummyType.Effect_1).transform;
        start_2 = Character.CharController.DummyMapping.GetDummy(EDummyType.Effect_2).transform;

        end_1 = Character.CharController.DummyMapping.GetDummy(EDummyType.Effect_11).transform;
        end_2 = Character.CharController.DummyMapping.GetDummy(EDummyType.Effect_12).transform;

        // UseLineRenderer may return null, in which case that line is skipped for the buff's whole
        // life.
        GameObject obj = CPoolerManager.Instance.UseLineRenderer(start_1, start_1.position, "LaserIronMan", 0.0f);
        if(obj != null)
        {
            line_1 = obj.GetComponent<CCustomLineRenderer>();
        }

        obj = CPoolerManager.Instance.UseLineRenderer(start_2, start_2.position, "LaserIronMan", 0.0f);
        if (obj != null)
        {
            line_2 = obj.GetComponent<CCustomLineRenderer>();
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
            CMatchManager.Instance.ShakeIntensity = nShakeIntensity;
            // Each arc is centred on the owner's current position and faces its direction, with
            // nAngleOffset as its angle argument, the same step the directions turn afterwards. A
            // null target list is passed.
            CGameUtility.ApplyDamageAOEWithArc(Character, null, Character.GetPosition(), (EScanMode)nScanMode, nRange, nAngleOffset, Quaternion.LookRotation(vDirecionRight),
                                                nPhysicDamage, nFireDamage, nIceDamage, nLightningDamage, nPoisonDamage,
                                                nDarknessDamage, nArcaneDamage, nLightDamage, isCritical, isAccuracy, isPierceShield, isPierceResistance, EHitType.AoeSkill, strParticleHit, string.Empty, true);

            CGameUtility.ApplyDamageAOEWithArc(Character, null, Character.GetPosition(), (EScanMode)nScanMode, nRange, nAngleOffset, Quaternion.LookRotation(vDirecionLeft),
                                                nPhysicDamage, nFireDamage, nIceDamage, nLightningDamage, nPoisonDamage,
                                                nDarknessDamage, nArcaneDamage, nLightDamage, isCritical, isAccuracy, isPierceShield, isPierceResistance,
                                                EHitType.AoeSkill, strParticleHit, string.Empty, true);

            // Both directions turn the same way by the same amount, so they stay 180 degrees
            // apart.
            vDirecionRight = Quaternion.AngleAxis(nAngleOffset, Vector3.up) * vDirecionRight;
            vDirecionLeft = Quaternion.AngleAxis(nAngleOffset, Vector3.up) * vDirecionLeft;
            pIntervalTimer.SetCountDown(fIntervalTime);
        }

        buffTimer.Update(deltaTime);

        if (buffTimer.IsJustDone())
            eState = EBuffState.Stop;

        // Line ends move on every UpdateBuff call, not only on hits.
        if (line_1 != null)
            line_1.endPosition = GetEndPos(start_1.position, end_1.position);

        if (line_2)
            line_2.endPosition = GetEndPos(start_2.position, end_2.position);
    }

    public override void StopBuff()
    {
        StopParticle();

        // Each line is stopped at its end and given back to the pooler; the fields still point at
        // the returned objects.
        if (line_1 != null)
        {
            line_1.StopRendering(CCustomLineRenderer.PositionRendering.End);
            CPoolerManager.Instance.ReturnLineRenderer(line_1.gameObject);
        }

        if (line_2 != null)
        {
            line_2.StopRendering(CCustomLineRenderer.PositionRendering.End);
            CPoolerManager.Instance.ReturnLineRenderer(line_2.gameObject);
        }
    }

    public override void DestroyBuff()
    {

    }

    /// <summary>
    /// Returns a point nRange from the owner along the direction from vStart to vEnd, with the
    /// height forced to 10. Example: start (0,0,0), end (0,0,1), owner at (5,0,5) and range 8 give
    /// (5,10,13).
    /// </summary>
    private Vector3 GetEndPos(Vector3 vStart, Vector3 vEnd)
    {
        Vector3 vDirection = vStart;
        Vector3 vDir = vEnd;
        Vector3 position = Character.GetPosition();

        float oldDistance = Vector3.Distance(vDirection, Character.GetPosition());

        Vector3 newDirection = ((vDir - vDirection).normalized * nRange) + position;

        newDirection.y = 10f;

        return newDirection;
    }

    /// <summary>
    /// Times the steps between arc hits, separately from buffTimer.
    /// </summary>
    private JTimer pIntervalTimer;
    private float fIntervalTime;
    private float fDuractionTime;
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
    /// <summary>
    /// Degrees turned per hit, also passed as the arc angle to ApplyDamageAOEWithArc.
    /// </summary>
    private ushort nAngleOffset = 15;
    private Vector3 vDirecionRight = Vector3.zero;
    private Vector3 vDirecionLeft = Vector3.zero;

    private Transform start_1;
    private Transform start_2;
    private Transform end_1;
    private Transform end_2;

    private CCustomLineRenderer line_1;
    private CCustomLineRenderer line_2;
}
