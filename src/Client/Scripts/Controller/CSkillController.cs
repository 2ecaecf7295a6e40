using UnityEngine;
using System;
using JCore;
using JNetwork;
using System.Collections.Generic;

/// <summary>
/// Per-cast state lives in fields rather than locals because the FSM callbacks, the lifecycle
/// switch and the trigger scan all run on separate calls; ResetSkill clears most of it when the
/// Destroy state finishes, so a new per-cast field needs clearing there or it carries into the next
/// run of this component.
/// </summary>
public class CSkillController : MonoBehaviour, IMobaFixupdate, JUnityControllerInterface
{
    /// <summary>
    /// Seconds between trigger area scans, since the trigger timer is advanced by
    /// Time.fixedDeltaTime; Init and RefreshData restore it, and a script can override it through
    /// FuncSetRefreshTime until the next RefreshData.
    /// </summary>
    private const float DEFAULT_TRIGGER_INTERVAL = 0.05f;

    /// <summary>
    /// Each of these records the parameter key a handler is about to parse, so that when a Parse or
    /// lookup throws, the catch block can log which key failed; exceptionApplyBuff serves the buff
    /// handlers, exceptionApplyDamage the damage handlers and exceptionApplyHeal the fury-based
    /// heal reduction.
    /// </summary>
    private string exceptionApplyBuff = string.Empty;
    private string exceptionApplyDamage = string.Empty;
    private string exceptionApplyHeal = string.Empty;
    private string exceptionSpawnParticle = string.Empty;

    /// <summary>
    /// One pending script entry: UpdatePerform dequeues it and runs the matching FSM entry; for
    /// OnActivate and OnExit the entity is the skill itself, for trigger entries it is the scanned
    /// character whose UDID is written into the {udid} macro first.
    /// </summary>
    private struct QueueTriggerItem
    {
        public MOBA.ESkillEntry m_SkillEntry;
        public CEntity m_Entity;

        public QueueTriggerItem(MOBA.ESkillEntry entry, CEntity entity)
        {
            m_SkillEntry = entry;
            m_Entity = entity;
        }
    }

    /// <summary>
    /// Starts at End, so an instance that ticks before anyone calls SetState(Begin) goes straight
    /// to the End branch, which returns the skill to its pool and deactivates the GameObject.
    /// </summary>
    private MOBA.ESkillControllerState m_eState = MOBA.ESkillControllerState.End;
    /// <summary>
    /// Reading or writing this moves the GameObject the controller sits on; the lifecycle places it
    /// at the owner on Begin and then lets UpdateTransform follow a flying projectile or, when
    /// attached, the owner.
    /// </summary>
    private Vector3 SkillPosition
    {
        set
        {
            this.transform.position = value;
        }
        get
        {
            return this.transform.position;
        }
    }

    /// <summary>
    /// Filled through the ref parameter of GetSkillConfig; it names the FSM data CSkillFSM.LoadData
    /// loads and is stored as the {skillname} macro.
    /// </summary>
    private string m_strSkillName = string.Empty;
    private CSkillFSM m_pSkillFSM;
    private CSkill m_pSkill;
    /// <summary>
    /// Macro table handed to every PerformScript call; every key is wrapped in braces, such as
    /// "{size}" or "{udid}", and every value is a string, which EvaluateVariable and GetMacro read
    /// back.
    /// </summary>
    private Dictionary<string, string> m_pMacroData = new Dictionary<string, string>();
    private uint m_nSkillID;
    private ushort m_nSkillLevel;
    /// <summary>
    /// Owner and target are looked up by the UDIDs the skill entity carries when RefreshData runs;
    /// m_pTarget may be null, and then projectile spawning falls back to m_vTargetPos, set from
    /// outside through SetTargetPosition.
    /// </summary>
    private CCharacter m_pOwner;
    private CCharacter m_pTarget;
    private Vector3 m_vTargetPos = Vector3.zero;
    /// <summary>
    /// Characters found by the most recent area scan; UpdateTrigger clears it on every call, so
    /// between scans it is empty.
    /// </summary>
    private List<CCharacter> m_lsTriggerEntity;
    /// <summary>
    /// UDIDs of characters currently counted as inside the skill area: a UDID is added when its
    /// OnTriggerEnter is queued and removed when a later scan no longer finds it, so each character
    /// gets one enter per stay.
    /// </summary>
    private List<ushort> m_lsTriggerEnterExitBuffer;
    private JTimer m_pTriggerTimer;
    private float m_fTimeInterval = DEFAULT_TRIGGER_INTERVAL;
    /// <summary>
    /// Scan radius for trigger detection, parsed from the "size" macro in RefreshData and passed as
    /// the range of an AoeArea scan around the skill.
    /// </summary>
    private ushort m_fSkillSize;
    /// <summary>
    /// Wait timer and its result flag: FuncSetWaitTime creates and restarts the timer and sets the
    /// flag, UpdateTimer advances it, and the WaitTimeDone condition reports the flag to the FSM.
    /// </summary>
    private JTimer m_pWaitTime;
    private bool m_isWaitTimeComplete;
    /// <summary>
    /// Created by FuncTimeOut; once UpdateAddition sees it finish, the lifecycle moves to Exit.
    /// </summary>
    private JTimer m_pTimerTimeout;
    /// <summary>
    /// Entries are performed one per tick and only while the FSM reports ready, so entries queued
    /// in the same tick run in order over the following ticks.
    /// </summary>
    private Queue<QueueTriggerItem> m_pTriggerQueue = new Queue<QueueTriggerItem>();
    /// <summary>
    /// The main projectile spawned by a script action; UpdateTransform compares its lifecycle with
    /// m_eProjectileState each tick, and when the projectile reports End the skill moves to Exit.
    /// </summary>
    private CProjectile m_pProjectile;
    private MOBA.EProjectileState m_eProjectileState = MOBA.EProjectileState.End;
    /// <summary>
    /// Set and cleared by the attach and detach script actions; when true and no main projectile
    /// exists, UpdateTransform keeps the skill on the owner's position.
    /// </summary>
    private bool m_isAttachCharacter;

    /// <summary>
    /// Pooler UDIDs of particles spawned by this controller; UnspawnParticle and
    /// UnspawnCacheParticle search it to decide which particles to remove.
    /// </summary>
    private List<ushort> m_lsUDIDParticle = new List<ushort>();
    /// <summary>
    /// Particles a script spawned under its own cache ID so it can remove them later;
    /// Dictionary.Add throws on a cache ID already present, which the spawn handlers catch and log.
    /// </summary>
    private Dictionary<ushort, GameObject> m_dicCacheParticle = new Dictionary<ushort, GameObject>();
    /// <summary>
    /// Created on the first sub-projectile spawn; the OnExit entry empties it through
    /// ClearSubProjectile before the exit script runs.
    /// </summary>
    private List<CProjectile> m_lsSubProjectile;
    /// <summary>
    /// Shared by most action handlers to name the key being parsed for their catch-block log line;
    /// it keeps the last key set by whichever handler ran most recently.
    /// </summary>
    private string m_strExceptionAction = string.Empty;

    /// <summary>
    /// Points the caster's target at the Target UDID. There is no try block here, so a missing key
    /// or a non-numeric value throws back to the FSM caller, and the Caster UDID must resolve to a
    /// CCharacter for the call to succeed.
    /// </summary>
    private void SetTarget(Dictionary<string, string> obj)
    {
        CEntity entity = null;
        ushort _caster = ushort.Parse(obj["Caster"]);
        ushort _target = ushort.Parse(obj["Target"]);
        entity = CEntityManager.Instance.FindEntityByUDID(_caster);
        (entity as CCharacter).SetTargetUDID(_target);
    }

    /// <summary>
    /// Turns the caster's controller transform toward the target's position; when Caster and Target
    /// are the same UDID it returns early, because looking at its own position gives LookAt no
    /// direction to turn to.
    /// </summary>
    private void LookAtTarget(Dictionary<string, string> obj)
    {
        CCharacter caster = null;
        CCharacter target = null;

        ushort _caster = ushort.Parse(obj["Caster"]);
        ushort _target = ushort.Parse(obj["Target"]);

        if (_caster == _target)
        {
            return;
        }

        caster = CEntityManager.Instance.FindEntityByUDID(_caster) as CCharacter;
        target = CEntityManager.Instance.FindEntityByUDID(_target) as CCharacter;

        caster.CharController.transform.LookAt(target.GetPosition());
    }

    /// <summary>
    /// Writes the script's ShakeIntensity into the match manager's global setting; if the key is
    /// absent it only logs an error and leaves the current intensity unchanged.
    /// </summary>
    private void ShakeEffect(Dictionary<string, string> data)
    {
        try
        {
            ushort _shake_intensity = 0;

            if (data.ContainsKey("ShakeIntensity"))
            {
                m_strExceptionAction = "ShakeIntensity";
                _shake_intensity = ushort.Parse(data["ShakeIntensity"]);
                CMatchManager.Instance.ShakeIntensity = _shake_intensity;
            }
            else
            {
                Debug.LogError("[CSkillController] ShakeEffect(): Please set value to ShakeIntensity!");
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ShakeEffect(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". " 
                + m_strExceptionAction + ": " + data[m_strExceptionAction]);
        }
    }

    private void Statistical(Dictionary<string, string> obj)
    {

    }

    /// <summary>
    /// Makes the caster damage itself: caster is both attacker and target, the physical amount is
    /// the largest ushort value and every other element is zero, with all four flag bytes set to 1
    /// and a Critical hit type. A caster UDID that does not resolve to a CCharacter is logged and
    /// nothing is applied.
    /// </summary>
    private void Suicide(Dictionary<string, string> obj)
    {
        CCharacter caster = null;

        ushort _caster = ushort.Parse(obj["Caster"]);

        caster = CEntityManager.Instance.FindEntityByUDID(_caster) as CCharacter;

        if (caster == null)
        {
            Debug.LogError("[CSkillController] ApplyDamage(): Caster is null.");
            return;
        }

        CGameUtility.ApplyDamage(
            caster,
            caster,
            0xffff,
            0, 0, 0, 0, 0, 0, 0,
            1, 1, 1, 1,
            MOBA.EHitType.Critical,
            string.Empty, string.Empty, false);
    }

    private void SetAnim(Dictionary<string, string> obj)
    {

    }

    private void SetUpClock(Dictionary<string, string> obj)
    {

    }

    private void SetUpClockDamage(Dictionary<string, string> obj)
    {

    }

    private void SetUpClockBuff(Dictionary<string, string> obj)
    {

    }

    private void DestroySkill(Dictionary<string, string> obj)
    {

    }

    private void DebugSkill(Dictionary<string, string> obj)
    {

    }

    /// <summary>
    /// Hides or shows the target's skinned meshes: IsHideMeshRender equal to 1 hides them, and any
    /// other number passes false. The caster is only looked up to require that it exists.
    /// </summary>
    private void HideMeshRender(Dictionary<string, string> obj)
    {
        CEntity caster = null;
        CEntity target = null;

        ushort _caster = ushort.Parse(obj["Caster"]);
        ushort _target = ushort.Parse(obj["Target"]);
        ushort _hide_meshrender = ushort.Parse(obj["IsHideMeshRender"]);

        caster = CEntityManager.Instance.FindEntityByUDID(_caster);
        target = CEntityManager.Instance.FindEntityByUDID(_target);

        if (caster == null)
        {
            Debug.LogError("[CSkillController] SpawnProjectileStraight(): Caster is null.");
            return;
        }
        if (target == null)
        {
            Debug.LogError("[CSkillController] SpawnProjectileStraight(): Target is null.");
            return;
        }

        CGameUtility.HideSkinMeshRenderer(target, _hide_meshrender == 1);
    }

    /// <summary>
    /// Spawns the main projectile from the owner. When the controller has a target from
    /// RefreshData, the projectile is spawned against that target's UDID with the dummy type (2
    /// when "dummytype" is absent); otherwise it is spawned toward m_vTargetPos without a dummy
    /// type. Either way m_pProjectile is replaced, so UpdateTransform starts following the new one
    /// and ends the skill when it ends.
    /// </summary>
    private void FuncSpawnProjectile(Dictionary<string, string> obj)
    {
        try
        {
            m_strExceptionAction = "idprojectile";
            ushort _idprojectile = ushort.Parse(obj[m_strExceptionAction].ToString());

            ushort _dummy_type = 2;
            if (obj.ContainsKey("dummytype"))
            {
                m_strExceptionAction = "dummytype";
                _dummy_type = ushort.Parse(obj[m_strExceptionAction].ToString());
            }

            if (m_pTarget != null)
            {
                m_pProjectile = CPoolerProjectile.Instance.SpawnProjectile(_idprojectile, m_pOwner.UDID, m_pTarget.UDID,
                    0, 0, 0, 0, 0, 0, 0, 0, MOBA.EHitType.Normal, _dummy_type);
            }
            else
            {
                m_pProjectile = CPoolerProjectile.Instance.SpawnProjectile(_idprojectile, m_pOwner.UDID, m_vTargetPos,
                    0, 0, 0, 0, 0, 0, 0, 0, MOBA.EHitType.Normal);
            }
            // Marks the projectile as started so that the first lifecycle state the projectile
            // itself reports differs from this value and is picked up as a change by
            // UpdateTransform.
            m_eProjectileState = MOBA.EProjectileState.Start;
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncSpawnProjectile(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Spawns an animation-path projectile from a dummy point on the caster to the target's
    /// position shifted by that same dummy point, kept at the dummy's height. For example, dummy at
    /// (1,2,0) and target at (5,0,5) give an end point of (6,2,5). Caster, Target, idprojectile and
    /// dummytype are all required keys.
    /// </summary>
    private void SpawnProjectile(Dictionary<string, string> obj)
    {
        CEntity entity = null;
        CEntity target = null;
        Vector3 pos;
        Vector3 pos2;

        ushort param1 = ushort.Parse(obj["Caster"]);
        ushort param2 = ushort.Parse(obj["Target"]);
        ushort param3 = ushort.Parse(obj["idprojectile"]);
        ushort quitech = 0;
        ushort param5 = ushort.Parse(obj["dummytype"]);
        if (obj.ContainsKey("idprojectile"))
        {
            quitech = ushort.Parse(obj["idprojectile"]);
        }

        entity = CEntityManager.Instance.FindEntityByUDID(param1);
        target = CEntityManager.Instance.FindEntityByUDID(param2);

        if (entity == null)
        {
            Debug.LogError("[CSkillController] SpawnProjectile(): Caster is null.");
            return;
        }
        if (target == null)
        {
            Debug.LogError("[CSkillController] SpawnProjectile(): Target is null.");
            return;
        }

        // The dummy type number is cast straight to EDummyType, so its meaning comes from that
        // enum.
        pos = CGameUtility.GetDummyPosition(entity, (EDummyType)param5);
        pos2 = target.GetPosition();
        pos2 += pos;
        pos2.y = pos.y;

        m_pProjectile = CPoolerProjectile.Instance.SpawnProjectileAnimationPath(param3, m_pOwner.UDID, 0,
            pos, pos2, 0, 0, 0, 0, 0, 0, 0, 0, MOBA.EHitType.Normal, 2);
        m_eProjectileState = MOBA.EProjectileState.Start;
    }

    /// <summary>
    /// Fires a straight animation-path projectile along the caster's facing, ending 1000 units
    /// ahead at the dummy point's height. For example, a dummy point at (0,1,0) facing +x gives an
    /// end point of (1000,1,0).
    /// </summary>
    private void SpawnProjectileWithStraightNonTarget(Dictionary<string, string> obj)
    {
        CEntity entity = null;
        Vector3 pos;
        Vector3 pos2;

        ushort _udid_caster = ushort.Parse(obj["Caster"]);

        ushort param3 = ushort.Parse(obj["idprojectile"]);
        ushort param5 = ushort.Parse(obj["dummytype"]);

        entity = CEntityManager.Instance.FindEntityByUDID(_udid_caster);

        if (entity == null)
        {
            Debug.LogError("[CSkillController] SpawnProjectileStraight(): Caster is null.");
            return;
        }

        pos = CGameUtility.GetDummyPosition(entity, (EDummyType)param5);
        // Forward rotated by the caster's rotation is already unit length, so the next line's
        // normalize only rebuilds the same direction before scaling it to 1000.
        pos2 = pos + entity.GetRotation() * Vector3.forward;
        pos2 = (pos2 - pos).normalized * 1000;
        pos2 += pos;
        pos2.y = pos.y;

        m_pProjectile = CPoolerProjectile.Instance.SpawnProjectileAnimationPath(param3, m_pOwner.UDID, 0,
            pos, pos2, 0, 0, 0, 0, 0, 0, 0, 0, MOBA.EHitType.Normal, 2);
        m_eProjectileState = MOBA.EProjectileState.Start;
    }

    /// <summary>
    /// Fires a straight animation-path projectile from the caster's dummy point toward the target,
    /// ending 1000 units along that line and then flattened to the dummy height. For example, dummy
    /// (0,1,0) and target (3,0,4) give a direction of about (0.588,-0.196,0.784), an end point of
    /// about (588,1,784) after flattening, and so a horizontal reach of about 980 rather than 1000
    /// when the heights differ.
    /// </summary>
    private void SpawnProjectileWithStraight(Dictionary<string, string> obj)
    {
        CEntity entity = null;
        CEntity target = null;
        Vector3 pos;
        Vector3 pos2;

        ushort _udid_caster = ushort.Parse(obj["Caster"]);
        ushort _udid_target = ushort.Parse(obj["Target"]);
        
        ushort param3 = ushort.Parse(obj["idprojectile"]);
        ushort param5 = ushort.Parse(obj["dummytype"]);

        entity = CEntityManager.Instance.FindEntityByUDID(_udid_caster);
        target = CEntityManager.Instance.FindEntityByUDID(_udid_target);

        if (entity == null)
        {
            Debug.LogError("[CSkillController] SpawnProjectileStraight(): Caster is null.");
            return;
        }
        if (target == null)
        {
            Debug.LogError("[CSkillController] SpawnProjectileStraight(): Target is null.");
            return;
        }

        pos = CGameUtility.GetDummyPosition(entity, (EDummyType)param5);
        pos2 = target.GetPosition();
        pos2 = (pos2 - pos).normalized * 1000;
        pos2 += pos;
        pos2.y = pos.y;

        m_pProjectile = CPoolerProjectile.Instance.SpawnProjectileAnimationPath(param3, m_pOwner.UDID, 0,
            pos, pos2, 0, 0, 0, 0, 0, 0, 0, 0, MOBA.EHitType.Normal, 2);
        m_eProjectileState = MOBA.EProjectileState.Start;
    }

    /// <summary>
    /// Spawns a projectile for the entity named by the "attacker" key at that entity's position
    /// moved one unit along world -x. If the attacker is not found it returns without logging.
    /// </summary>
    private void SpawnProjectileDropDown(Dictionary<string, string> obj)
    {
        try
        {
            CEntity _caster = null;

            m_strExceptionAction = "attacker";
            ushort _atacker = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "idprojectile";
            ushort _idprojectile = ushort.Parse(obj[m_strExceptionAction].ToString());

            _caster = CEntityManager.Instance.FindEntityByUDID(_atacker);
            if (_caster == null)
            {
                return;
            }

            m_pProjectile = CPoolerProjectile.Instance.SpawnProjectile(_idprojectile, _caster.UDID, _caster.GetPosition() + Vector3.left,
                0, 0, 0, 0, 0, 0, 0, 0, MOBA.EHitType.Normal);

            m_eProjectileState = MOBA.EProjectileState.Start;
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncSpawnProjectileDropDown(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    private void UnspawnProjectile(Dictionary<string, string> obj)
    {

    }

    public static void DEBUG_DrawLine(Vector3 vFrom, Vector3 vTo, float distance)
    {

    }

    /// <summary>
    /// Applies one buff from caster to target. The three required keys are checked up front so a
    /// missing one gives a short log line instead of an exception; the whole parameter dictionary
    /// is passed on, so buff-specific keys reach CGameUtility.ApplyBuff unchanged.
    /// </summary>
    private void ApplyBuff(Dictionary<string, string> data)
    {
        try
        {
            CEntity entity = null;
            CEntity target = null;

            if (!data.ContainsKey("BuffID") || !data.ContainsKey("Caster") || !data.ContainsKey("Target"))
            {
                Debug.LogError("[CSkillController] ApplyBuff() Missing critical paramaters. SkillID: "
                    + (GetEntity() as CSkill).GetSkillID());
                return;
            }

            exceptionApplyBuff = "BuffID";
            ushort _buffID = ushort.Parse(data["BuffID"]);
            exceptionApplyBuff = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyBuff = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            entity = CEntityManager.Instance.FindEntityByUDID(_caster);
            target = CEntityManager.Instance.FindEntityByUDID(_target);

            if (entity == null)
            {
                Debug.LogError("[CSkillController] ApplyBuff(): CasterID is null.");
                return;
            }

            if (target == null)
            {
                Debug.LogError("[CSkillController] ApplyBuff(): TargetID is null.");
                return;
            }

            CGameUtility.ApplyBuff(entity as CCharacter, target as CCharacter, _buffID, data);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyBuff(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + exceptionApplyBuff);
        }
    }

    /// <summary>
    /// Applies a buff to everything the scan finds around the target's position; Range and ScanMode
    /// are required but not pre-checked, so a missing one throws into the catch, which logs its
    /// name. The scan mode number is cast directly to EScanMode.
    /// </summary>
    private void ApplyBuffAOE(Dictionary<string, string> data)
    {
        try
        {
            CEntity entity = null;
            CEntity target = null;
            Vector3 pos;

            if (!data.ContainsKey("BuffID") || !data.ContainsKey("Caster") || !data.ContainsKey("Target"))
            {
                Debug.LogError("[CSkillController] ApplyBuffAOE() Missing critical paramaters. SkillID: "
                    + (GetEntity() as CSkill).GetSkillID());
                return;
            }

            exceptionApplyBuff = "BuffID";
            ushort _buffID = ushort.Parse(data["BuffID"]);
            exceptionApplyBuff = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyBuff = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            exceptionApplyBuff = "Range";
            ushort _rng = ushort.Parse(data["Range"]);
            exceptionApplyBuff = "ScanMode";
            ushort _scan_mode = ushort.Parse(data["ScanMode"]);

            entity = CEntityManager.Instance.FindEntityByUDID(_caster);
            target = CEntityManager.Instance.FindEntityByUDID(_target);

            if (entity == null)
            {
                Debug.LogError("[CSkillController] AddBuffAOE(): Caster is null.");
                return;
            }
            if (target == null)
            {
                Debug.LogError("[CSkillController] AddBuffAOE(): Target is null.");
                return;
            }

            pos = target.GetPosition();
            
            CGameUtility.ApplyBuffAOE(entity as CCharacter, null, pos, (MOBA.EScanMode)_scan_mode, _rng, _buffID, data);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyBuffAOE(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". " 
                + exceptionApplyBuff);
        }
    }

    /// <summary>
    /// Applies a buff in an arc centred on the caster and oriented by the caster's rotation, using
    /// Range as radius and Angle as the arc value. The target must resolve but only serves as a
    /// presence check.
    /// </summary>
    private void ApplyBuffAOEWithArc(Dictionary<string, string> data)
    {
        try
        {
            CEntity entity = null;
            CEntity target = null;
            Vector3 pos;
            Quaternion rot;

            exceptionApplyBuff = "BuffID";
            ushort _buffID = ushort.Parse(data["BuffID"]);
            exceptionApplyBuff = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyBuff = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            exceptionApplyBuff = "Range";
            ushort _rng = ushort.Parse(data["Range"]);            
            exceptionApplyBuff = "ScanMode";
            ushort _scan_mode = ushort.Parse(data["ScanMode"]);
            exceptionApplyBuff = "Angle";

            ushort _angle = ushort.Parse(data["Angle"]);

            entity = CEntityManager.Instance.FindEntityByUDID(_caster);
            target = CEntityManager.Instance.FindEntityByUDID(_target);

            if (entity == null)
            {
                Debug.LogError("[CSkillController] ApplyBuffAOEWithArc(): Caster is null.");
                return;
            }
            if (target == null)
            {
                Debug.LogError("[CSkillController] ApplyBuffAOEWithArc(): Target is null.");
                return;
            }

            pos = entity.GetPosition();
            rot = entity.GetRotation();

            CGameUtility.ApplyBuffAOEWithArc(entity as CCharacter, null, pos, (MOBA.EScanMode)_scan_mode, _rng, _angle, rot, _buffID, data);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyBuffAOEWithArc(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + exceptionApplyBuff);
        }
    }

    /// <summary>
    /// Applies a buff along a straight strip from the caster, Range long and Width wide (10 when
    /// absent), pointing along the caster's facing turned by AngleOffset degrees (0 when absent).
    /// </summary>
    private void ApplyBuffAOEWithStraight(Dictionary<string, string> data)
    {
        try
        {
            CEntity entity = null;
            CEntity target = null;
            Vector3 pos;
            Vector3 rot;

            exceptionApplyBuff = "BuffID";
            ushort _buffID = ushort.Parse(data["BuffID"]);
            exceptionApplyBuff = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyBuff = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            exceptionApplyBuff = "Range";
            ushort _rng = ushort.Parse(data["Range"]);
            exceptionApplyBuff = "ScanMode";
            ushort _scan_mode = ushort.Parse(data["ScanMode"]);
            ushort _width = 10;
            ushort _offset_angle = 0;

            if (data.ContainsKey("Width"))
            {
                exceptionApplyDamage = "Width";
                _width = ushort.Parse(data["Width"]);
            }

            if (data.ContainsKey("AngleOffset"))
            {
                exceptionApplyDamage = "AngleOffset";
                _offset_angle = ushort.Parse(data["AngleOffset"]);
            }

            entity = CEntityManager.Instance.FindEntityByUDID(_caster);
            target = CEntityManager.Instance.FindEntityByUDID(_target);

            if (entity == null)
            {
                Debug.LogError("[CSkillController] ApplyBuffAOEWithStraight(): Caster is null.");
                return;
            }
            if (target == null)
            {
                Debug.LogError("[CSkillController] ApplyBuffAOEWithStraight(): Target is null.");
                return;
            }

            pos = entity.GetPosition();
            rot = entity.GetRotation() * Vector3.forward;
            // Rotates the facing around world up: facing +z with AngleOffset 90 gives +x.
            rot = Quaternion.AngleAxis(_offset_angle, Vector3.up) * rot;

            CGameUtility.ApplyBuffAOEWithStraight(entity as CCharacter, null, pos, (MOBA.EScanMode)_scan_mode, _rng, rot, _width, _buffID, data);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyBuffAOEWithStraight(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". " 
                + exceptionApplyBuff);
        }
    }

    /// <summary>
    /// Applies a plus-shaped buff area at a point beside the skill's own target, shifted sideways
    /// relative to the caster-to-target line by OffsetHorizontal (signed, 0 when absent), with arm
    /// thickness Thick (10 when absent).
    /// </summary>
    private void ApplyBuffAOEWithPlus(Dictionary<string, string> data)
    {
        try
        {
            CEntity attacker = null;
            CEntity target = null;
            Vector3 pos;
            Vector3 rot;

            exceptionApplyBuff = "BuffID";
            ushort _buffID = ushort.Parse(data["BuffID"]);
            exceptionApplyBuff = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyBuff = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            exceptionApplyBuff = "Range";
            ushort _rng = ushort.Parse(data["Range"]);
            exceptionApplyBuff = "ScanMode";
            ushort _scan_mode = ushort.Parse(data["ScanMode"]);
            ushort _thick = 10;
            short _horizontal_offset = 0;

            if (data.ContainsKey("Thick"))
            {
                exceptionApplyBuff = "Thick";
                _thick = ushort.Parse(data["Thick"]);
            }

            if (data.ContainsKey("OffsetHorizontal"))
            {
                exceptionApplyBuff = "OffsetHorizontal";
                _horizontal_offset = short.Parse(data["OffsetHorizontal"]);
            }

            attacker = CEntityManager.Instance.FindEntityByUDID(_caster);
            target = CEntityManager.Instance.FindEntityByUDID(_target);

            if (attacker == null)
            {
                Debug.LogError("[CSkillController] ApplyBuffAOEWithPlus(): Caster is null.");
                return;
            }
            if (target == null)
            {
                Debug.LogError("[CSkillController] ApplyBuffAOEWithPlus(): Target is null.");
                return;
            }

            // Swapping x and z and negating the new z turns the scaled direction 90 degrees around
            // world up. For example, caster (0,0,0), target (0,0,10) and OffsetHorizontal 3 give
            // (0,0,3) and then (3,0,0); a negative offset lands on the other side.
            Vector3 temp_pos = target.GetPosition() - attacker.GetPosition();
            temp_pos = temp_pos.normalized * _horizontal_offset;
            Vector3 offset;
            offset.y = temp_pos.y;
            offset.x = temp_pos.z;
            offset.z = -temp_pos.x;
            // The offset is added to the controller's m_pTarget from RefreshData, not to the
            // entity named by the Target key, and the sum is snapped to the closest pathfinding
            // node so the area centre sits on walkable ground.
            offset += m_pTarget.GetPosition();
            offset = PathFindSystem.Instance.GetClosestNode(offset, true, -1).Position;

            pos = offset;
            // The shape's orientation is fixed world forward, so the plus arms follow the world
            // axes whatever way the caster faces.
            rot = Vector3.forward;

            CGameUtility.ApplyBuffAOEWithPlus(attacker as CCharacter, null, pos, (MOBA.EScanMode)_scan_mode, _rng, rot, _thick, _buffID, data);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyBuffAOEWithPlus(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + exceptionApplyBuff);
        }
    }

    /// <summary>
    /// Applies the script's eight elemental amounts from caster to target in one hit. All eight
    /// damage keys plus Caster and Target are required; ParticleHit, ShakeIntensity and the four
    /// flag bytes are optional and default to empty or 0.
    /// </summary>
    private void ApplyDamage(Dictionary<string, string> data)
    {
        try
        {
            CEntity attacker = null;
            CEntity target = null;

            exceptionApplyDamage = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyDamage = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            exceptionApplyDamage = "PhysicDamage";
            ushort _phy = ushort.Parse(data["PhysicDamage"]);
            exceptionApplyDamage = "FireDamage";
            ushort _fire = ushort.Parse(data["FireDamage"]);
            exceptionApplyDamage = "IceDamage";
            ushort _ice = ushort.Parse(data["IceDamage"]);
            exceptionApplyDamage = "LightningDamage";
            ushort _lightning = ushort.Parse(data["LightningDamage"]);
            exceptionApplyDamage = "PoisonDamage";
            ushort _poison = ushort.Parse(data["PoisonDamage"]);
            exceptionApplyDamage = "DarknessDamage";
            ushort _Hdarkness = ushort.Parse(data["DarknessDamage"]);
            exceptionApplyDamage = "ArcaneDamage";
            ushort _arcane = ushort.Parse(data["ArcaneDamage"]);
            exceptionApplyDamage = "LightDamage";
            ushort _light = ushort.Parse(data["LightDamage"]);

            string _particle_hit = string.Empty;
            ushort _shake_intensity = 0;
            byte _is_critical = 0;
            byte _is_accuracy = 0;
            byte _is_pierce_shield = 0;
            byte _is_pierce_resistance = 0;

            if (data.ContainsKey("ParticleHit"))
            {
                exceptionApplyDamage = "ParticleHit";
                _particle_hit = data["ParticleHit"];
            }

            if (data.ContainsKey("ShakeIntensity"))
            {
                exceptionApplyDamage = "ShakeIntensity";
                _shake_intensity = ushort.Parse(data["ShakeIntensity"]);
            }

            if (data.ContainsKey("isCritical"))
            {
                exceptionApplyDamage = "isCritical";
                _is_critical = byte.Parse(data["isCritical"]);
            }

            if (data.ContainsKey("isAccuracy"))
            {
                exceptionApplyDamage = "isAccuracy";
                _is_accuracy = byte.Parse(data["isAccuracy"]);
            }

            if (data.ContainsKey("isPierceShield"))
            {
                exceptionApplyDamage = "isPierceShield";
                _is_pierce_shield = byte.Parse(data["isPierceShield"]);
            }

            if (data.ContainsKey("isPierceResistance"))
            {
                exceptionApplyDamage = "isPierceResistance";
                _is_pierce_resistance = byte.Parse(data["isPierceResistance"]);
            }

            attacker = CEntityManager.Instance.FindEntityByUDID(_caster);
            target = CEntityManager.Instance.FindEntityByUDID(_target);

            // The shake intensity is written before the null checks, so it takes effect, or is
            // reset to 0 when the key is absent, even if the hit is then skipped.
            CMatchManager.Instance.ShakeIntensity = _shake_intensity;

            if (attacker == null)
            {
                Debug.LogError("[CSkillController] ApplyDamage(): CasterID=" + _caster + " is null.");
                return;
            }

            if (target == null)
            {
                Debug.LogError("[CSkillController] ApplyDamage(): TargetID=" + _target + " is null.");
                return;
            }

            // The hit type is passed as Critical whatever isCritical says; the critical flag
            // travels separately among the four flag bytes.
            CGameUtility.ApplyDamage(
                attacker as CCharacter,
                target as CCharacter,
                _phy, _fire, _ice, _lightning, _poison, _Hdarkness, _arcane, _light,
                _is_critical, _is_accuracy, _is_pierce_shield, _is_pierce_resistance,
                MOBA.EHitType.Critical,
                _particle_hit, string.Empty, true);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyDamage(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". " 
                + exceptionApplyDamage + ": " + (data.ContainsKey(exceptionApplyDamage) ? data[exceptionApplyDamage] : string.Empty));
        }
    }

    /// <summary>
    /// Applies a hit whose amounts come entirely from the caster's stats instead of the script:
    /// each element is GetDamage times GetDamagePower, truncated to ushort. Only Caster and Target
    /// are required.
    /// </summary>
    private void ApplyDamageData(Dictionary<string, string> data)
    {
        try
        {
            CEntity attacker = null;
            CEntity target = null;

            exceptionApplyDamage = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyDamage = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            string _particle_hit = string.Empty;
            ushort _shake_intensity = 0;
            byte _is_critical = 0;
            byte _is_accuracy = 0;
            byte _is_pierce_shield = 0;
            byte _is_pierce_resistance = 0;

            if (data.ContainsKey("ParticleHit"))
            {
                exceptionApplyDamage = "ParticleHit";
                _particle_hit = data["ParticleHit"];
            }

            if (data.ContainsKey("ShakeIntensity"))
            {
                exceptionApplyDamage = "ShakeIntensity";
                _shake_intensity = ushort.Parse(data["ShakeIntensity"]);
            }

            if (data.ContainsKey("isCritical"))
            {
                exceptionApplyDamage = "isCritical";
                _is_critical = byte.Parse(data["isCritical"]);
            }

            if (data.ContainsKey("isAccuracy"))
            {
                exceptionApplyDamage = "isAccuracy";
                _is_accuracy = byte.Parse(data["isAccuracy"]);
            }

            if (data.ContainsKey("isPierceShield"))
            {
                exceptionApplyDamage = "isPierceShield";
                _is_pierce_shield = byte.Parse(data["isPierceShield"]);
            }

            if (data.ContainsKey("isPierceResistance"))
            {
                exceptionApplyDamage = "isPierceResistance";
                _is_pierce_resistance = byte.Parse(data["isPierceResistance"]);
            }

            attacker = CEntityManager.Instance.FindEntityByUDID(_caster);
            target = CEntityManager.Instance.FindEntityByUDID(_target);

            CMatchManager.Instance.ShakeIntensity = _shake_intensity;

            if (attacker == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageData(): Caster is null.");
                return;
            }
            if (target == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageData(): Target is null.");
                return;
            }

            // The caster's entity data is used as CCharacterData; a caster whose data is another
            // type gives null here and the next line throws into the catch.
            CCharacterData characterData = attacker.GetEntityData() as CCharacterData;

            // For example, damage 120 with power 1.33 gives 159.6, stored as 159.
            ushort _phy = (ushort)(characterData.GetDamage(MOBA.EElemental.Physical) * characterData.GetDamagePower(MOBA.EElemental.Physical));
            ushort _fire = (ushort)(characterData.GetDamage(MOBA.EElemental.Fire) * characterData.GetDamagePower(MOBA.EElemental.Fire));
            ushort _ice = (ushort)(characterData.GetDamage(MOBA.EElemental.Ice) * characterData.GetDamagePower(MOBA.EElemental.Ice));
            ushort _lightning = (ushort)(characterData.GetDamage(MOBA.EElemental.Lightning) * characterData.GetDamagePower(MOBA.EElemental.Lightning));
            ushort _poison = (ushort)(characterData.GetDamage(MOBA.EElemental.Poison) * characterData.GetDamagePower(MOBA.EElemental.Poison));
            ushort _darkness = (ushort)(characterData.GetDamage(MOBA.EElemental.Darkness) * characterData.GetDamagePower(MOBA.EElemental.Darkness));
            ushort _acrane = (ushort)(characterData.GetDamage(MOBA.EElemental.Arcane) * characterData.GetDamagePower(MOBA.EElemental.Arcane));
            ushort _light = (ushort)(characterData.GetDamage(MOBA.EElemental.Light) * characterData.GetDamagePower(MOBA.EElemental.Light));

            CGameUtility.ApplyDamage(
                attacker as CCharacter,
                target as CCharacter,
                _phy, _fire, _ice, _lightning, _poison, _darkness, _acrane, _light,
                _is_critical, _is_accuracy, _is_pierce_shield, _is_pierce_resistance,
                MOBA.EHitType.Critical,
                _particle_hit, string.Empty, true);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyDamageData(). SkillID: " + (GetEntity() as CSkill).GetSkillID() 
                + ". " + exceptionApplyDamage + ": " + (data.ContainsKey(exceptionApplyDamage) ? data[exceptionApplyDamage] : string.Empty));
        }
    }

    /// <summary>
    /// Adds the caster's stat-derived amount (GetDamage times GetDamagePower) on top of each flat
    /// script amount before applying one hit.
    /// </summary>
    private void ApplyDamageWithData(Dictionary<string, string> data)
    {
        try
        {
            CEntity attacker = null;
            CEntity target = null;

            exceptionApplyDamage = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyDamage = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            exceptionApplyDamage = "PhysicDamage";
            ushort _phy = ushort.Parse(data["PhysicDamage"]);
            exceptionApplyDamage = "FireDamage";
            ushort _fire = ushort.Parse(data["FireDamage"]);
            exceptionApplyDamage = "IceDamage";
            ushort _ice = ushort.Parse(data["IceDamage"]);
            exceptionApplyDamage = "LightningDamage";
            ushort _lightning = ushort.Parse(data["LightningDamage"]);
            exceptionApplyDamage = "PoisonDamage";
            ushort _poison = ushort.Parse(data["PoisonDamage"]);
            exceptionApplyDamage = "DarknessDamage";
            ushort _Hdarkness = ushort.Parse(data["DarknessDamage"]);
            exceptionApplyDamage = "ArcaneDamage";
            ushort _arcane = ushort.Parse(data["ArcaneDamage"]);
            exceptionApplyDamage = "LightDamage";
            ushort _light = ushort.Parse(data["LightDamage"]);
            string _particle_hit = string.Empty;
            ushort _shake_intensity = 0;
            byte _is_critical = 0;
            byte _is_accuracy = 0;
            byte _is_pierce_shield = 0;
            byte _is_pierce_resistance = 0;

            if (data.ContainsKey("ParticleHit"))
            {
                exceptionApplyDamage = "ParticleHit";
                _particle_hit = data["ParticleHit"];
            }

            if (data.ContainsKey("ShakeIntensity"))
            {
                exceptionApplyDamage = "ShakeIntensity";
                _shake_intensity = ushort.Parse(data["ShakeIntensity"]);
            }

            if (data.ContainsKey("isCritical"))
            {
                exceptionApplyDamage = "isCritical";
                _is_critical = byte.Parse(data["isCritical"]);
            }

            if (data.ContainsKey("isAccuracy"))
            {
                exceptionApplyDamage = "isAccuracy";
                _is_accuracy = byte.Parse(data["isAccuracy"]);
            }

            if (data.ContainsKey("isPierceShield"))
            {
                exceptionApplyDamage = "isPierceShield";
                _is_pierce_shield = byte.Parse(data["isPierceShield"]);
            }

            if (data.ContainsKey("isPierceResistance"))
            {
                exceptionApplyDamage = "isPierceResistance";
                _is_pierce_resistance = byte.Parse(data["isPierceResistance"]);
            }

            attacker = CEntityManager.Instance.FindEntityByUDID(_caster);
            target = CEntityManager.Instance.FindEntityByUDID(_target);

            CMatchManager.Instance.ShakeIntensity = _shake_intensity;

            if (attacker == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageWithData(): Caster is null.");
                return;
            }
            if (target == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageWithData(): Target is null.");
                return;
            }

            CCharacterData characterData = attacker.GetEntityData() as CCharacterData;

            // For example, PhysicDamage 40 plus damage 120 at power 1.25 gives 40 + 150 = 190. The
            // sum stays a ushort, so under the default unchecked arithmetic a total past 65535
            // wraps around instead of failing.
            _phy += (ushort)(characterData.GetDamage(MOBA.EElemental.Physical) * characterData.GetDamagePower(MOBA.EElemental.Physical));
            _fire += (ushort)(characterData.GetDamage(MOBA.EElemental.Fire) * characterData.GetDamagePower(MOBA.EElemental.Fire));
            _ice += (ushort)(characterData.GetDamage(MOBA.EElemental.Ice) * characterData.GetDamagePower(MOBA.EElemental.Ice));
            _lightning += (ushort)(characterData.GetDamage(MOBA.EElemental.Lightning) * characterData.GetDamagePower(MOBA.EElemental.Lightning));
            _poison += (ushort)(characterData.GetDamage(MOBA.EElemental.Poison) * characterData.GetDamagePower(MOBA.EElemental.Poison));
            _Hdarkness += (ushort)(characterData.GetDamage(MOBA.EElemental.Darkness) * characterData.GetDamagePower(MOBA.EElemental.Darkness));
            _arcane += (ushort)(characterData.GetDamage(MOBA.EElemental.Arcane) * characterData.GetDamagePower(MOBA.EElemental.Arcane));
            _light += (ushort)(characterData.GetDamage(MOBA.EElemental.Light) * characterData.GetDamagePower(MOBA.EElemental.Light));

            CGameUtility.ApplyDamage(
                attacker as CCharacter,
                target as CCharacter,
                _phy, _fire, _ice, _lightning, _poison, _Hdarkness, _arcane, _light,
                _is_critical, _is_accuracy, _is_pierce_shield, _is_pierce_resistance,
                MOBA.EHitType.Critical,
                _particle_hit, string.Empty, true);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyDamageWithData(). SkillID: " + (GetEntity() as CSkill).GetSkillID() 
                + ". " + exceptionApplyDamage + ": " + (data.ContainsKey(exceptionApplyDamage) ? data[exceptionApplyDamage] : string.Empty));
        }
    }

    /// <summary>
    /// Treats each script damage value as a multiplier on the caster's stat-derived amount rather
    /// than a flat number, so 0.5 means half and 1 means the full stat damage.
    /// </summary>
    private void ApplyDamageWithDataPercent(Dictionary<string, string> data)
    {
        try
        {
            CEntity attacker = null;
            CEntity target = null;

            exceptionApplyDamage = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyDamage = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            exceptionApplyDamage = "PhysicDamage";
            Single _phy = float.Parse(data["PhysicDamage"]);
            exceptionApplyDamage = "FireDamage";
            Single _fire = float.Parse(data["FireDamage"]);
            exceptionApplyDamage = "IceDamage";
            Single _ice = float.Parse(data["IceDamage"]);
            exceptionApplyDamage = "LightningDamage";
            Single _lightning = float.Parse(data["LightningDamage"]);
            exceptionApplyDamage = "PoisonDamage";
            Single _poison = float.Parse(data["PoisonDamage"]);
            exceptionApplyDamage = "DarknessDamage";
            Single _Hdarkness = float.Parse(data["DarknessDamage"]);
            exceptionApplyDamage = "ArcaneDamage";
            Single _arcane = float.Parse(data["ArcaneDamage"]);
            exceptionApplyDamage = "LightDamage";
            Single _light = float.Parse(data["LightDamage"]);

            string _particle_hit = string.Empty;
            ushort _shake_intensity = 0;
            byte _is_critical = 0;
            byte _is_accuracy = 0;
            byte _is_pierce_shield = 0;
            byte _is_pierce_resistance = 0;

            if (data.ContainsKey("ParticleHit"))
            {
                exceptionApplyDamage = "ParticleHit";
                _particle_hit = data["ParticleHit"];
            }

            if (data.ContainsKey("ShakeIntensity"))
            {
                exceptionApplyDamage = "ShakeIntensity";
                _shake_intensity = ushort.Parse(data["ShakeIntensity"]);
            }

            if (data.ContainsKey("isCritical"))
            {
                exceptionApplyDamage = "isCritical";
                _is_critical = byte.Parse(data["isCritical"]);
            }

            if (data.ContainsKey("isAccuracy"))
            {
                exceptionApplyDamage = "isAccuracy";
                _is_accuracy = byte.Parse(data["isAccuracy"]);
            }

            if (data.ContainsKey("isPierceShield"))
            {
                exceptionApplyDamage = "isPierceShield";
                _is_pierce_shield = byte.Parse(data["isPierceShield"]);
            }

            if (data.ContainsKey("isPierceResistance"))
            {
                exceptionApplyDamage = "isPierceResistance";
                _is_pierce_resistance = byte.Parse(data["isPierceResistance"]);
            }

            attacker = CEntityManager.Instance.FindEntityByUDID(_caster);
            target = CEntityManager.Instance.FindEntityByUDID(_target);

            CMatchManager.Instance.ShakeIntensity = _shake_intensity;

            if (attacker == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageWithData(): Caster is null.");
                return;
            }
            if (target == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageWithData(): Target is null.");
                return;
            }

            CCharacterData characterData = attacker.GetEntityData() as CCharacterData;

            // For example, PhysicDamage 0.5 with damage 120 and power 1.25 gives 0.5 * 150 = 75.
            _phy *= characterData.GetDamage(MOBA.EElemental.Physical) * characterData.GetDamagePower(MOBA.EElemental.Physical);
            _fire *= characterData.GetDamage(MOBA.EElemental.Fire) * characterData.GetDamagePower(MOBA.EElemental.Fire);
            _ice *= characterData.GetDamage(MOBA.EElemental.Ice) * characterData.GetDamagePower(MOBA.EElemental.Ice);
            _lightning *= characterData.GetDamage(MOBA.EElemental.Lightning) * characterData.GetDamagePower(MOBA.EElemental.Lightning);
            _poison *= characterData.GetDamage(MOBA.EElemental.Poison) * characterData.GetDamagePower(MOBA.EElemental.Poison);
            _Hdarkness *= characterData.GetDamage(MOBA.EElemental.Darkness) * characterData.GetDamagePower(MOBA.EElemental.Darkness);
            _arcane *= characterData.GetDamage(MOBA.EElemental.Arcane) * characterData.GetDamagePower(MOBA.EElemental.Arcane);
            _light *= characterData.GetDamage(MOBA.EElemental.Light) * characterData.GetDamagePower(MOBA.EElemental.Light);

            // The float results are cast to ushort only here, truncating fractions: 75.9 is
            // applied as 75.
            CGameUtility.ApplyDamage(
                attacker as CCharacter,
                target as CCharacter,
                (ushort)_phy, (ushort)_fire, (ushort)_ice, (ushort)_lightning,
				(ushort)_poison, (ushort)_Hdarkness, (ushort)_arcane, (ushort)_light,
                _is_critical, _is_accuracy, _is_pierce_shield, _is_pierce_resistance,
				MOBA.EHitType.Critical,
                _particle_hit, string.Empty, true);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyDamageWithData(). SkillID: " + (GetEntity() as CSkill).GetSkillID()
                + ". " + exceptionApplyDamage + ": " + (data.ContainsKey(exceptionApplyDamage) ? data[exceptionApplyDamage] : string.Empty));
        }
    }

    /// <summary>
    /// Applies the eight flat script amounts to every unit the scan finds around the target's
    /// position, as an AoeSkill hit; Range and ScanMode are required alongside the damage keys.
    /// </summary>
    private void ApplyDamageAOE(Dictionary<string, string> data)
    {
        try
        {
            CEntity attackerEntity = null;
            CEntity targetEntity = null;
            Vector3 pos;

            exceptionApplyDamage = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyDamage = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            exceptionApplyDamage = "Range";
            ushort _rng = ushort.Parse(data["Range"]);
            exceptionApplyDamage = "ScanMode";
            ushort _scan_mode = ushort.Parse(data["ScanMode"]);
            exceptionApplyDamage = "PhysicDamage";
            ushort _phy = ushort.Parse(data["PhysicDamage"]);
            exceptionApplyDamage = "FireDamage";
            ushort _fire = ushort.Parse(data["FireDamage"]);
            exceptionApplyDamage = "IceDamage";
            ushort _ice = ushort.Parse(data["IceDamage"]);
            exceptionApplyDamage = "LightningDamage";
            ushort _lightning = ushort.Parse(data["LightningDamage"]);
            exceptionApplyDamage = "PoisonDamage";
            ushort _poison = ushort.Parse(data["PoisonDamage"]);
            exceptionApplyDamage = "DarknessDamage";
            ushort _Hdarkness = ushort.Parse(data["DarknessDamage"]);
            exceptionApplyDamage = "ArcaneDamage";
            ushort _arcane = ushort.Parse(data["ArcaneDamage"]);
            exceptionApplyDamage = "LightDamage";
            ushort _light = ushort.Parse(data["LightDamage"]);

            string _particle_hit = string.Empty;
            ushort _shake_intensity = 0;
            byte _is_critical = 0;
            byte _is_accuracy = 0;
            byte _is_pierce_shield = 0;
            byte _is_pierce_resistance = 0;

            if (data.ContainsKey("ParticleHit"))
            {
                exceptionApplyDamage = "ParticleHit";
                _particle_hit = data["ParticleHit"];
            }

            if (data.ContainsKey("ShakeIntensity"))
            {
                exceptionApplyDamage = "ShakeIntensity";
                _shake_intensity = ushort.Parse(data["ShakeIntensity"]);
            }

            if (data.ContainsKey("isCritical"))
            {
                exceptionApplyDamage = "isCritical";
                _is_critical = byte.Parse(data["isCritical"]);
            }

            if (data.ContainsKey("isAccuracy"))
            {
                exceptionApplyDamage = "isAccuracy";
                _is_accuracy = byte.Parse(data["isAccuracy"]);
            }

            if (data.ContainsKey("isPierceShield"))
            {
                exceptionApplyDamage = "isPierceShield";
                _is_pierce_shield = byte.Parse(data["isPierceShield"]);
            }

            if (data.ContainsKey("isPierceResistance"))
            {
                exceptionApplyDamage = "isPierceResistance";
                _is_pierce_resistance = byte.Parse(data["isPierceResistance"]);
            }

            attackerEntity = CEntityManager.Instance.FindEntityByUDID(_caster);
            targetEntity = CEntityManager.Instance.FindEntityByUDID(_target);

            CMatchManager.Instance.ShakeIntensity = _shake_intensity;

            if (attackerEntity == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageAOE(): Caster is null.");
                return;
            }
            if (targetEntity == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageAOE(): Target is null.");
                return;
            }

            // The target only supplies the centre point; the null passed next means the area is
            // given by position, mode and range alone.
            pos = targetEntity.GetPosition();

            CGameUtility.ApplyDamageAOE(
                attackerEntity as CCharacter,
                null,
                pos,
                (MOBA.EScanMode)_scan_mode,
                _rng,
                _phy, _fire, _ice, _lightning, _poison, _Hdarkness, _arcane, _light,
                _is_critical, _is_accuracy, _is_pierce_shield, _is_pierce_resistance,
                MOBA.EHitType.AoeSkill, _particle_hit, string.Empty, true);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyDamageAOE(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". " 
                + exceptionApplyDamage + ": " + (data.ContainsKey(exceptionApplyDamage) ? data[exceptionApplyDamage] : string.Empty));
        }
    }

    /// <summary>
    /// Same as ApplyDamageAOE but also requires MinPercentOfDamage, which it passes unchanged to
    /// CGameUtility.ApplyDamageAOEWithRadius along with the range.
    /// </summary>
    private void ApplyDamageAOEWithRadius(Dictionary<string, string> data)
    {
        try
        {
            CEntity attackerEntity = null;
            CEntity targetEntity = null;
            Vector3 pos;

            exceptionApplyDamage = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyDamage = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            exceptionApplyDamage = "Range";
            ushort _rng = ushort.Parse(data["Range"]);
            exceptionApplyDamage = "ScanMode";
            ushort _scan_mode = ushort.Parse(data["ScanMode"]);
            exceptionApplyDamage = "MinPercentOfDamage";
            ushort min_percent_of_damage = ushort.Parse(data["MinPercentOfDamage"]);
            exceptionApplyDamage = "PhysicDamage";
            ushort _phy = ushort.Parse(data["PhysicDamage"]);
            exceptionApplyDamage = "FireDamage";
            ushort _fire = ushort.Parse(data["FireDamage"]);
            exceptionApplyDamage = "IceDamage";
            ushort _ice = ushort.Parse(data["IceDamage"]);
            exceptionApplyDamage = "LightningDamage";
            ushort _lightning = ushort.Parse(data["LightningDamage"]);
            exceptionApplyDamage = "PoisonDamage";
            ushort _poison = ushort.Parse(data["PoisonDamage"]);
            exceptionApplyDamage = "DarknessDamage";
            ushort _Hdarkness = ushort.Parse(data["DarknessDamage"]);
            exceptionApplyDamage = "ArcaneDamage";
            ushort _arcane = ushort.Parse(data["ArcaneDamage"]);
            exceptionApplyDamage = "LightDamage";
            ushort _light = ushort.Parse(data["LightDamage"]);

            string _particle_hit = string.Empty;
            ushort _shake_intensity = 0;
            byte _is_critical = 0;
            byte _is_accuracy = 0;
            byte _is_pierce_shield = 0;
            byte _is_pierce_resistance = 0;

            if (data.ContainsKey("ParticleHit"))
            {
                exceptionApplyDamage = "ParticleHit";
                _particle_hit = data["ParticleHit"];
            }

            if (data.ContainsKey("ShakeIntensity"))
            {
                exceptionApplyDamage = "ShakeIntensity";
                _shake_intensity = ushort.Parse(data["ShakeIntensity"]);
            }

            if (data.ContainsKey("isCritical"))
            {
                exceptionApplyDamage = "isCritical";
                _is_critical = byte.Parse(data["isCritical"]);
            }

            if (data.ContainsKey("isAccuracy"))
            {
                exceptionApplyDamage = "isAccuracy";
                _is_accuracy = byte.Parse(data["isAccuracy"]);
            }

            if (data.ContainsKey("isPierceShield"))
            {
                exceptionApplyDamage = "isPierceShield";
                _is_pierce_shield = byte.Parse(data["isPierceShield"]);
            }

            if (data.ContainsKey("isPierceResistance"))
            {
                exceptionApplyDamage = "isPierceResistance";
                _is_pierce_resistance = byte.Parse(data["isPierceResistance"]);
            }

            attackerEntity = CEntityManager.Instance.FindEntityByUDID(_caster);
            targetEntity = CEntityManager.Instance.FindEntityByUDID(_target);

            CMatchManager.Instance.ShakeIntensity = _shake_intensity;

            if (attackerEntity == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageAOE(): Caster is null.");
                return;
            }
            if (targetEntity == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageAOE(): Target is null.");
                return;
            }

            pos = targetEntity.GetPosition();

            CGameUtility.ApplyDamageAOEWithRadius(
                attackerEntity as CCharacter,
                null,
                pos,
                (MOBA.EScanMode)_scan_mode,
                _rng,
                min_percent_of_damage,
                _phy, _fire, _ice, _lightning, _poison, _Hdarkness, _arcane, _light,
                _is_critical, _is_accuracy, _is_pierce_shield, _is_pierce_resistance,
                MOBA.EHitType.AoeSkill, _particle_hit, string.Empty, true);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyDamageAOEWithRadius(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + exceptionApplyDamage + ": " + (data.ContainsKey(exceptionApplyDamage) ? data[exceptionApplyDamage] : string.Empty));
        }
    }

    /// <summary>
    /// Applies the flat script amounts in an arc centred on the caster and turned by the caster's
    /// rotation, with Range as radius and Angle as the arc value. The Target key is parsed and
    /// looked up, but only a missing caster stops the hit.
    /// </summary>
    private void ApplyDamageAOEWithArc(Dictionary<string, string> data)
    {
        try
        {
            CEntity attackerEntity = null;
            CEntity targetEntity = null;
            Vector3 pos;
            Quaternion rot;

            exceptionApplyDamage = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyDamage = "Target";
            ushort _target = ushort.Parse(data["Target"]);     
            exceptionApplyDamage = "Range";
            ushort _rng = ushort.Parse(data["Range"]);
            exceptionApplyDamage = "ScanMode";
            ushort _scan_mode = ushort.Parse(data["ScanMode"]);
            exceptionApplyDamage = "Angle";
            ushort _angle = ushort.Parse(data["Angle"]);
            exceptionApplyDamage = "PhysicDamage";
            ushort _phy = ushort.Parse(data["PhysicDamage"]);
            exceptionApplyDamage = "FireDamage";
            ushort _fire = ushort.Parse(data["FireDamage"]);
            exceptionApplyDamage = "IceDamage";
            ushort _ice = ushort.Parse(data["IceDamage"]);
            exceptionApplyDamage = "LightningDamage";
            ushort _lightning = ushort.Parse(data["LightningDamage"]);
            exceptionApplyDamage = "PoisonDamage";
            ushort _poison = ushort.Parse(data["PoisonDamage"]);
            exceptionApplyDamage = "DarknessDamage";
            ushort _Hdarkness = ushort.Parse(data["DarknessDamage"]);
            exceptionApplyDamage = "ArcaneDamage";
            ushort _arcane = ushort.Parse(data["ArcaneDamage"]);
            exceptionApplyDamage = "LightDamage";
            ushort _light = ushort.Parse(data["LightDamage"]);

            string _particle_hit = string.Empty;
            ushort _shake_intensity = 0;
            byte _is_critical = 0;
            byte _is_accuracy = 0;
            byte _is_pierce_shield = 0;
            byte _is_pierce_resistance = 0;

            if (data.ContainsKey("ParticleHit"))
            {
                exceptionApplyDamage = "ParticleHit";
                _particle_hit = data["ParticleHit"];
            }

            if (data.ContainsKey("ShakeIntensity"))
            {
                exceptionApplyDamage = "ShakeIntensity";
                _shake_intensity = ushort.Parse(data["ShakeIntensity"]);
            }

            if (data.ContainsKey("isCritical"))
            {
                exceptionApplyDamage = "isCritical";
                _is_critical = byte.Parse(data["isCritical"]);
            }

            if (data.ContainsKey("isAccuracy"))
            {
                exceptionApplyDamage = "isAccuracy";
                _is_accuracy = byte.Parse(data["isAccuracy"]);
            }

            if (data.ContainsKey("isPierceShield"))
            {
                exceptionApplyDamage = "isPierceShield";
                _is_pierce_shield = byte.Parse(data["isPierceShield"]);
            }

            if (data.ContainsKey("isPierceResistance"))
            {
                exceptionApplyDamage = "isPierceResistance";
                _is_pierce_resistance = byte.Parse(data["isPierceResistance"]);
            }

            attackerEntity = CEntityManager.Instance.FindEntityByUDID(_caster);
            targetEntity = CEntityManager.Instance.FindEntityByUDID(_target);

            CMatchManager.Instance.ShakeIntensity = _shake_intensity;

            if (attackerEntity == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageArcAOE(): Caster is null.");
                return;
            }

            pos = attackerEntity.GetPosition();
            rot = attackerEntity.GetRotation();

            CGameUtility.ApplyDamageAOEWithArc(
                attackerEntity as CCharacter,
                null,
                pos,
                (MOBA.EScanMode)_scan_mode,
                _rng,
                _angle,
                rot,
                _phy, _fire, _ice, _lightning, _poison, _Hdarkness, _arcane, _light,
                _is_critical, _is_accuracy, _is_pierce_shield, _is_pierce_resistance,
                MOBA.EHitType.AoeSkill, _particle_hit, string.Empty, true);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyDamageAOEWithArc(). SkillID: " + (GetEntity() as CSkill).GetSkillID() 
                + ". " + exceptionApplyDamage + ": " + (data.ContainsKey(exceptionApplyDamage) ? data[exceptionApplyDamage] : string.Empty));
        }
    }

    /// <summary>
    /// Applies the flat script amounts along a straight strip from the caster, Range long and Width
    /// wide (10 when absent), along the caster's facing turned by AngleOffset degrees (0 when
    /// absent).
    /// </summary>
    private void ApplyDamageAOEWithStraight(Dictionary<string, string> data)
    {
        try
        {
            CEntity attacker = null;
            CEntity target = null;
            Vector3 pos;
            Vector3 rot;

            exceptionApplyDamage = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyDamage = "Target";
            ushort _target = ushort.Parse(data["Target"]);
            exceptionApplyDamage = "Range";
            ushort _rng = ushort.Parse(data["Range"]);
            exceptionApplyDamage = "ScanMode";
            ushort _scan_mode = ushort.Parse(data["ScanMode"]);
            ushort _width = 10;
            ushort _offset_angle = 0;
            exceptionApplyDamage = "PhysicDamage";
            ushort _phy = ushort.Parse(data["PhysicDamage"]);
            exceptionApplyDamage = "FireDamage";
            ushort _fire = ushort.Parse(data["FireDamage"]);
            exceptionApplyDamage = "IceDamage";
            ushort _ice = ushort.Parse(data["IceDamage"]);
            exceptionApplyDamage = "LightningDamage";
            ushort _lightning = ushort.Parse(data["LightningDamage"]);
            exceptionApplyDamage = "PoisonDamage";
            ushort _poison = ushort.Parse(data["PoisonDamage"]);
            exceptionApplyDamage = "DarknessDamage";
            ushort _Hdarkness = ushort.Parse(data["DarknessDamage"]);
            exceptionApplyDamage = "ArcaneDamage";
            ushort _arcane = ushort.Parse(data["ArcaneDamage"]);
            exceptionApplyDamage = "LightDamage";
            ushort _light = ushort.Parse(data["LightDamage"]);

            string _particle_hit = string.Empty;
            ushort _shake_intensity = 0;
            byte _is_critical = 0;
            byte _is_accuracy = 0;
            byte _is_pierce_shield = 0;
            byte _is_pierce_resistance = 0;

            if (data.ContainsKey("Width"))
            {
                exceptionApplyDamage = "Width";
                _width = ushort.Parse(data["Width"]);
            }

            if (data.ContainsKey("AngleOffset"))
            {
                exceptionApplyDamage = "AngleOffset";
                _offset_angle = ushort.Parse(data["AngleOffset"]);
            }

            if (data.ContainsKey("ParticleHit"))
            {
                exceptionApplyDamage = "ParticleHit";
                _particle_hit = data["ParticleHit"];
            }

            if (data.ContainsKey("ShakeIntensity"))
            {
                exceptionApplyDamage = "ShakeIntensity";
                _shake_intensity = ushort.Parse(data["ShakeIntensity"]);
            }

            if (data.ContainsKey("isCritical"))
            {
                exceptionApplyDamage = "isCritical";
                _is_critical = byte.Parse(data["isCritical"]);
            }

            if (data.ContainsKey("isAccuracy"))
            {
                exceptionApplyDamage = "isAccuracy";
                _is_accuracy = byte.Parse(data["isAccuracy"]);
            }

            if (data.ContainsKey("isPierceShield"))
            {
                exceptionApplyDamage = "isPierceShield";
                _is_pierce_shield = byte.Parse(data["isPierceShield"]);
            }

            if (data.ContainsKey("isPierceResistance"))
            {
                exceptionApplyDamage = "isPierceResistance";
                _is_pierce_resistance = byte.Parse(data["isPierceResistance"]);
            }

            attacker = CEntityManager.Instance.FindEntityByUDID(_caster);
            target = CEntityManager.Instance.FindEntityByUDID(_target);

            CMatchManager.Instance.ShakeIntensity = _shake_intensity;

            if (attacker == null)
            {
                Debug.LogError("[CSkillController] ApplyAOEDamageWithStraight(): Caster is null.");
                return;
            }

            if (target == null)
            {
                Debug.LogError("[CSkillController] ApplyAOEDamageWithStraight(): Target is null.");
                return;
            }

            pos = attacker.GetPosition();
            rot = attacker.GetRotation() * Vector3.forward;

            // Facing +z with AngleOffset 90 points the strip along +x; values are ushort, so the
            // rotation can only be given as a non-negative number of degrees.
            rot = Quaternion.AngleAxis(_offset_angle, Vector3.up) * rot;

            CGameUtility.ApplyDamageAOEWithStraight(
                attacker as CCharacter,
                null,
                pos,
                (MOBA.EScanMode)_scan_mode,
                _rng,
                rot,
                _width,
                _phy, _fire, _ice, _lightning, _poison, _Hdarkness, _arcane, _light,
                _is_critical, _is_accuracy, _is_pierce_shield, _is_pierce_resistance,
                MOBA.EHitType.AoeSkill, _particle_hit, string.Empty, true);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyDamageAOEWithStraight(). SkillID: " + (GetEntity() as CSkill).GetSkillID() 
                + ". " + exceptionApplyDamage + ": " + (data.ContainsKey(exceptionApplyDamage) ? data[exceptionApplyDamage] : string.Empty));
        }
    }

    /// <summary>
    /// Applies the flat script amounts in a plus shape placed beside the controller's own target,
    /// shifted sideways by OffsetHorizontal (signed, 0 when absent), with arm thickness Thick (10
    /// when absent) and arms on the world axes.
    /// </summary>
    private void ApplyDamageAOEWithPlus(Dictionary<string, string> data)
    {
        try
        {
            CEntity attacker = null;
            CEntity target = null;
            Vector3 pos;
            Vector3 rot;

            exceptionApplyDamage = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyDamage = "Target";
            exceptionApplyDamage = "Range";
            ushort _rng = ushort.Parse(data["Range"]);
            exceptionApplyDamage = "ScanMode";
            ushort _scan_mode = ushort.Parse(data["ScanMode"]);
            ushort _thick = 10;
            short _offset_hozirontal = 0;
            ushort _target = ushort.Parse(data["Target"]);
            exceptionApplyDamage = "PhysicDamage";
            ushort _phy = ushort.Parse(data["PhysicDamage"]);
            exceptionApplyDamage = "FireDamage";
            ushort _fire = ushort.Parse(data["FireDamage"]);
            exceptionApplyDamage = "IceDamage";
            ushort _ice = ushort.Parse(data["IceDamage"]);
            exceptionApplyDamage = "LightningDamage";
            ushort _lightning = ushort.Parse(data["LightningDamage"]);
            exceptionApplyDamage = "PoisonDamage";
            ushort _poison = ushort.Parse(data["PoisonDamage"]);
            exceptionApplyDamage = "DarknessDamage";
            ushort _Hdarkness = ushort.Parse(data["DarknessDamage"]);
            exceptionApplyDamage = "ArcaneDamage";
            ushort _arcane = ushort.Parse(data["ArcaneDamage"]);
            exceptionApplyDamage = "LightDamage";
            ushort _light = ushort.Parse(data["LightDamage"]);

            string _particle_hit = string.Empty;
            ushort _shake_intensity = 0;
            byte _is_critical = 0;
            byte _is_accuracy = 0;
            byte _is_pierce_shield = 0;
            byte _is_pierce_resistance = 0;

            if (data.ContainsKey("Thick"))
            {
                exceptionApplyDamage = "Thick";
                _thick = ushort.Parse(data["Thick"]);
            }

            if (data.ContainsKey("OffsetHorizontal"))
            {
                exceptionApplyDamage = "OffsetHorizontal";
                _offset_hozirontal = short.Parse(data["OffsetHorizontal"]);
            }

            if (data.ContainsKey("ParticleHit"))
            {
                exceptionApplyDamage = "ParticleHit";
                _particle_hit = data["ParticleHit"];
            }

            if (data.ContainsKey("ShakeIntensity"))
            {
                exceptionApplyDamage = "ShakeIntensity";
                _shake_intensity = ushort.Parse(data["ShakeIntensity"]);
            }

            if (data.ContainsKey("isCritical"))
            {
                exceptionApplyDamage = "isCritical";
                _is_critical = byte.Parse(data["isCritical"]);
            }

            if (data.ContainsKey("isAccuracy"))
            {
                exceptionApplyDamage = "isAccuracy";
                _is_accuracy = byte.Parse(data["isAccuracy"]);
            }

            if (data.ContainsKey("isPierceShield"))
            {
                exceptionApplyDamage = "isPierceShield";
                _is_pierce_shield = byte.Parse(data["isPierceShield"]);
            }

            if (data.ContainsKey("isPierceResistance"))
            {
                exceptionApplyDamage = "isPierceResistance";
                _is_pierce_resistance = byte.Parse(data["isPierceResistance"]);
            }

            attacker = CEntityManager.Instance.FindEntityByUDID(_caster);
            target = CEntityManager.Instance.FindEntityByUDID(_target);

            CMatchManager.Instance.ShakeIntensity = _shake_intensity;

            if (attacker == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageAOEWithPlus(): Caster is null.");
                return;
            }

            if (target == null)
            {
                Debug.LogError("[CSkillController] ApplyDamageAOEWithPlus(): Target is null.");
                return;
            }

            // Same sideways offset as ApplyBuffAOEWithPlus: caster (0,0,0), target (0,0,10) and
            // OffsetHorizontal -2 give (0,0,-2), then (-2,0,0), added to m_pTarget's position and
            // snapped to the nearest pathfinding node.
            Vector3 temp_pos = target.GetPosition() - attacker.GetPosition();
            temp_pos = temp_pos.normalized * _offset_hozirontal;
            Vector3 offset;
            offset.y = temp_pos.y;
            offset.x = temp_pos.z;
            offset.z = -temp_pos.x;
            offset += m_pTarget.GetPosition();
            offset = PathFindSystem.Instance.GetClosestNode(offset, true, -1).Position;

            pos = offset;
            rot = Vector3.forward;

            CGameUtility.ApplyDamageAOEWithPlus(
                attacker as CCharacter,
                null,
                pos,
                (MOBA.EScanMode)_scan_mode,
                _rng,
                rot,
                _thick,
                _phy, _fire, _ice, _lightning, _poison, _Hdarkness, _arcane, _light,
                _is_critical, _is_accuracy, _is_pierce_shield, _is_pierce_resistance,
                MOBA.EHitType.AoeSkill, _particle_hit, string.Empty, true);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyDamageAOEWithPlus(). SkillID: " + (GetEntity() as CSkill).GetSkillID() 
                + ". " + exceptionApplyDamage + ": " + (data.ContainsKey(exceptionApplyDamage) ? data[exceptionApplyDamage] : string.Empty));
        }
    }

    /// <summary>
    /// Passes to the target's ReduceHeal an amount scaled by how much of the target's fury is
    /// missing: the percentage missing times ValueHPReduceByPercentFuryLost, with the sign flipped.
    /// When that key is absent the amount stays 0.
    /// </summary>
    private void ReduceHealByPercentFuryLost(Dictionary<string, string> data)
    {
        try
        {
            CCharacter attacker = null;
            CCharacter target = null;

            exceptionApplyHeal = "Caster";
            ushort _caster = ushort.Parse(data["Caster"]);
            exceptionApplyHeal = "Target";
            ushort _target = ushort.Parse(data["Target"]);

            attacker = CEntityManager.Instance.FindEntityByUDID(_caster) as CCharacter;
            target = CEntityManager.Instance.FindEntityByUDID(_target) as CCharacter;

            if (attacker == null)
            {
                Debug.LogError("[CSkillController] ReduceHealByPercentFuryLost(): CasterID=" + _caster + " is null.");
                return;
            }

            if (target == null)
            {
                Debug.LogError("[CSkillController] ReduceHealByPercentFuryLost(): TargetID=" + _target + " is null.");
                return;
            }



            float _fury = 0;
            float _other_fury = 0;
            float _percent_furyLost = 0;
            float _value_furyLost = 0;
            float _value_hpReduce = 0;

            if (data.ContainsKey("ValueHPReduceByPercentFuryLost"))
            {
                exceptionApplyHeal = "ValueHPReduceByPercentFuryLost";
                _value_hpReduce = float.Parse(data["ValueHPReduceByPercentFuryLost"]);
                _value_hpReduce *= -1;

                _fury = target.GetFury();
                _other_fury = target.GetCharacterData().GetFury();
                if (_other_fury > 0)
                {
                    // Current fury over the fury stat gives the fraction held, and 100 minus that
                    // fraction times 100 is the percentage missing. For example, fury 30 of 120
                    // gives 0.25 and then 75; a value of 2 then yields 2 * -1 * 75 = -150 passed
                    // to ReduceHeal. A fury stat of 0 or less gives 0.
                    _percent_furyLost = _fury / _other_fury;
                    _percent_furyLost = 100 - (_percent_furyLost * 100);
                }
                else
                {
                    _percent_furyLost = 0;
                }
            }
            _value_furyLost = _value_hpReduce * _percent_furyLost ;
            
            // The float is cast to int here, truncating toward zero.
            target.ReduceHeal(attacker, (int)_value_furyLost);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] ApplyDamageAndSetHPDependentPercentFury(). SkillID: " + (GetEntity() as CSkill).GetSkillID() 
                + ". " + exceptionApplyHeal + ": " + (data.ContainsKey(exceptionApplyHeal) ? data[exceptionApplyHeal] : string.Empty));
        }
    }

    /// <summary>
    /// Heals the entity named by "udid" by "heal" points, crediting the skill owner as the healer;
    /// the cast to CCharacter throws into the catch when the UDID names another entity type.
    /// </summary>
    private void ApplyHeal(Dictionary<string, string> obj)
    {
        try
        {
            ushort _udid;
            ushort _heal;
            CCharacter Healed_character;

            m_strExceptionAction = "udid";
            _udid = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "heal";
            _heal = ushort.Parse(obj[m_strExceptionAction]);

            Healed_character = (CCharacter)CEntityManager.Instance.FindEntityByUDID(_udid);
            Healed_character.ApplyHeal(m_pOwner, _heal);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncApplyHeal(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Changes the Target's fury by the "fury" amount: a value of 0 or below is handed unchanged to
    /// ReduceFury, a positive one to ApplyFury. For example, -20 calls ReduceFury(-20) and 15 calls
    /// ApplyFury(15).
    /// </summary>
    private void ApplyFury(Dictionary<string, string> obj)
    {
        try
        {
            CCharacter Attack;
            CCharacter Buffed_character;

            m_strExceptionAction = "Caster";
            ushort _caster = ushort.Parse(obj["Caster"]);
            m_strExceptionAction = "Target";
            ushort _target = ushort.Parse(obj["Target"]);
            m_strExceptionAction = "fury";
            float _fury = float.Parse(obj["fury"]);

            Attack = CEntityManager.Instance.FindEntityByUDID(_caster) as CCharacter;
            Buffed_character = CEntityManager.Instance.FindEntityByUDID(_target) as CCharacter;

            if (_fury <= 0)
            {
                Buffed_character.ReduceFury(_fury);
            }
            else
            {
                Buffed_character.ApplyFury(_fury);
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncApplyFury(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Changes fury for every character a scan finds around the Target's position, using the Caster
    /// as the scanning entity and the same split as ApplyFury: 0 or below goes to ReduceFury, above
    /// 0 to ApplyFury. A Target that does not resolve throws into the catch when its position is
    /// read.
    /// </summary>
    private void ApplyFuryAOE(Dictionary<string, string> obj)
    {
        try
        {
            CEntity Attack;
            CEntity Buffed_character;

            m_strExceptionAction = "Caster";
            ushort _udid_attacker = ushort.Parse(obj["Caster"]);
            m_strExceptionAction = "Target";
            ushort _udid_target = ushort.Parse(obj["Target"]);
            m_strExceptionAction = "range";
            ushort _range = ushort.Parse(obj["range"]);
            m_strExceptionAction = "scanmode";
            ushort _scanmode = ushort.Parse(obj["scanmode"]);
            m_strExceptionAction = "fury";
            float _fury = float.Parse(obj["fury"]);

            Attack = CEntityManager.Instance.FindEntityByUDID(_udid_attacker);
            Buffed_character = CEntityManager.Instance.FindEntityByUDID(_udid_target);

            List<CCharacter> target_list = new List<CCharacter>();
            CGameUtility.FindTargetAOE(Attack, target_list, null, Buffed_character.GetPosition(), (MOBA.EScanMode)_scanmode, _range, 0);

            if (_fury <= 0)
            {
                for (int i = 0; i < target_list.Count; i++)
                {
                    target_list[i].ReduceFury(_fury);
                }
            }
            else
            {
                for (int i = 0; i < target_list.Count; i++)
                {
                    target_list[i].ApplyFury(_fury);
                }
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncApplyFuryAOE(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Asks the entity named by "udid" to spawn a particle described by the "particle" string and
    /// records the UDID it returns so UnspawnParticle can remove it later.
    /// </summary>
    private void SpawnParticle(Dictionary<string, string> obj)
    {
        try
        {
            CEntity spawner = null;
            ushort _udid;
            string _particle_name = string.Empty;
            string[] split;

            m_strExceptionAction = "udid";
            _udid = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "particle";
            _particle_name = obj[m_strExceptionAction].ToString();
            // The string is split on '-', and the first two parts are parsed as numbers: "12-3"
            // gives 12 and 3, extra parts are ignored, and a value without '-' spawns nothing.
            split = _particle_name.Split('-');

            spawner = CEntityManager.Instance.FindEntityByUDID(_udid);

            if (spawner == null)
            {
                Debug.LogError("[CSkillController] SpawnParticle(). Caster is null.");
                return;
            }

            if (split.Length > 1)
            {
                m_lsUDIDParticle.Add(
                    (spawner as CCharacter).ActionSpawnParticle(ushort.Parse(split[0]), ushort.Parse(split[1])));
            }
        }
        catch(Exception)
        {
            Debug.LogError("[CSkillController] SpawnParticle(). SkillID: " + (GetEntity() as CSkill).GetSkillID()
                + ". " + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Takes a pooled particle at this controller's position; of the "particle" value split on '-',
    /// the first part is passed as a string and the second parsed as an int, and the pooled
    /// object's UDID is recorded.
    /// </summary>
    private void SpawnParticleAtSkillPosition(Dictionary<string, string> obj)
    {
        try
        {
            GameObject particle = null;
            string _particle_name = string.Empty;
            string[] split;

            m_strExceptionAction = "particle";
            _particle_name = obj[m_strExceptionAction].ToString();
            split = _particle_name.Split('-');

            if (split.Length > 1)
            {
                particle = CPoolerManager.Instance.UseParticle(transform.position, split[0], int.Parse(split[1]), false);
                if (particle != null)
                {
                    m_lsUDIDParticle.Add(particle.GetComponent<CPoolerObject>().UDID);
                }
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] SpawnParticleAtSkillPosition(). SkillID: " + (GetEntity() as CSkill).GetSkillID()
                + ". " + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Same split as SpawnParticle, but asks the "udid" character to spawn at its target position;
    /// the direct cast to CCharacter throws into the catch if the UDID names another entity type.
    /// </summary>
    private void SpawnParticleTargetPosition(Dictionary<string, string> obj)
    {
        try
        {
            ushort _udid = 0;
            string _particle_name = string.Empty;
            string[] split;

            m_strExceptionAction = "udid";
            _udid = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "particle";
            _particle_name = obj[m_strExceptionAction].ToString();
            split = _particle_name.Split('-');

            if (split.Length > 1)
            {
                CCharacter entity = (CCharacter)CEntityManager.Instance.FindEntityByUDID(_udid);
                m_lsUDIDParticle.Add(entity.ActionSpawnParticleTargetPosition(ushort.Parse(split[0]), ushort.Parse(split[1])));
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] SpawnParticleTargetPosition(). SkillID: " + (GetEntity() as CSkill).GetSkillID()
                + ". " + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Like SpawnParticleAtSkillPosition, but also stores the particle under the script's cacheID
    /// so UnspawnCacheParticle can return exactly this one later; the cache ID must not already be
    /// in use, since Dictionary.Add throws on a duplicate key.
    /// </summary>
    private void SpawnCacheParticleAtSkillPosition(Dictionary<string, string> obj)
    {
        try
        {
            GameObject particle = null;
            ushort _cacheID;
            string _particle_name = string.Empty;
            string[] split;

            m_strExceptionAction = "cacheID";
            _cacheID = ushort.Parse(obj[m_strExceptionAction].ToString());
            m_strExceptionAction = "particle";
            _particle_name = obj[m_strExceptionAction].ToString();
            split = _particle_name.Split('-');

            if (split.Length > 1)
            {
                particle = CPoolerManager.Instance.UseParticle(transform.position, split[0], int.Parse(split[1]), false);
                if (particle != null)
                {
                    m_dicCacheParticle.Add(_cacheID, particle);
                    m_lsUDIDParticle.Add(particle.GetComponent<CPoolerObject>().UDID);
                }
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] SpawnCacheParticleAtSkillPosition(). SkillID: " + (GetEntity() as CSkill).GetSkillID()
                + ". " + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Places a cached particle beside the skill's target, shifted sideways from the
    /// owner-to-target line by "distance" and snapped to the nearest pathfinding node; it needs
    /// both m_pTarget and m_pOwner, or the position math throws into the catch.
    /// </summary>
    private void SpawnCacheSubParticleHorizontalAtPosition(Dictionary<string, string> obj)
    {
        try
        {
            GameObject particle = null;
            ushort _cacheID;
            string _particle_name = string.Empty;
            string[] split;
            float distance;

            m_strExceptionAction = "cacheID";
            _cacheID = ushort.Parse(obj[m_strExceptionAction].ToString());
            m_strExceptionAction = "particle";
            _particle_name = obj[m_strExceptionAction].ToString();
            m_strExceptionAction = "distance";
            distance = float.Parse(obj[m_strExceptionAction].ToString());
            split = _particle_name.Split('-');

            // For example, owner (0,0,0), target (10,0,0) and distance 4 give (4,0,0), turned to
            // (0,0,-4), so the particle sits at (10,0,-4) before snapping.
            Vector3 temp_pos = m_pTarget.GetPosition() - m_pOwner.GetPosition();
            temp_pos = temp_pos.normalized * distance;
            Vector3 offset;
            offset.y = temp_pos.y;
            offset.x = temp_pos.z;
            offset.z = -temp_pos.x;
            offset += m_pTarget.GetPosition();
            offset = PathFindSystem.Instance.GetClosestNode(offset, true, -1).Position;

            if (split.Length > 1)
            {
                particle = CPoolerManager.Instance.UseParticle(offset, split[0], int.Parse(split[1]), false);
                if (particle != null)
                {
                    m_dicCacheParticle.Add(_cacheID, particle);
                    m_lsUDIDParticle.Add(particle.GetComponent<CPoolerObject>().UDID);
                }
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] SpawnCacheSubParticleHorizontalAtPosition(). SkillID: " + (GetEntity() as CSkill).GetSkillID()
                + ". " + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Returns the particle cached under cacheID to the pool when its UDID is among those this
    /// controller recorded, then drops the cache entry; a cache ID not present does nothing.
    /// </summary>
    private void UnspawnCacheParticle(Dictionary<string, string> obj)
    {
        try
        {
            ushort _cacheID;
            m_strExceptionAction = "cacheID";
            _cacheID = ushort.Parse(obj[m_strExceptionAction]);

            if (m_dicCacheParticle.ContainsKey(_cacheID))
            {
                GameObject particle = m_dicCacheParticle[_cacheID];
                ushort UDID = particle.GetComponent<CPoolerObject>().UDID;

                // The scan compares against every recorded UDID, so the particle is returned once
                // per matching entry in m_lsUDIDParticle.
                for (int i = 0; i < m_lsUDIDParticle.Count; ++i)
                {
                    if (UDID == m_lsUDIDParticle[i])
                    {
                        CPoolerManager.Instance.ReturnParticle(particle);
                    }
                }
                m_dicCacheParticle.Remove(_cacheID);
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] UnspawnCacheParticle(). SkillID: " + (GetEntity() as CSkill).GetSkillID()
                + ". " + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Asks the "udid" character to remove each particle this controller recorded, one call per
    /// UDID; the recorded list itself keeps its entries.
    /// </summary>
    private void UnspawnParticle(Dictionary<string, string> obj)
    {
        try
        {
            ushort _udid;
            m_strExceptionAction = "udid";
            _udid = ushort.Parse(obj[m_strExceptionAction]);

            CCharacter character = (CCharacter)CEntityManager.Instance.FindEntityByUDID(_udid);
            for (int i = 0; i < m_lsUDIDParticle.Count; i++)
            {
                character.ActionRemoveParticleCountByUDID(m_lsUDIDParticle[i]);
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] UnspawnParticle(). SkillID: " + (GetEntity() as CSkill).GetSkillID()
                + ". " + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    #region Interface Method

    /// <summary>
    /// Returns the skill set through SetEntity; while it is null, ManualFixupdate does nothing at
    /// all.
    /// </summary>
    public CEntity GetEntity()
    {
        return m_pSkill;
    }

    public void SetEntity(CEntity value)
    {
        // The as-cast leaves m_pSkill null for any entity that is not a CSkill, which stops all
        // updates for this controller.
        m_pSkill = value as CSkill;
    }

    public void SetTargetPosition(Vector3 value)
    {
        // Only FuncSpawnProjectile reads this, and only when the controller has no target;
        // ResetSkill zeroes it after each cast.
        m_vTargetPos = value;
    }

    #endregion

    #region Method

    /// <summary>
    /// Switch-driven: the lifecycle reads m_eState once per ManualFixupdate, so a state set here,
    /// including from a script action, is acted on by the next tick's lifecycle pass.
    /// </summary>
    public void SetState(MOBA.ESkillControllerState state)
    {
        m_eState = state;
    }

    internal void SetActive(bool p)
    {
        this.gameObject.SetActive(p);
    }

    #endregion

    #region JUnityControllerInterface Implementations

    /// <summary>
    /// Must run before the first ManualFixupdate, because ResetSkill and UpdateTrigger use the
    /// collections and timer created here; it also leaves the GameObject inactive and registers
    /// this controller with the match manager.
    /// </summary>
    public void Init()
    {
        m_lsTriggerEntity = new List<CCharacter>();
        m_lsTriggerEnterExitBuffer = new List<ushort>();
        m_pTriggerTimer = new JCore.JTimer();
        m_fTimeInterval = DEFAULT_TRIGGER_INTERVAL;
        m_pTriggerTimer.SetCountDown(m_fTimeInterval);
        SetActive(false);
        CMatchManager.Instance.AddController(this);
    }

    /// <summary>
    /// Order matters: the lifecycle runs first so Begin loads config and FSM before anything reads
    /// them, then one queued entry is performed, then the trigger scan may queue more entries,
    /// which run on a later tick, then the timeout and wait timers advance. All five steps use
    /// Time.fixedDeltaTime.
    /// </summary>
    public virtual void ManualFixupdate()
    {
        if (GetEntity() == null)
        {
            return;
        }
        this.UpdateLifeCycleSkill(Time.fixedDeltaTime);
        this.UpdatePerform(Time.fixedDeltaTime);
        this.UpdateTrigger(Time.fixedDeltaTime);
        this.UpdateAddition(Time.fixedDeltaTime);
        this.UpdateTimer(Time.fixedDeltaTime);
    }

    /// <summary>
    /// Uses activeInHierarchy, so it reports false while any parent GameObject is inactive even if
    /// this one is set active.
    /// </summary>
    public bool IsActive()
    {
        return this.gameObject.activeInHierarchy;
    }

    #endregion

    #region Update loop

    /// <summary>
    /// Clears per-cast references, the trigger buffers, the macro table and the pending queue once
    /// the Destroy state has finished; the CSkillFSM instance stays, and RefreshData reloads it for
    /// the next cast.
    /// </summary>
    private void ResetSkill()
    {
        m_pOwner = null;
        m_pTarget = null;
        m_vTargetPos = Vector3.zero;
        m_eProjectileState = MOBA.EProjectileState.End;
        m_isAttachCharacter = false;
        m_lsTriggerEntity.Clear();
        m_lsTriggerEnterExitBuffer.Clear();
        m_pMacroData.Clear();
        m_pTriggerQueue.Clear();
    }

    /// <summary>
    /// Prepares a cast from the skill entity: resolves owner and target, turns the skill to the
    /// owner's facing, loads the level config, rebuilds macros and the FSM, and reads the scan
    /// radius. The owner must resolve, since its transform is read right away.
    /// </summary>
    private void RefreshData()
    {
        m_pOwner = CEntityManager.Instance.FindEntityByUDID(m_pSkill.GetOwnerUDID()) as CCharacter;
        m_pTarget = CEntityManager.Instance.FindEntityByUDID(m_pSkill.GetTargetUDID()) as CCharacter;

        // Copying the owner's Euler angles gives the skill transform the owner's facing, which
        // FuncSetPositionOffset's forward Translate relies on.
        transform.eulerAngles = m_pOwner.UnityGameObject.transform.eulerAngles;

        m_nSkillID = m_pSkill.GetSkillID();
        m_nSkillLevel = m_pSkill.GetSkillLevel();

        Dictionary<string, object> dic = this.GetSkillConfig(m_nSkillID, m_nSkillLevel, ref m_strSkillName);
        // A missing or mismatched config sets End so the lifecycle's Begin branch stops and the
        // next tick returns the skill to the pool.
        if (dic == null)
        {
            Debug.LogError("[CSkillController] RefreshData(). Something wrong here! SkillID: " + m_nSkillID);
            SetState(MOBA.ESkillControllerState.End);
            return;
        }
        // Macros are rebuilt after owner and target are resolved, because the default {mc} and
        // {targetudid} entries come from them.
        this.UpdateMacroData(dic);
        if (m_pSkillFSM == null)
        {
            m_pSkillFSM = new CSkillFSM(this);
        }
        m_pSkillFSM.LoadData(m_strSkillName);
        // "size" must be among the config keys: GetMacro throws when "{size}" is missing, and
        // nothing in RefreshData catches it.
        m_fSkillSize = ushort.Parse(GetMacro("size"));

        m_fTimeInterval = DEFAULT_TRIGGER_INTERVAL;
        m_pTriggerTimer.SetCountDown(m_fTimeInterval);
    }

    /// <summary>
    /// Loads the skill's config and merges in the data row for the requested level. The Skill_ID
    /// stored in the config must equal the ID asked for, or the result is null.
    /// </summary>
    private Dictionary<string, object> GetSkillConfig(uint skillID, ushort level, ref string skillname)
    {
        // Get order of skill
        Dictionary<string, object> dic = CDataManager.Instance.GetSkillConfig(skillID);
        if (dic == null)
        {
            Debug.LogError("[SkillController] GetSkillConfig(). Step 1 -> Something wrong here! SkillID: " + skillID);
            return null;
        }
        if (skillID != uint.Parse(dic["Skill_ID"].ToString()))
        {
            Debug.LogError("[SkillController] GetSkillConfig(). Step 2 -> Something wrong here! SkillID: " + skillID);
            return null;
        }
        skillname = dic["Skill_Name"].ToString();
        List<object> _list = (List<object>)dic["Data"];
        // Walks the level rows from last to first and takes the first whose "level" is at or below
        // the requested one. For example, rows for levels 1, 3 and 5 with level 4 picks the level
        // 3 row; a level below every row falls through to row 0, and an empty list throws at that
        // step.
        for (int i = _list.Count - 1; i >= 0; i--)
        {
            Dictionary<string, object> _dic = (Dictionary<string, object>)_list[i];
            if (level >= ushort.Parse(_dic["level"].ToString()))
            {
                return CDataManager.Instance.SkillLevelup(dic, _dic, level);
            }
        }

        Dictionary<string, object> _default_data = (Dictionary<string, object>)_list[0];
        return CDataManager.Instance.SkillLevelup(dic, _default_data, level);
    }

    /// <summary>
    /// Writes defaults of "0" for {mc} and {targetudid}, replaces them with real UDIDs when owner
    /// or target exist, copies every config entry as "{key}" mapped to its ToString value, and sets
    /// {skillname} last so a config key of that name is overwritten.
    /// </summary>
    private void UpdateMacroData(Dictionary<string, object> dic)
    {
        #region Add default value
        UpdateMacro("{mc}", "0");
        UpdateMacro("{targetudid}", "0");
        if (m_pOwner != null)
        {
            UpdateMacro("{mc}", m_pOwner.UDID.ToString());
        }
        if (m_pTarget != null)
        {
            UpdateMacro("{targetudid}", m_pTarget.UDID.ToString());
        }
        #endregion

        if (dic != null)
        {
            foreach (KeyValuePair<string, object> pair in dic)
            {
                string key = "{" + pair.Key + "}";
                if (m_pMacroData.ContainsKey(key))
                {
                    m_pMacroData[key] = pair.Value.ToString();
                }
                else
                {
                    m_pMacroData.Add(key, pair.Value.ToString());
                }
            }
        }

        if (m_pMacroData.ContainsKey("{skillname}"))
        {
            m_pMacroData["{skillname}"] = m_strSkillName;
        }
        else
        {
            m_pMacroData.Add("{skillname}", m_strSkillName);
        }
    }

    /// <summary>
    /// Resolves a bare macro name for the FSM: "size" looks up "{size}", so "3.5" gives 3.5. Both a
    /// missing key and a value double.Parse rejects give 0.
    /// </summary>
    public double EvaluateVariable(string key)
    {
        double result = 0;
        key = "{" + key + "}";
        if (m_pMacroData.ContainsKey(key))
        {
            try
            {
                return double.Parse(m_pMacroData[key]);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        return result;
    }

    /// <summary>
    /// Insert-or-replace, so callers need not check whether the key already exists.
    /// </summary>
    private void UpdateMacro(string key, string value)
    {
        if (m_pMacroData.ContainsKey(key))
        {
            m_pMacroData[key] = value;
        }
        else
        {
            m_pMacroData.Add(key, value);
        }
    }

    private void RemoveMacro(string key)
    {
        m_pMacroData.Remove(key);
    }

    /// <summary>
    /// Unlike EvaluateVariable, this throws KeyNotFoundException when the braced key is absent.
    /// </summary>
    private string GetMacro(string key)
    {
        return m_pMacroData["{" + key + "}"].ToString();
    }

    /// <summary>
    /// Entries are only queued here; UpdatePerform runs them later, in order.
    /// </summary>
    private void AddSkillTrigger(MOBA.ESkillEntry entry, CEntity entity)
    {
        m_pTriggerQueue.Enqueue(new QueueTriggerItem(entry, entity));
    }

    /// <summary>
    /// Runs at most one queued entry per tick and leaves the queue untouched while the FSM is not
    /// ready, so entries keep their order. Trigger entries write the entity's UDID into {udid}
    /// first, which is what IsMyTeam, IsTargetAlive, IsTargetActive and IsTarget read.
    /// </summary>
    private void UpdatePerform(float dt)
    {
        if (m_pTriggerQueue.Count <= 0)
        {
            return;
        }
        if (!m_pSkillFSM.IsReady())
        {
            return;
        }

        QueueTriggerItem item = m_pTriggerQueue.Dequeue();

        switch (item.m_SkillEntry)
        {
            case MOBA.ESkillEntry.OnActivate:
                {
                    m_pSkillFSM.PerformScript(MOBA.ESkillEntry.OnActivate, m_pMacroData);
                }
                break;
            case MOBA.ESkillEntry.OnExit:
                {
                    // The sub-projectile list is emptied before the exit script runs, so the exit
                    // script sees no tracked sub-projectiles.
                    ClearSubProjectile();
                    m_pSkillFSM.PerformScript(MOBA.ESkillEntry.OnExit, m_pMacroData);
                }
                break;
            case MOBA.ESkillEntry.OnTriggerEnter:
                {
                    UpdateMacro("{udid}", item.m_Entity.UDID.ToString());
                    m_pSkillFSM.PerformScript(MOBA.ESkillEntry.OnTriggerEnter, m_pMacroData);
                }
                break;
            case MOBA.ESkillEntry.OnTriggerExit:
                {
                    UpdateMacro("{udid}", item.m_Entity.UDID.ToString());
                    m_pSkillFSM.PerformScript(MOBA.ESkillEntry.OnTriggerExit, m_pMacroData);
                }
                break;
            case MOBA.ESkillEntry.OnTriggerStay:
                {
                    UpdateMacro("{udid}", item.m_Entity.UDID.ToString());
                    m_pSkillFSM.PerformScript(MOBA.ESkillEntry.OnTriggerStay, m_pMacroData);
                }
                break;
        }
    }

    /// <summary>
    /// Queues OnTriggerEnter and OnTriggerExit entries from periodic area scans, but only while the
    /// FSM's OnTriggerEnter entry is active. The entity list is cleared on every call and filled
    /// only on scan ticks, so between scans the enter loop finds nothing and the exit loop is
    /// skipped by its _is_scanned condition.
    /// </summary>
    private void UpdateTrigger(float dt)
    {
        // Activate by FSM
        if (m_pSkillFSM == null || !m_pSkillFSM.IsEntryActive(MOBA.ESkillEntry.OnTriggerEnter))
        {
            return;
        }

        m_lsTriggerEntity.Clear();

        m_pTriggerTimer.Update(dt);
        bool _is_scanned = m_pTriggerTimer.IsJustDone();
        if (_is_scanned)
        {
            // The skill entity itself is the scanning entity, the centre is the skill's position
            // and the radius comes from the "size" macro; the countdown is restarted only when a
            // scan happens.
            CGameUtility.FindTargetAOE(m_pSkill, m_lsTriggerEntity, null, m_pSkill.GetPosition(),
                                            MOBA.EScanMode.AoeArea, m_fSkillSize, 0);
            m_pTriggerTimer.SetCountDown(m_fTimeInterval);
        }

        //NOTE: skill can be detroyed after this. So, DON'T do code below!!
        if (GetEntity() == null)
        {
            return;
        }

        // For example, a scan that finds A and B with an empty buffer queues enter for both; if
        // the next scan finds only B, the exit loop queues exit for A and drops its UDID from the
        // buffer.
        for (int i = 0; i < m_lsTriggerEntity.Count; i++)
        {
            // A character counts only if its GameObject is active, it is not already in the buffer
            // and its type is Character, so a character staying in range gets one enter, not one
            // per scan.
            if (m_lsTriggerEntity[i].UnityGameObject.activeSelf
                && !m_lsTriggerEnterExitBuffer.Contains(m_lsTriggerEntity[i].UDID)
                && m_lsTriggerEntity[i].Type == MOBA.EEntityType.Character)
            {
                AddSkillTrigger(MOBA.ESkillEntry.OnTriggerEnter, m_lsTriggerEntity[i]);
                m_lsTriggerEnterExitBuffer.Add(m_lsTriggerEntity[i].UDID);
            }
        }
        // Walks the buffer backwards so RemoveAt does not shift entries not yet visited; the
        // _is_scanned test in the loop condition keeps the buffer intact on non-scan ticks, when
        // the cleared list would otherwise make every stored UDID look like an exit.
        for (int i = m_lsTriggerEnterExitBuffer.Count - 1; _is_scanned && i >= 0; i--)
        {
            ushort _udid = m_lsTriggerEnterExitBuffer[i];
            if (!m_lsTriggerEntity.Exists(e => e.UDID == _udid && e.UnityGameObject.activeSelf))
            {
                CEntity _exit_entity = CEntityManager.Instance.FindEntityByUDID(_udid);
                // An entity that no longer resolves gets no exit entry, but its UDID is still
                // removed from the buffer.
                if (_exit_entity != null)
                {
                    AddSkillTrigger(MOBA.ESkillEntry.OnTriggerExit, _exit_entity);
                }
                m_lsTriggerEnterExitBuffer.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Moves the skill through its lifecycle one step per tick: Begin loads data, places the skill
    /// on the owner and copies its team; Activate queues OnActivate; Update follows projectile or
    /// owner; Exit queues OnExit; Destroy waits; End returns the skill to its pool. Because the
    /// lifecycle runs before UpdatePerform, OnActivate queued in the Activate tick is performed
    /// later in that same tick.
    /// </summary>
    private void UpdateLifeCycleSkill(float dt)
    {
        switch (m_eState)
        {
            case MOBA.ESkillControllerState.Begin:
                {
                    RefreshData();
                    // RefreshData sets End when the config fails; breaking here keeps the owner
                    // position and team from being read for a skill that will not run.
                    if (m_eState == MOBA.ESkillControllerState.End)
                    {
                        break;
                    }
                    SkillPosition = m_pOwner.GetPosition();
                    GetEntity().SetTeam(m_pOwner.Team);
                    SetState(MOBA.ESkillControllerState.Activate);
                }
                break;
            case MOBA.ESkillControllerState.Activate:
                {
                    AddSkillTrigger(MOBA.ESkillEntry.OnActivate, GetEntity());
                    SetState(MOBA.ESkillControllerState.Update);
                }
                break;
            case MOBA.ESkillControllerState.Update:
                {
                    UpdateTransform();
                }
                break;
            case MOBA.ESkillControllerState.Exit:
                {
                    AddSkillTrigger(MOBA.ESkillEntry.OnExit, GetEntity());
                    SetState(MOBA.ESkillControllerState.Destroy);
                }
                break;
            case MOBA.ESkillControllerState.Destroy:
                {
                    // Waits until the FSM is ready and the queue is empty so the OnExit script,
                    // queued in the Exit tick, has run before ResetSkill clears the macros and
                    // queue it uses.
                    if (m_pSkillFSM.IsReady() && m_pTriggerQueue.Count == 0)
                    {
                        ResetSkill();
                        SetState(MOBA.ESkillControllerState.End);
                    }
                }
                break;
            case MOBA.ESkillControllerState.End:
                {
                    // This branch runs on every tick the state stays End, returning the skill to
                    // the pool and deactivating the GameObject each time; FuncDestroy and several
                    // failing actions jump here directly, which skips both the OnExit entry and
                    // ResetSkill.
                    CPoolerSkill.Instance.Return(m_pSkill);
                    SetActive(false);
                }
                break;
            default:
                {
                }
                break;
        }

        if (m_pSkillFSM == null)
        {
            return;
        }
        // The FSM advances after the lifecycle switch on every tick in which it exists, whatever
        // the state.
        m_pSkillFSM.Update(dt);
    }

    /// <summary>
    /// With a main projectile, reacts only when the projectile's own lifecycle changes, sending the
    /// skill to Exit when it reports End, and moves the skill onto the projectile only while it is
    /// Flying. Without a projectile, an attached skill follows the owner.
    /// </summary>
    private void UpdateTransform()
    {
        if (m_pProjectile != null)
        {
            MOBA.EProjectileState _state = m_pProjectile.GetProjectileLifeCircle();
            if (_state != m_eProjectileState)
            {
                if (_state == MOBA.EProjectileState.End)
                {
                    SetState(MOBA.ESkillControllerState.Exit);
                }
                m_eProjectileState = _state;
            }

            if (m_eProjectileState == MOBA.EProjectileState.Flying)
            {
                SkillPosition = m_pProjectile.GetPosition();
            }
        }
        else if(m_isAttachCharacter)
        {
            SkillPosition = m_pOwner.GetPosition();
        }
    }

    /// <summary>
    /// Moves the skill to Exit on the tick the timeout timer reports it has just finished; the
    /// timer object stays for any later FuncTimeOut call to restart.
    /// </summary>
    private void UpdateAddition(float dt)
    {
        if (m_pTimerTimeout != null)
        {
            m_pTimerTimeout.Update(dt);
            if (m_pTimerTimeout.IsJustDone())
            {
                SetState(MOBA.ESkillControllerState.Exit);
            }
        }
    }

    /// <summary>
    /// Only advances the wait timer; whether it has elapsed is checked when a script calls
    /// FuncSetWaitTime.
    /// </summary>
    private void UpdateTimer(float dt)
    {
        if (m_pWaitTime == null)
        {
            return;
        }
        m_pWaitTime.Update(dt);
    }
    #endregion

    #region Callback functions

    /// <summary>
    /// Registers the named conditions the FSM scripts can evaluate; each returns 1 for true and 0
    /// for false, and indexer assignment replaces any earlier entry under the same name.
    /// </summary>
    public void RegisterEvalFunction(Dictionary<string, Func<double>> m_EvalulationFunc)
    {
        m_EvalulationFunc["WaitTimeDone"] = WaitTimeDone;
        m_EvalulationFunc["IsOwnerAlive"] = IsOwnerAlive;
        m_EvalulationFunc["IsStateReady"] = IsStateReady;
        m_EvalulationFunc["IsMyTeam"] = IsMyTeam;
        m_EvalulationFunc["IsTargetAlive"] = IsTargetAlive;
        m_EvalulationFunc["IsTargetActive"] = IsTargetActive;
        m_EvalulationFunc["IsTarget"] = IsTarget;
    }

    /// <summary>
    /// Reports the result stored by the last FuncSetWaitTime call, not the timer's live state.
    /// </summary>
    private double WaitTimeDone()
    {
        if (m_isWaitTimeComplete)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// m_pOwner is set in RefreshData and cleared by ResetSkill, so this condition needs a cast in
    /// progress.
    /// </summary>
    private double IsOwnerAlive()
    {
        if (m_pOwner.IsAlive())
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Checks whether the character in {mc} is in its "Ready" animation state; the default "0"
    /// written for {mc} looks up UDID 0, and an unresolved character gives 0.
    /// </summary>
    private double IsStateReady()
    {
        if (!m_pMacroData.ContainsKey("{mc}"))
        {
            return 0;
        }

        string _animName = "Ready";
        ushort _udid = ushort.Parse(m_pMacroData["{mc}"]);
        CCharacter _target = CEntityManager.Instance.FindEntityByUDID(_udid) as CCharacter;
        if (_target == null)
        {
            return 0;
        }
        if (_target.CharController.IsState(_animName))
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Compares the team of the entity in {udid}, the character of the current trigger entry, with
    /// the owner's team; {udid} is first written by a trigger entry, so before any trigger this
    /// gives 0.
    /// </summary>
    private double IsMyTeam()
    {
        if (m_pMacroData.ContainsKey("{udid}"))
        {
            ushort _udid = ushort.Parse(m_pMacroData["{udid}"]);
            CEntity _entity = CEntityManager.Instance.FindEntityByUDID(_udid);
            if (_entity.GetTeam() == m_pOwner.GetTeam())
            {
                return 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Gives 1 when either the skill's target from {targetudid} or the current trigger entity from
    /// {udid} exists and is alive, checking the target first.
    /// </summary>
    private double IsTargetAlive()
    {
        if (m_pMacroData.ContainsKey("{targetudid}"))
        {
            ushort _udid = ushort.Parse(m_pMacroData["{targetudid}"]);
            CEntity _entity = CEntityManager.Instance.FindEntityByUDID(_udid);
            if (_entity != null && _entity.IsAlive())
            {
                return 1;
            }
        }

        if (m_pMacroData.ContainsKey("{udid}"))
        {
            ushort _udid = ushort.Parse(m_pMacroData["{udid}"]);
            CEntity _entity = CEntityManager.Instance.FindEntityByUDID(_udid);
            if (_entity != null && _entity.IsAlive())
            {
                return 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same two-step check as IsTargetAlive, but tests whether the entity's GameObject is active
    /// itself.
    /// </summary>
    private double IsTargetActive()
    {
        if (m_pMacroData.ContainsKey("{targetudid}"))
        {
            ushort _udid = ushort.Parse(m_pMacroData["{targetudid}"]);
            CEntity _entity = CEntityManager.Instance.FindEntityByUDID(_udid);
            if (_entity != null && _entity.UnityGameObject.activeSelf)
            {
                return 1;
            }
        }

        if (m_pMacroData.ContainsKey("{udid}"))
        {
            ushort _udid = ushort.Parse(m_pMacroData["{udid}"]);
            CEntity _entity = CEntityManager.Instance.FindEntityByUDID(_udid);
            if (_entity != null && _entity.UnityGameObject.activeSelf)
            {
                return 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Gives 1 when the current trigger entity is the skill's own target, by comparing the {udid}
    /// and {targetudid} macro values as numbers.
    /// </summary>
    private double IsTarget()
    {
        if (m_pMacroData.ContainsKey("{udid}") && m_pMacroData.ContainsKey("{targetudid}"))
        {
            ushort _udid = ushort.Parse(m_pMacroData["{udid}"]);
            ushort _targetUdid = ushort.Parse(m_pMacroData["{targetudid}"]);
            if (_udid == _targetUdid)
            {
                return 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Maps the action names used in FSM scripts to handlers in this class; several script names
    /// share one handler, such as the poison and regen names routed to FuncAddBuff, and indexer
    /// assignment replaces any earlier entry.
    /// </summary>
    public void RegisterStateFunction(Dictionary<string, Action<Dictionary<string, string>>> m_StateFunction)
    {
        // Debug
        m_StateFunction["FuncDebugLog"] = FuncDebugLog;
        m_StateFunction["FuncDebugLogSkillName"] = FuncDebugLogSkillName;
        // Common functions
        m_StateFunction["FuncSetWaitTime"] = FuncSetWaitTime;
        m_StateFunction["FuncTimeOut"] = FuncTimeOut;
        m_StateFunction["FuncDestroy"] = FuncDestroy;
        m_StateFunction["FuncLookAtTarget"] = LookAtTarget;
        m_StateFunction["FuncSetTarget"] = SetTarget;
        m_StateFunction["FuncShakeEffect"] = ShakeEffect;
        m_StateFunction["FuncSpawnParticle"] = SpawnParticle;
        m_StateFunction["FuncSpawnParticleAtSkillPosition"] = SpawnParticleAtSkillPosition;
        m_StateFunction["FuncSpawnParticleTargetPosition"] = SpawnParticleTargetPosition;
        m_StateFunction["FuncSpawnCacheParticleAtSkillPosition"] = SpawnCacheParticleAtSkillPosition;
        m_StateFunction["FuncSpawnCacheSubParticleHorizontalAtPosition"] = SpawnCacheSubParticleHorizontalAtPosition;
        m_StateFunction["FuncUnspawnCacheParticle"] = UnspawnCacheParticle;
        m_StateFunction["FuncUnspawnParticle"] = UnspawnParticle;
        m_StateFunction["FuncApplyDamage"] = ApplyDamage;
        m_StateFunction["FuncReduceHealByPercentFuryLost"] = ReduceHealByPercentFuryLost;
        m_StateFunction["FuncApplyDamageData"] = ApplyDamageData;
        m_StateFunction["FuncApplyDamageWithData"] = ApplyDamageWithData;
        m_StateFunction["FuncApplyDamageWithDataPercent"] = ApplyDamageWithDataPercent;
        m_StateFunction["FuncApplyDamageAOEWithStraight"] = ApplyDamageAOEWithStraight;
        m_StateFunction["FuncApplyDamageAOE"] = ApplyDamageAOE;
        m_StateFunction["FuncApplyDamageAOERadius"] = ApplyDamageAOEWithRadius;
        m_StateFunction["FuncApplyDamageAOEWithPlus"] = ApplyDamageAOEWithPlus;
        m_StateFunction["FuncApplyDamageArcAOE"] = ApplyDamageAOEWithArc;
        m_StateFunction["FuncApplyBuff"] = ApplyBuff;
        m_StateFunction["FuncApplyBuffAOE"] = ApplyBuffAOE;
        m_StateFunction["FuncApplyBuffAOEWithArc"] = ApplyBuffAOEWithArc;
        m_StateFunction["FuncApplyBuffAOEWithPlus"] = ApplyBuffAOEWithPlus;
        m_StateFunction["FuncApplyBuffAOEWithStraight"] = ApplyBuffAOEWithStraight;
        m_StateFunction["FuncAddBuff"] = FuncAddBuff;
        m_StateFunction["FuncStatistical"] = Statistical;
        m_StateFunction["FuncSuicide"] = Suicide;
        m_StateFunction["FuncSetAnim"] = SetAnim;
        m_StateFunction["FuncAddBuffPoison"] = FuncAddBuff;
        m_StateFunction["FuncAddBuffPoisonAOE"] = FuncAddBuff;
        m_StateFunction["FuncAddBuffPoisonAOEType1"] = FuncAddBuff;
        m_StateFunction["FuncAddBuffPoisonAOEType2"] = FuncAddBuff;
        m_StateFunction["FuncApplyBuffWaitToApplyDamageAOERadius"] = ApplyBuff;
        m_StateFunction["FuncAddCatchInterrupt"] = FuncAddBuff;
        m_StateFunction["FuncApplyHealRegen"] = FuncAddBuff;
        m_StateFunction["FuncAddBuffAOE"] = FuncAddBuffAOE;
        m_StateFunction["FuncAddBuffAOEAtTarget"] = FuncAddBuffAOEAtTarget;
        m_StateFunction["FuncSpawnProjectile"] = FuncSpawnProjectile;
        m_StateFunction["FuncSpawnSubProjectileHorizontal"] = FuncSpawnSubProjectileHorizontal;
        m_StateFunction["FuncSpawnProjectileDropDown"] = SpawnProjectileDropDown;
        m_StateFunction["FuncSpawnProjectileStraight"] = SpawnProjectileWithStraight;
        m_StateFunction["FuncSpawnProjectileWithStraightNonTarget"] = SpawnProjectileWithStraightNonTarget;
        m_StateFunction["FuncUnspawnProjectile"] = UnspawnProjectile;
        m_StateFunction["FuncApplyHeal"] = ApplyHeal;
        m_StateFunction["FuncApplyFury"] = ApplyFury;
        m_StateFunction["FuncApplyFuryAOE"] = ApplyFuryAOE;
        m_StateFunction["FuncAttachSkillToCharacter"] = FuncAttachSkillToCharacter;
        m_StateFunction["FuncDettachSkillToCharacter"] = FuncDettachSkillToCharacter;
        m_StateFunction["FuncSetPositionOffset"] = FuncSetPositionOffset;
        m_StateFunction["FuncSetAnimState"] = FuncSetAnimState;
        m_StateFunction["FuncRemoveCacheBuff"] = FuncRemoveCacheBuff;
        m_StateFunction["FuncRemoveNonePassiveBuffs"] = FuncRemoveNonePassiveBuffs;
        m_StateFunction["FuncSetRefreshTime"] = FuncSetRefreshTime;
        m_StateFunction["FuncActiveSkill"] = FuncActiveSkill;
        m_StateFunction["FuncHealPercentData"] = FuncHealPercentData;
        m_StateFunction["FuncPlaySoundFX"] = FuncPlaySoundFX;
        m_StateFunction["FuncHideMeshRender"] = HideMeshRender;
    }
    /// <summary>
    /// Plays a 3D sound effect on the target's controller transform, loaded from the hero SFX base
    /// path plus the caster's model name and a slash. A missing caster or target sets End
    /// immediately, which skips the exit entry.
    /// </summary>
    private void FuncPlaySoundFX(Dictionary<string, string> obj)
    {
        try
        {
            CCharacter caster = null;
            CCharacter target = null;
            m_strExceptionAction = "Caster";
            ushort _udid_caster = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "Target";
            ushort _udid_target = ushort.Parse(obj[m_strExceptionAction]);

            m_strExceptionAction = "soundfxname";
            string soundfxname = obj[m_strExceptionAction];

            caster = CEntityManager.Instance.FindEntityByUDID(_udid_caster) as CCharacter;
            target = CEntityManager.Instance.FindEntityByUDID(_udid_target) as CCharacter;

            if (caster == null)
            {
                Debug.LogWarning("[CSkillController] FunActiveSkill(). Caster is null.");
                SetState(MOBA.ESkillControllerState.End);
                return;
            }
            if (target == null)
            {
                Debug.LogWarning("[CSkillController] FunActiveSkill(). Target is null.");
                SetState(MOBA.ESkillControllerState.End);
                return;
            }

			string _model = caster.GetCharacterData()._Model;
            CAudioManager.Instance.PlaySFX3D(CDataManager.SFX_HERO_BASE_PATH + _model + "/", soundfxname, target.CharController.transform, false);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncPlaySoundFX(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }
    /// <summary>
    /// Heals the "udid" character once per element: each flat script amount plus the character's
    /// own damage for that element, when above zero, is scaled by its skill power for that element
    /// and then by healpercent. For example, PhysicDamage 10 with damage 90 gives 100, skill power
    /// 1.5 gives 150, and healpercent 0.2 heals 30.
    /// </summary>
    private void FuncHealPercentData(Dictionary<string, string> obj)
    {
        try
        {
            m_strExceptionAction = "udid";
            ushort _udid = ushort.Parse(obj[m_strExceptionAction]);
            CCharacter owner = (CCharacter)CEntityManager.Instance.FindEntityByUDID(_udid);
            m_strExceptionAction = "PhysicDamage";
            ushort _phy = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "FireDamage";
            ushort _fire = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "IceDamage";
            ushort _ice = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "LightningDamage";
            ushort _lightning = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "PoisonDamage";
            ushort _poison = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "DarknessDamage";
            ushort _Hdarkness = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "ArcaneDamage";
            ushort _arcane = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "LightDamage";
            ushort _light = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "healpercent";
            float _healpercent = float.Parse(obj[m_strExceptionAction]);


            CCharacterData OwnerHealed = owner.GetCharacterData();
            _phy += OwnerHealed.GetDamage(MOBA.EElemental.Physical);
            _fire += OwnerHealed.GetDamage(MOBA.EElemental.Fire);
            _ice += OwnerHealed.GetDamage(MOBA.EElemental.Ice);
            _lightning += OwnerHealed.GetDamage(MOBA.EElemental.Lightning);
            _poison += OwnerHealed.GetDamage(MOBA.EElemental.Poison);
            _Hdarkness += OwnerHealed.GetDamage(MOBA.EElemental.Darkness);
            _arcane += OwnerHealed.GetDamage(MOBA.EElemental.Arcane);
            _light += OwnerHealed.GetDamage(MOBA.EElemental.Light);
            if (_phy > 0)
            {
                _phy = (ushort)(_phy * OwnerHealed.GetSkillPower(MOBA.EElemental.Physical));
                owner.ApplyHeal(owner, (ushort)(_phy * _healpercent));
            }
            if (_fire > 0)
            {
                _fire = (ushort)(_fire * OwnerHealed.GetSkillPower(MOBA.EElemental.Fire));
                owner.ApplyHeal(owner, (ushort)(_fire * _healpercent));
            }
            if (_ice > 0)
            {
                _ice = (ushort)(_ice * OwnerHealed.GetSkillPower(MOBA.EElemental.Ice));
                owner.ApplyHeal(owner, (ushort)(_ice * _healpercent));
            }
            if (_lightning > 0)
            {
                _lightning = (ushort)(_lightning * OwnerHealed.GetSkillPower(MOBA.EElemental.Lightning));
                owner.ApplyHeal(owner, (ushort)(_lightning * _healpercent));
            }
            if (_poison > 0)
            {
                _poison = (ushort)(_poison * OwnerHealed.GetSkillPower(MOBA.EElemental.Poison));
                owner.ApplyHeal(owner, (ushort)(_poison * _healpercent));
            }
            if (_Hdarkness > 0)
            {
                _Hdarkness = (ushort)(_Hdarkness * OwnerHealed.GetSkillPower(MOBA.EElemental.Darkness));
                owner.ApplyHeal(owner, (ushort)(_Hdarkness * _healpercent));
            }
            if (_arcane > 0)
            {
                _arcane = (ushort)(_arcane * OwnerHealed.GetSkillPower(MOBA.EElemental.Arcane));
                owner.ApplyHeal(owner, (ushort)(_arcane * _healpercent));
            }
            if (_light > 0)
            {
                _light = (ushort)(_light * OwnerHealed.GetSkillPower(MOBA.EElemental.Light));
                owner.ApplyHeal(owner, (ushort)(_light * _healpercent));
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncHealPercentData(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }
    /// <summary>
    /// Makes the caster start a sub-skill on the Target UDID, with "SubSkill" written as
    /// "id-level": "205-2" gives ID 205 at level 2. A missing caster or target ends this skill at
    /// once through End.
    /// </summary>
    private void FuncActiveSkill(Dictionary<string, string> obj)
    {
        try
        {
            CCharacter caster = null;
            CCharacter target = null;
            m_strExceptionAction = "Caster";
            ushort _udid_caster = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "Target";
            ushort _udid_target = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "SubSkill";
            string subSkill = obj[m_strExceptionAction].ToString();

            caster = CEntityManager.Instance.FindEntityByUDID(_udid_caster) as CCharacter;
            target = CEntityManager.Instance.FindEntityByUDID(_udid_target) as CCharacter;

            if (caster == null)
            {
                Debug.LogWarning("[CSkillController] FunActiveSkill(). Caster is null.");
                SetState(MOBA.ESkillControllerState.End);
                return;
            }
            if (target == null)
            {
                Debug.LogWarning("[CSkillController] FunActiveSkill(). Target is null.");
                SetState(MOBA.ESkillControllerState.End);
                return;
            }

            m_strExceptionAction = "ActiveSubSkill";
            string[] data = subSkill.Split('-');
            int _skill_id = int.Parse(data[0]);
            int _skill_level = int.Parse(data[1]);

            caster.ActiveSubSkill(_skill_id, _skill_level, _udid_target, null);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncActiveSkill(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Calls RemoveNonePassiveBuffs on the "udid" character; a UDID naming another entity type
    /// throws into the catch through the direct cast.
    /// </summary>
    private void FuncRemoveNonePassiveBuffs(Dictionary<string, string> obj)
    {
        try
        {
            m_strExceptionAction = "udid";
            ushort _udid = ushort.Parse(obj[m_strExceptionAction]);
            CCharacter owner = (CCharacter)CEntityManager.Instance.FindEntityByUDID(_udid);
            owner.RemoveNonePassiveBuffs();
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncRemoveNonePassiveBuffs(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Sets a new scan interval and restarts the countdown at once, so the next scan comes one new
    /// interval later; the value lasts until RefreshData restores the default.
    /// </summary>
    private void FuncSetRefreshTime(Dictionary<string, string> obj)
    {
        try
        {
            m_strExceptionAction = "value";
            float timeInterval = float.Parse(obj[m_strExceptionAction].ToString());

            m_fTimeInterval = timeInterval;
            m_pTriggerTimer.SetCountDown(m_fTimeInterval);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncSetRefreshTime(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// No try block: a missing key, bad number or unresolved "udid" throws back to the FSM caller.
    /// </summary>
    private void FuncRemoveCacheBuff(Dictionary<string, string> obj)
    {
        ushort _cacheudid = ushort.Parse(obj["cacheudid"]);
        ushort _udid = ushort.Parse(obj["udid"]);

        CCharacter owner = (CCharacter)CEntityManager.Instance.FindEntityByUDID(_udid);
        owner.ActionRemoveCacheBuff(_cacheudid);
    }

    private void FuncDebugLog(Dictionary<string, string> obj)
    {
        Debug.LogError("FuncDebugLog: " + obj["value"].ToString());
    }

    /// <summary>
    /// The hook is registered for scripts, so calling it from a script is valid even though it
    /// performs no action.
    /// </summary>
    private void FuncDebugLogSkillName(Dictionary<string, string> obj)
    {
    }

    /// <summary>
    /// Gives the script a repeating pulse: the first call creates the timer and starts it with
    /// "time"; on each later call, once the timer reports done, the flag is set to 1 and the
    /// countdown restarts with the time passed in this call, otherwise the flag is 0. UpdateTimer
    /// advances the timer between calls.
    /// </summary>
    private void FuncSetWaitTime(Dictionary<string, string> obj)
    {
        try
        {
            m_strExceptionAction = "time";
            float _time = float.Parse(obj[m_strExceptionAction]);

            if (m_pWaitTime == null)
            {
                m_pWaitTime = new JTimer();
                m_pWaitTime.SetCountDown(_time);
            }
            if (m_pWaitTime.IsDone())
            {
                m_isWaitTimeComplete = true;
                m_pWaitTime.SetCountDown(_time);
            }
            else
            {
                m_isWaitTimeComplete = false;
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncSetWaitTime(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Each call restarts the timeout from the new value, so calling it again pushes the Exit
    /// further away.
    /// </summary>
    private void FuncTimeOut(Dictionary<string, string> obj)
    {
        try
        {
            m_strExceptionAction = "timeout";
            float _timeout = float.Parse(obj[m_strExceptionAction]);
            if (m_pTimerTimeout == null)
            {
                m_pTimerTimeout = new JTimer();
            }
            m_pTimerTimeout.SetCountDown(_timeout);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncTimeOut(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Jumps straight to End, skipping Exit and Destroy, so no OnExit script runs and ResetSkill is
    /// not called for this cast.
    /// </summary>
    private void FuncDestroy(Dictionary<string, string> obj)
    {
        SetState(MOBA.ESkillControllerState.End);
    }

    /// <summary>
    /// Adds buff "id" to the "udid" character, passing every script parameter along as a string in
    /// an object dictionary for ActionAddBuff; an unresolved UDID returns silently.
    /// </summary>
    private void FuncAddBuff(Dictionary<string, string> obj)
    {
        try
        {
            CCharacter Buffed_character = null;

            m_strExceptionAction = "udid";
            ushort _udid = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "id";
            ushort _id = ushort.Parse(obj[m_strExceptionAction]);

            Buffed_character = (CCharacter)CEntityManager.Instance.FindEntityByUDID(_udid);
            if (Buffed_character == null)
            {
                return;
            }

            Dictionary<string, object> buff_data = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> pair in obj)
            {
                buff_data.Add(pair.Key, pair.Value);
            }

            Buffed_character.ActionAddBuff(_id, buff_data);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncAddBuff(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Adds buff "id" to every character a scan finds around the skill's own position; one
    /// buff_data dictionary is built and the same instance is handed to every target.
    /// </summary>
    private void FuncAddBuffAOE(Dictionary<string, string> obj)
    {
        try
        {
            m_strExceptionAction = "range";
            ushort _range = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "scanmode";
            ushort _scanmode = ushort.Parse(obj[m_strExceptionAction]);
            m_strExceptionAction = "id";
            ushort _id = ushort.Parse(obj[m_strExceptionAction]);

            Dictionary<string, object> buff_data = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> pair in obj)
            {
                buff_data.Add(pair.Key, pair.Value);
            }

            List<CCharacter> target_list = new List<CCharacter>();
            CGameUtility.FindTargetAOE(m_pSkill, target_list, null, m_pSkill.GetPosition(), (MOBA.EScanMode)_scanmode, _range, 0);

            for (int i = 0; i < target_list.Count; i++)
            {
                target_list[i].ActionAddBuff(_id, buff_data);
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncAddBuffAOE(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Adds buff "id" to every character found around the "target" entity's position, scanning as
    /// the "attacker" entity; keys here are lower case, unlike the damage and buff handlers above.
    /// </summary>
    private void FuncAddBuffAOEAtTarget(Dictionary<string, string> obj)
    {
        try
        {
            CEntity Attack;
            CEntity Buffed_character;

            m_strExceptionAction = "attacker";
            ushort _udid_attacker = ushort.Parse(obj["attacker"]);
            m_strExceptionAction = "target";
            ushort _udid_target = ushort.Parse(obj["target"]);
            m_strExceptionAction = "id";
            ushort _id = ushort.Parse(obj["id"]);
            m_strExceptionAction = "range";
            ushort _range = ushort.Parse(obj["range"]);
            m_strExceptionAction = "scanmode";
            ushort _scanmode = ushort.Parse(obj["scanmode"]);

            Attack = CEntityManager.Instance.FindEntityByUDID(_udid_attacker);
            Buffed_character = CEntityManager.Instance.FindEntityByUDID(_udid_target);

            Dictionary<string, object> buff_data = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> pair in obj)
            {
                buff_data.Add(pair.Key, pair.Value);
            }

            List<CCharacter> target_list = new List<CCharacter>();
            CGameUtility.FindTargetAOE(Attack, target_list, null, Buffed_character.GetPosition(), (MOBA.EScanMode)_scanmode, _range, 0);

            for (int i = 0; i < target_list.Count; i++)
            {
                target_list[i].ActionAddBuff(_id, buff_data);
            }
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncAddBuffAOEAtTarget(). SkillID: " 
                + (GetEntity() as CSkill).GetSkillID() + ". " + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Spawns an extra projectile beside the skill's target, shifted sideways by "distance" from
    /// the owner-to-target line and snapped to the nearest pathfinding node; with no target it
    /// returns quietly.
    /// </summary>
    private void FuncSpawnSubProjectileHorizontal(Dictionary<string, string> obj)
    {
        try
        {
            m_strExceptionAction = "idprojectile";
            ushort _idprojectile = ushort.Parse(obj[m_strExceptionAction].ToString());
            m_strExceptionAction = "distance";
            float distance = float.Parse(obj[m_strExceptionAction].ToString());

            if (m_pTarget == null)
            {
                return;
            }

            // Owner (0,0,0), target (0,0,6) and distance 2 give (0,0,2), turned to (2,0,0), so the
            // spawn point is (2,0,6) before snapping.
            Vector3 temp_pos = m_pTarget.GetPosition() - m_pOwner.GetPosition();
            temp_pos = temp_pos.normalized * distance;
            Vector3 offset;
            offset.y = temp_pos.y;
            offset.x = temp_pos.z;
            offset.z = -temp_pos.x;
            offset += m_pTarget.GetPosition();
            offset = PathFindSystem.Instance.GetClosestNode(offset, true, -1).Position;

            CProjectile projectile = CPoolerProjectile.Instance.SpawnProjectile(_idprojectile, m_pOwner.UDID, offset,
                0, 0, 0, 0, 0, 0, 0, 0, MOBA.EHitType.Normal);
            if (m_lsSubProjectile == null)
            {
                m_lsSubProjectile = new List<CProjectile>();
            }
            // Sub-projectiles are only listed here, not stored in m_pProjectile, so their
            // lifecycle never ends the skill.
            m_lsSubProjectile.Add(projectile);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncSpawnSubProjectileHorizontal(). SkillID: " + (GetEntity() as CSkill).GetSkillID() 
                + ". " + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    private void FuncAttachSkillToCharacter(Dictionary<string, string> obj)
    {
        // Takes effect only while no main projectile exists, because UpdateTransform checks the
        // projectile first.
        m_isAttachCharacter = true;
    }

    private void FuncDettachSkillToCharacter(Dictionary<string, string> obj)
    {
        m_isAttachCharacter = false;
    }

    /// <summary>
    /// Moves the skill "offset" units along its own forward axis, which RefreshData set to the
    /// owner's facing: facing +x with offset 5 moves it 5 units along +x. The value is a ushort, so
    /// the move can only go forward.
    /// </summary>
    private void FuncSetPositionOffset(Dictionary<string, string> obj)
    {
        try
        {
            m_strExceptionAction = "offset";
            ushort _offset = ushort.Parse(obj[m_strExceptionAction]);
            Transform skill_transform = this.transform;
            skill_transform.Translate(Vector3.forward * _offset);
            SkillPosition = skill_transform.position;
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncSetPositionOffset(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Sets the owner's animation state from the number cast to EAnimState, passing -1 as the
    /// second argument to SetAnimState.
    /// </summary>
    private void FuncSetAnimState(Dictionary<string, string> obj)
    {
        try
        {
            m_strExceptionAction = "animstate";
            ushort _animstate = ushort.Parse(obj[m_strExceptionAction]);
            CCharacter character = m_pOwner;
            character.UnityGameObject.GetComponent<CCharacterController>().SetAnimState((MOBA.EAnimState)_animstate, -1f);
        }
        catch (Exception)
        {
            Debug.LogError("[CSkillController] FuncSetAnimState(). SkillID: " + (GetEntity() as CSkill).GetSkillID() + ". "
                + m_strExceptionAction + ": " + (obj.ContainsKey(m_strExceptionAction) ? obj[m_strExceptionAction] : string.Empty));
        }
    }

    /// <summary>
    /// Only empties the tracking list; since the list is created lazily, null means no
    /// sub-projectile was spawned in this controller's lifetime.
    /// </summary>
    private void ClearSubProjectile()
    {
        if (m_lsSubProjectile == null)
        {
            return;
        }

        m_lsSubProjectile.Clear();
    }

    #endregion

    public void EnableAnimator(bool val)
    {
    }
}
