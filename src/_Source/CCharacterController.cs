/*
 * Runs one character's behaviour on each fixed tick. Init builds the FSM, the radar component, the
 * collider, a kinematic rigidbody and the helper components, then registers the controller with
 * the match manager, and LoadData then loads the FSM definition. Each ManualFixupdate advances the
 * radar, the FSM and the obstacle timer, refreshes the obstacle list for server objects, and ticks
 * the NPC controller while a match is playing. Animation events are resolved by name through
 * GetAnimationCallback; the returned handlers take no arguments and read their parameters from the
 * shared CJobScheduler.Args string, usually split on '-', to deal damage, spawn projectiles,
 * particles and line renderers, activate skills and play sounds. The internal Is* predicates act
 * as FSM checks, and several of them clear or reset the entity's target as a side effect.
 * SetEntity must run before Init, because Init casts the stored entity to CCharacter and reads its
 * team.
 */
using UnityEngine;
using MOBA;
using JCore;
using System;
using System.Collections.Generic;


/// <summary>
/// CCharacterController Controller 
/// </summary> 
public class CCharacterController : MonoBehaviour, IMobaFixupdate, JUnityControllerInterface, IFSMEditorInterface
{
	#region C Sharp Delegate
    /// <summary>
    /// Event names resolved by GetAnimationCallback; a name that matches none of these strings gets
    /// no handler.
    /// </summary>
    private const string CONST_OnLockRotate = "LockRotate";
    private const string CONST_OnUnLockRotate = "UnLockRotate";
    private const string CONST_OnLockBreakAnim = "LockBreakAnim";
    private const string CONST_OnUnLockBreakAnim = "UnLockBreakAnim";
    private const string CONST_OnAttack = "OnAttack";
    private const string CONST_OnPlaySkillActive = "OnPlaySkillActive";
    private const string CONST_OnPlaySkillPassive = "OnPlaySkillPassive";
    private const string CONST_OnAttackAnimationComplete = "OnAttackAnimationComplete";
    private const string CONST_SpawnParticle = "SpawnParticle";
    private const string CONST_SpawnParticleTarget = "SpawnParticleTarget";
    private const string CONST_UnspawnParticle = "UnspawnParticle";
    private const string CONST_UnspawnParticleImmediate = "UnspawnParticleImmediate";
    private const string CONST_OnSkillAnimationComplete = "OnSkillAnimationComplete";
    private const string CONST_SpawnLineRenderer = "SpawnLineRenderer";
    private const string CONST_SpawnParticleNormal = "SpawnParticleNormal";
    private const string CONST_OnClearAnimationEvent = "OnClearAnimationEvent";
    private const string CONST_PlaySFX = "PlaySFX";
    private const string CONST_PlayVoice = "PlayVoice";
    private const string CONST_OnAttackOrSkillOnSlowTarget = "OnAttackOrSkillOnSlowTarget";


    /// <summary>
    /// Maps an animation event name to its parameterless handler, so parameters must already be in
    /// CJobScheduler.Args when the delegate is invoked; an unknown name returns null, which the
    /// caller has to check before invoking.
    /// </summary>
    public Action GetAnimationCallback(string name)
    {
        switch (name)
        {
            case    CONST_OnLockRotate:
                return LockRotate ;
            case    CONST_OnUnLockRotate:
                return UnLockRotate ;
            case    CONST_OnLockBreakAnim:
                return LockBreakAnim ;
            case    CONST_OnUnLockBreakAnim:
                return UnLockBreakAnim ;
            case    CONST_OnAttack:
                return OnAttack ;
            case    CONST_OnPlaySkillActive:
                return OnPlaySkillActive ;
            case    CONST_OnPlaySkillPassive:
                return OnPlaySkillPassive ;
            case    CONST_OnAttackAnimationComplete:
                return OnAttackAnimationComplete ;
            case    CONST_SpawnParticle:
                return SpawnParticle ;
            case    CONST_SpawnParticleTarget:
                return SpawnParticleTarget ;
            case    CONST_UnspawnParticle:
                return UnspawnParticle ;
            case    CONST_UnspawnParticleImmediate:
                return UnspawnParticleImmediate ;
            case    CONST_OnSkillAnimationComplete:
                return OnSkillAnimationComplete ;
            case    CONST_SpawnLineRenderer:
                return SpawnLineRenderer ;
            case    CONST_SpawnParticleNormal:
                return SpawnParticleNormal ;
            case    CONST_OnClearAnimationEvent:
                return OnClearAnimationEvent ;
            case    CONST_PlaySFX:
                return PlaySFX ;
            case    CONST_PlayVoice:
                return PlayVoice ;
            case    CONST_OnAttackOrSkillOnSlowTarget:
                return OnAttackOrSkillOnSlowTarget ;
            default:
                return null ;
        }
    }

    /// <summary>
    /// Args has the form "hitType-skillIndex"; for example "Normal-2" activates skill index 2
    /// against a slowed target, and otherwise attacks with hit type Normal.
    /// </summary>
    public void OnAttackOrSkillOnSlowTarget()
    {
        string[] args = CJobScheduler.Args.Split('-');

        // The `as` cast yields null for a missing target or one that is not a CCharacter, and both
        // cases end the handler with no effect.
        CCharacter target = m_pCharEntity.GetTargetEntity() as CCharacter;
        if (target == null)
            return;

        if( target.IsSlow() )
            m_pCharEntity.ActiveSkillIndex(int.Parse(args[1]));
        else
        {
            // Args is cut down to the hit type alone before OnAttack runs, because OnAttack reads
            // args[1] as projectile speed and args[2] as particle id; left in place, the skill
            // index would be parsed as a speed for ranged characters.
            CJobScheduler.Args = args[0];
            OnAttack();
        }
    }

    /// <summary>
    /// Rotation and break-anim locks are plain flag toggles driven by animation events; the flags
    /// are read back through isRotate, CanBreakAnim and IsBreakAnim.
    /// </summary>
    public void LockRotate()
    {
        this.m_isRotate = false;
    }

    public void UnLockRotate()
    {
        this.m_isRotate = true;
    }

    public void LockBreakAnim()
    {
        this.m_CanBreakAnim = false;
    }

    public void UnLockBreakAnim()
    {
        this.m_CanBreakAnim = true;
    }

    /// <summary>
    /// Args has the form "hitType[-speed[-particleId]]", where the speed and particle parts are
    /// read only for ranged characters.
    /// </summary>
    public void OnAttack()
    {

        string[] args = CJobScheduler.Args.Split('-');

        // Text that matches no hit type keeps Normal; the comparisons are exact and case-sensitive
        // against the enum names.
        EHitType hitType = EHitType.Normal;

        if (args[0] == EHitType.None.ToString())
        {
            hitType = EHitType.None;
        }
        else if (args[0] == EHitType.Normal.ToString())
        {
            hitType = EHitType.Normal;
        }
        else if (args[0] == EHitType.Combo.ToString())
        {
            hitType = EHitType.Combo;
        }
        else if (args[0] == EHitType.Skill.ToString())
        {
            hitType = EHitType.Skill;
        }
        else if (args[0] == EHitType.AoeNormal.ToString())
        {
            hitType = EHitType.AoeNormal;
        }
        else if (args[0] == EHitType.AoeCombol.ToString())
        {
            hitType = EHitType.AoeCombol;
        }
        else if (args[0] == EHitType.AoeSkill.ToString())
        {
            hitType = EHitType.AoeSkill;
        }

        // Returns before any damage is rolled when there is no CCharacter target, so no audio
        // event fires either.
        CCharacter target = m_pCharEntity.GetTargetEntity() as CCharacter;
        if (target == null)
            return;

        CCharacterData data = m_pCharEntity.GetCharacterData();

        // Critical and pierce chances are rolled once per call and shared by the AOE and
        // single-target paths; stun is always 0 here, and the projectile call receives none of
        // these rolls.
        byte critical = CGameUtility.LogicalRandomChance(data.GetChanceCritical());
        byte stun = 0;
        byte pierceShield = CGameUtility.LogicalRandomChance(data.GetChancePierceShield());
        byte pierceResistance = CGameUtility.LogicalRandomChance(data.GetChancePierceResistance());

        // Ranged characters always fire a projectile whatever the hit type, including the Aoe
        // types; only melee characters reach the AOE and single-target branches.
        if (Data.GetCharacterAttackType() == ECharacterAttackType.Range)
        {
            EntityProjectile entProjectile = JParticleUtility.GetEntityProjectile(Data.GetID());
            if (entProjectile == null)
            {
                // With no projectile mapping for this character id, the attack is dropped after
                // logging and no audio event fires.
                Debug.LogError("[EnittyProjectile] Missing mapping for " + Data._ID );
                return;
            }

            // The default particle comes from the projectile mapping and the default speed is 2.
            ushort particleNormal1 = (ushort)JParticleUtility.GetEntityProjectile(Data.GetID()).normal;
            ushort speed = 2;

            // For example, Args "Normal-5-12" fires particle 12 at speed 5, while "Normal" keeps
            // speed 2 and the mapped particle.
            if (args.Length >= 3)
            {
                particleNormal1 = ushort.Parse(args[2]);
            }

            if (args.Length >= 2)
            {
                speed = ushort.Parse(args[1]);
            }


            // Each elemental damage value is rolled separately through LogicalRandomDamage and
            // travels with the projectile together with the hit type and speed.
            CPoolerProjectile.Instance.SpawnProjectile
            (
                particleNormal1, m_pCharEntity.UDID, target.UDID,
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Physical),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Fire),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Ice),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Lightning),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Poison),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Darkness),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Arcane),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Light),
                hitType,
                speed
            );
        }
        else if (hitType == EHitType.AoeNormal || hitType == EHitType.AoeCombol || hitType == EHitType.AoeSkill)
        {
            // The AOE is centred on the target's current position, uses the character's AoeRange,
            // and scans all living enemies rather than hitting only the chosen target.
            ushort range = this.Data.GetAoeRange();
            EScanMode eEnemyScanMode = EScanMode.AllEnemyAlive;
            Vector3 vTargetPos = target.GetPosition();

            CGameUtility.ApplyDamageAOE
            (
                this.m_pCharEntity, null, vTargetPos, eEnemyScanMode, range,
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Physical),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Fire),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Ice),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Lightning),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Poison),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Darkness),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Arcane),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Light),
                critical, stun, pierceShield, pierceResistance, hitType, string.Empty, string.Empty
            );
        }
        else if (hitType == EHitType.None || hitType == EHitType.Normal || hitType == EHitType.Combo || hitType == EHitType.Skill )
        {
            // Single-target hit on the chosen target, with each elemental damage rolled
            // independently in the same order as the AOE path.
            CGameUtility.ApplyDamage
            (
                this.m_pCharEntity, target,
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Physical),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Fire),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Ice),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Lightning),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Poison),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Darkness),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Arcane),
                CGameUtility.LogicalRandomDamage(m_pCharEntity, EElemental.Light),
                critical, stun, pierceShield, pierceResistance, hitType, string.Empty, string.Empty
            );
        }
        else
        {
            Debug.Log("[CCharacterController] OnAttack(). This case not set. HitType: " + hitType );
        }

        // Runs after every branch that returns no earlier, keyed by the attacker's name.
        CAudioManager.Instance.InvokeAudioEvent("HeroAttack", this.m_pCharEntity.Name);
    }
  
    /// <summary>
    /// Always activates skill index 0 and ignores Args.
    /// </summary>
    public void OnPlaySkillActive()
    {
        int nSkilIndextID = 0;
        m_pCharEntity.ActiveSkillIndex(nSkilIndextID);
    }

    public void OnPlaySkillPassive()
    {
        // Args is a bare integer here, not a '-' list; for example "3" activates skill index 3,
        // and non-numeric text makes int.Parse throw.
        string args = CJobScheduler.Args;
        int SkillIndex = int.Parse(args);
        // Call Active skill passive
        m_pCharEntity.ActiveSkillIndex(SkillIndex);
    }

    public void OnAttackAnimationComplete()
    {
        // Goes through SetAnimState, so the switch back to Idle is skipped while the entity
        // reports IsSetAnim.
        this.SetAnimState(EAnimState.Idle);
    }


    /// <summary>
    /// Args has the form "key-delay-exitState", for example "fx-100-Idle"; the exit state is parsed
    /// case-insensitively.
    /// </summary>
    public void SpawnParticle()
    {
        string[] args = CJobScheduler.Args.Split('-');

        string key = args[0];

        int delay = int.Parse(args[1]);

        EAnimState exitState = (EAnimState)(System.Enum.Parse(typeof(EAnimState), args[2], true));

        var go = CPoolerManager.Instance.UseParticle(m_pCharEntity, key, delay);

        // The particle is filed under its exit state so that ExitState returns it to the pool; the
        // state must be one that InitEventParams registered, or the dictionary indexer throws
        // KeyNotFoundException.
        AddParticle(exitState, go);

        m_pCharEntity.AddParticleGameobject( go );
    }

    /// <summary>
    /// Same "key-delay" format as SpawnParticle, but the particle is neither filed under an exit
    /// state nor recorded on the entity.
    /// </summary>
    public void SpawnParticleNormal()
    {
        string[] args = CJobScheduler.Args.Split('-');

        string key = args[0];

        int delay = int.Parse(args[1]);

        var go = CPoolerManager.Instance.UseParticle(m_pCharEntity, key, delay);
    }

    /// <summary>
    /// Plays the particle on the current target instead of on this character; with no target,
    /// nothing spawns.
    /// </summary>
    public void SpawnParticleTarget()
    {
        string[] args = CJobScheduler.Args.Split('-');

        string key = args[0];

        int delay = int.Parse(args[1]);

        CCharacter entity = (CCharacter) m_pCharEntity.GetTargetEntity();

        if( entity == null )
        {
            return ; 
        }

        var go = CPoolerManager.Instance.UseParticle(entity, key, delay);
    }

    /// <summary>
    /// Nono For Testing ! Use ExitState instead !
    /// </summary>
    public void UnspawnParticle()
    {
        // Args carries two ushort values that select the particle on the entity; the object is
        // returned to the pool first and then removed from the entity's record.
        string[] args = CJobScheduler.Args.Split('-');
       
        var go = m_pCharEntity.GetParticleGameobject(ushort.Parse(args[0]), ushort.Parse(args[1]));
        CPoolerManager.Instance.ReturnParticle( go );

        m_pCharEntity.RemoveParticleGameobject(go);
    }

    /// <summary>
    /// Same lookup as UnspawnParticle, but it uses the pooler's immediate return.
    /// </summary>
    public void UnspawnParticleImmediate()
    {
        string[] args = CJobScheduler.Args.Split('-');

        var go = m_pCharEntity.GetParticleGameobject(ushort.Parse(args[0]), ushort.Parse(args[1]));
        CPoolerManager.Instance.ReturnParticleImmediate( go );

        m_pCharEntity.RemoveParticleGameobject(go);
    }

    public void OnSkillAnimationComplete()
    {
        // With the skill type back at NULL, IsOnPlaySkill returns false and IsCancelSkill returns
        // true.
        m_pCharEntity.SetSkillType(ESkillSlotType.NULL);

    }

    public void SpawnLineRenderer()
    {

        // Args has the form "name-lifetime-dummyType", for example "beam-1.5-3": a line from dummy
        // 3 to the target lasting 1.5, with the name passed on to the pooler as args[0].
        string[] args = CJobScheduler.Args.Split('-');

        // The dummy type is parsed as a ushort and then truncated to a byte before it becomes an
        // EDummyType.
        EDummyType eDummyType = (EDummyType)((byte)(ushort.Parse(args[2])));

        float fLifeTime = float.Parse(args[1]);
        
        CEntity target = this.m_pCharEntity.GetTargetEntity();
        if (target == null)
            return;

        // The line runs from the dummy transform on this character's own DummyMapping to the
        // target's root transform.
        var go = CPoolerManager.Instance.UseLineRenderer( m_pCharEntity.CharController.DummyMapping.GetDummy( eDummyType ).transform , target.UnityGameObject.transform , args[0] , fLifeTime );
        if (go != null)
        {
            CPoolerObjectLineRenderer lineRenderer = go.GetComponent<CPoolerObjectLineRenderer>();
            if (lineRenderer != null)
            {
                // A replay record is written only when the pooled object carries a
                // CPoolerObjectLineRenderer, and it reuses that component's UDID.
                CReplayManager.Instance.OnSpawnLineRendererDummyToDummy(m_pCharEntity.UDID, (byte)eDummyType, target.UDID, 255, args[0], fLifeTime, lineRenderer.UDID);                
            }
        }
    }

    public void OnClearAnimationEvent()
    {
        // Looks up the event controller lazily, so clearing works even if the field was never set;
        // with no component present the call does nothing.
        if (m_pAnimEventController == null)
        {
            m_pAnimEventController = this.GetComponent<CAnimEventController>();
        }

        if (m_pAnimEventController == null)
        {
            return;
        }
        else
        {
            m_pAnimEventController.ClearEvents();
        }
    }

    private void PlaySFX()
    {
        // The SFX folder is named after the model name's first '_' token; for example model
        // "hero_a" gives the base path plus "hero/", and Args names the clip.
        String[] tokens = m_pCharEntity.GetCharacterData()._Model.Split('_');
        CAudioManager.Instance.PlaySFX3D(CDataManager.SFX_HERO_BASE_PATH + tokens[0] + "/", CJobScheduler.Args, this.transform.position, false);

    }

    private void PlayVoice()
    {
        // Unlike PlaySFX, the voice folder uses the full model name without splitting it.
        string tokens = m_pCharEntity.GetCharacterData()._Model;
        CAudioManager.Instance.PlayVoice3D(CDataManager.SFX_HERO_BASE_PATH + tokens + "/", CJobScheduler.Args, this.transform.position, false);

    }


    /// <summary>
    /// Particles spawned by SpawnParticle, grouped by the animation state whose exit should return
    /// them to the pool.
    /// </summary>
    private Dictionary<EAnimState, System.Collections.Generic.List<GameObject>> dicExitState =
        new Dictionary<EAnimState,List<GameObject>>();
    /// <summary>
    /// Called once from Init; calling it again throws, because Dictionary.Add rejects keys that
    /// already exist.
    /// </summary>
    private void InitEventParams()
    {
        dicExitState.Add(EAnimState._AirDrag, new List<GameObject>());
        dicExitState.Add(EAnimState._AirDragStart, new List<GameObject>());
        dicExitState.Add(EAnimState._AirDragWall, new List<GameObject>());
        dicExitState.Add(EAnimState._AirDragEnd, new List<GameObject>());
        dicExitState.Add(EAnimState.ComboAttack, new List<GameObject>());
        dicExitState.Add(EAnimState.Die, new List<GameObject>());
        dicExitState.Add(EAnimState.Initial, new List<GameObject>());
        dicExitState.Add(EAnimState.Idle, new List<GameObject>());
        dicExitState.Add(EAnimState.NormalAttack_1, new List<GameObject>());
        dicExitState.Add(EAnimState.NormalAttack_2, new List<GameObject>());
        dicExitState.Add(EAnimState.PickedUp, new List<GameObject>());
        dicExitState.Add(EAnimState.Run, new List<GameObject>());
        dicExitState.Add(EAnimState.Stun, new List<GameObject>());
        dicExitState.Add(EAnimState.SuperAttack, new List<GameObject>());
        dicExitState.Add(EAnimState.Throw, new List<GameObject>());
    }

    private void AddParticle(EAnimState animState, GameObject go)
    {
        // Throws for any state missing from the fixed set registered in InitEventParams.
        dicExitState[animState].Add(go);
    }

    /// <summary>
    /// Returns every particle filed under the state to the pool immediately, then empties the list
    /// so that the same objects are not returned twice; states without an entry are ignored.
    /// </summary>
    public void ExitState(EAnimState animState)
    {
        List<GameObject> animExitState;
        if (!dicExitState.TryGetValue(animState, out animExitState)) return;
        for (int i = 0; i < animExitState.Count;i++ )
        {
            CPoolerManager.Instance.ReturnParticleImmediate( animExitState[i]);
        }
        animExitState.Clear();
    }


	#endregion

    protected bool m_isRotate = true;

    /**
    * @brief When UnitCharacter Play last frame Attack animation it will finished attacking
    */
    protected bool m_CanBreakAnim = true;


    /** 
    * @var Very temp value to get target entity
    */
    private CEntity m_pEntityTMP;

    /** 
    * @var To used to stop at last waypoint 
    */
    private bool m_DoReachTargetWP = false;

    /** 
    * @var Entity that use this controller
    */
    protected CEntity m_pEntity;

    /** 
    * @var Character Entity.
    */
    protected CCharacter m_pCharEntity;

    /** 
    * @var Character finite state machine
    */
    protected CCharacterFSM m_pCharFSMBehavior;
    
    /** 
    * @var Main finite state machine
    */
    protected CFSMSystem m_pFSMSystem;

    /** 
    * @var Collision detection capsule
    */
    protected CapsuleCollider m_pCollider;

    /** 
    * @var Animator Component
    */
    protected Animator m_pAnimator;

    /** 
    * @var Entity Manager
    */
    protected CEntityManager m_pEntityManager;

    /** 
    * @var Data Manager
    */
    protected CDataManager m_pDataManager;

    /** 
    * @var All entities around character in both team
    */
    protected CRadaComponent m_pRadaComponent;

    /** 
    * @var Animator Event Component
    */
    protected CAnimEventController m_pAnimEventController;

    /// <summary>
    /// Created in Init through AddComponent and ticked from ManualFixupdate only while a match is
    /// playing.
    /// </summary>
    protected CNpcController m_pNpcController;

    protected CDummyMapping m_pDummyMapping;

    /// <summary>
    /// Public Accessor of NpcController
    /// </summary>
    public CNpcController NpcController
    {
        get { return m_pNpcController; }
    }

    /// <summary>
    /// Accessor for DummyMapping Controller
    /// </summary>
    public CDummyMapping DummyMapping
    {
        get { return m_pDummyMapping; }
    }

    /** 
    * @var All entities around character in both team
    */
    public CRadaComponent RadaComponent
    {
        get { return m_pRadaComponent; }
    }

    /** 
    * @var Animator Component to handle the animation of character
    */
    public Animator CharAnimator 
    {
        get { return m_pAnimator; }
    }


    /** 
    * @var Shortcut to get character data
    */
    public CCharacterData Data
    {
        // Null when the entity's data is not a CCharacterData.
        get { return m_pEntity.GetEntityData() as CCharacterData; }
    }  

    /**
     * @brief Accessor to find obstacle entity (just some type of character)
     */
    public List<CEntity> ObstacleEntity
    {
        // The same list instance is cleared and refilled by UpdateObstacleList, so a held
        // reference stays current.
        get { return m_ObstacleEntity; }
    }

    /// <summary>
    /// Memories of FSM
    /// </summary>
    public Dictionary<string, object> Memories
    {
        // Null until Init runs RegisterFunctionMap.
        get { return m_lsMemory; }
    }

    /// <summary>
    /// Whether the character has reached its target waypoint
    /// </summary>
    public bool DoReachTargetWP
    {
        get { return this.m_DoReachTargetWP; }
        set { this.m_DoReachTargetWP = value; }
    }

    /// <summary>
    /// Throttles obstacle refreshes; its countdown is 0.5 seconds, set in Init.
    /// </summary>
    private JCore.JTimer m_TimerUpdateObstacle;

    protected float m_fTimeIntervalUpdateObstacle;

    protected List<CEntity> m_ObstacleEntity;

    /// <summary>
    /// Character types that the radar query accepts when it builds the obstacle list.
    /// </summary>
    protected List<ECharacterType> m_pAllyFilter;

    /**
     * @brief State of animation
     */
    protected EAnimState m_eAnimState;

    /** 
    * @var Memories of FSM
    */
    protected Dictionary<string, object> m_lsMemory;

    protected SkinnedMeshRenderer m_pMeshRender;

    /// <summary>
    /// Get isRotate
    /// </summary>
    public bool isRotate
    {
        get { return this.m_isRotate; }
        set { this.m_isRotate = value; }
    }

    /// <summary>
    /// Get CanBreakAnim
    /// </summary>
    public bool CanBreakAnim
    {
        get { return this.m_CanBreakAnim; }
        set { this.m_CanBreakAnim = value; }
    }

    /// <summary>
    /// Gets the skinned mesh renderer.
    /// </summary>
    /// <value>The skinned mesh renderer.</value>
    public SkinnedMeshRenderer MeshRender
    {
        // Searches this object first and then its children; a result is cached once found, but
        // while none exists the search repeats on every access.
        get 
        {
            if (m_pMeshRender == null)
            {
                m_pMeshRender = this.gameObject.GetComponent<SkinnedMeshRenderer>();
            }

            if (m_pMeshRender == null)
            {
                m_pMeshRender = this.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            }
            
            return m_pMeshRender;
            
            }
    }

    /**
 * @brief Event Params
 */
    private EElemental[] m_plsElemental = new EElemental[]
    {
        EElemental.Physical,EElemental.Fire,EElemental.Ice,EElemental.Lightning,EElemental.Poison,EElemental.Darkness,EElemental.Arcane,EElemental.Light  
    };

    /// <summary>
    /// Initia;ize Character controller
    /// </summary>
    public void Init()
    {
        m_pEntityManager = CEntityManager.Instance;
        m_pDataManager = CDataManager.Instance;
        // Throws InvalidCastException unless SetEntity stored a CCharacter; a null entity passes
        // the cast but fails later at the Team read.
        m_pCharEntity = (CCharacter)m_pEntity;

        // Create new controller and finite state machine
        m_pCharFSMBehavior = new CCharacterFSM(this);
        m_pRadaComponent = new CRadaComponent(this.gameObject);
        // The same CCharacterFSM instance is passed as both constructor arguments.
        m_pFSMSystem = new CFSMSystem(m_pCharFSMBehavior, m_pCharFSMBehavior);

        m_pAllyFilter  = new List<ECharacterType>();
        m_ObstacleEntity = new List<CEntity>();

        m_TimerUpdateObstacle = new JTimer();
        m_fTimeIntervalUpdateObstacle = 0.5f;

        m_pAnimator = gameObject.GetComponent<Animator>();
        // AddComponent always adds new components, so a second call to Init would stack duplicate
        // colliders, event controllers, NPC controllers and dummy mappings.
        m_pCollider = gameObject.AddComponent<CapsuleCollider>();

        m_pAnimEventController = gameObject.AddComponent<CAnimEventController>();

        m_pNpcController        = gameObject.AddComponent<CNpcController>();
        
        m_pDummyMapping = gameObject.AddComponent<CDummyMapping>();
        
        // The first obstacle refresh waits one full interval after Init.
        m_TimerUpdateObstacle.SetCountDown(m_fTimeIntervalUpdateObstacle);

        m_pAllyFilter.Add(ECharacterType.NpcBuilding);
        m_pAllyFilter.Add(ECharacterType .NpcCreep);
        m_pAllyFilter.Add(ECharacterType.Hero);
        m_pAllyFilter.Add(ECharacterType.Object);

        m_pRadaComponent.DetectedRange = 1000;
        // The radar scans relative to this entity's team and is set to consider all living
        // entities.
        m_pRadaComponent.CurrentTeam = m_pEntity.Team;


        m_pRadaComponent.ScanMode = EScanMode.AllAlive;
        m_pRadaComponent.QueryMode = EScanMode.AllAlive;

        RegisterFunctionMap();

        // Heroes get a wider capsule (radius 1.5) than other characters (radius 0.5); both have
        // zero height and are centred on the pivot.
        if (m_pEntity.IsHero())
        {
            m_pCollider.center = new Vector3(0, 0.0f, 0);
            m_pCollider.radius = 1.5f;
            m_pCollider.height = 0.0f;
        }
        else
        {
            m_pCollider.center = new Vector3(0, 0.0f, 0);
            m_pCollider.radius = 0.5f;  
            m_pCollider.height = 0.0f;
        }

        this.gameObject.layer = LayerMask.NameToLayer("character");

        // Kinematic, so physics does not move the character and its position is driven by code.
        Rigidbody rig = this.gameObject.AddComponent<Rigidbody>();
        rig.isKinematic = true;

        // Registered with the match manager before the exit-state table is built; OnInitComplete
        // runs last, so an override sees a fully set-up controller.
        CMatchManager.Instance.AddController(this);

        InitEventParams();

        OnInitComplete();
    }

    /// <summary>
    /// Hook for subclasses, called at the very end of Init.
    /// </summary>
    protected virtual void  OnInitComplete()
    { }

    /**
     * @brief Function initial param
     */
    public void InitPassiveSkill(int start = 0)
    {
        // start lets a caller skip earlier slots; for example slots [active skill, passive skill,
        // null] with start 0 activate only slot 1, using its skill id and level.
        List<CSkillComponentData> lsSkillData = m_pCharEntity.SkillComponentDataList;
        for (int i = start; i < lsSkillData.Count; i++)
        {
            if (lsSkillData[i] == null)
                continue;

            if (!m_pCharEntity.IsSkillActive(i))
                continue;
            
            if (lsSkillData[i].SkillType != ESkillSlotType.PASSIVE)
                continue;

            int iSkillID = (int)lsSkillData[i].SkillID;
            int iSkillLevel = lsSkillData[i].GetSkillLevel();
            m_pCharEntity.ActiveSkillID(iSkillID, iSkillLevel,null);

            JLog.Log(JCore.LogType.Normal, "{0} -> Passive {1}", m_pEntity.UDID, iSkillID);

        }
    }

    private void LoadAnimationClipEvent(Animator charAnimator)
    {
        string name = this.m_pEntity.UnityGameObject.name;

        if (name.Contains("(Clone)"))
        {
            name = name.Replace("(Clone)", string.Empty);
        }
     
    }

    /// <summary>
    /// Initialize Controller
    /// </summary>
    public void LoadData()
    {
        // Needs Init first, since the FSM system and the NPC controller are created there.
        m_pFSMSystem.Load(Data.GetFSM());
        m_pNpcController.Init(this.m_pCharEntity);

    }

    /// <summary>
    /// Check activity
    /// </summary>
    public bool IsActive()
    {
        return this.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Main loop of controller
    /// </summary>
    public virtual void ManualFixupdate()
    {
        // Does nothing before SetEntity and Init, so a controller registered early is safe to
        // tick.
        if (m_pEntity == null)
        {
	        return;
        }
        
        if (m_pFSMSystem == null)
        {
           return;
        }

        // The radar updates before the FSM, so any FSM check that reads the radar on this tick
        // sees the updated scan.
        m_pRadaComponent.Update(Time.fixedDeltaTime);
        m_pFSMSystem.Update(Time.fixedDeltaTime);
        this.m_TimerUpdateObstacle.Update(Time.fixedDeltaTime);
        

        // Obstacle lists are refreshed only for server-side objects.
        if (this.m_pEntity.ServerObject)
        {
            UpdateObstacleList();
        }

        if( CMatchManager.Instance.IsPlaying() && m_pNpcController != null )
            m_pNpcController.ManualFixupdate();

        if (m_pCharEntity != null)
            m_pCharEntity.UpdateLabelDisplay(Time.fixedDeltaTime);
    
    }

    void LateUpdate()
    {

    }


    public EAnimState GetAnimState()
    {
        return m_eAnimState;
    }

    /// <summary>
    /// Set Animation state int animator
    /// </summary>
    /// <param name="state"> type of state in EAnimState enum</param>
    /// <param name="speed"> speed of Animation start from 0.0 , -1 for default speed </param>
    public void SetAnimState(EAnimState state , float speed = -1.0f)
    {
        // Writes the state unless the entity reports IsSetAnim; a state whose sbyte value is -1 is
        // always written.
        if(!m_pCharEntity.IsSetAnim() || (sbyte)state ==-1)
        {
        m_pAnimator.SetInteger("State", (int)state);
            // A speed of -1 keeps the animator's current speed; for example SetAnimState(Run,
            // 1.5f) sets State to Run and speed to 1.5, and the replay logs 1.5.
            if (speed != -1)
            {
                m_pAnimator.speed = speed;
            }
            // The replay record is written only when the state is applied, and it captures the
            // animator speed after any change.
            CReplayManager.Instance.OnPlayAnimation( m_pEntity , (sbyte)state,m_pAnimator.speed); 
        }
    }

    /// <summary>
    /// Returns 1.0 for every state.
    /// </summary>
    private float ConvertAnimSpeed(EAnimState state)
    {
        switch (state)
        {
            case EAnimState.Run :
                return 1.0f;
            case EAnimState.NormalAttack_1:
            case EAnimState.ComboAttack:
            case EAnimState.NormalAttack_2:
                return 1.0f;
            default:
                return 1.0f;
        }
    }

    public void PauseAnim()
    {
    }

    public void UnPauseAnim()
    {
    }

    /// <summary>
    /// Manual Set FSM State by StateID
    /// </summary>
    public void SetFSMState(byte val)
    {
       // Switches the FSM directly by index, without going through transition checks.
       this.m_pFSMSystem.SetStateIndex(val);
    }

    /// <summary>
    /// Register Function Callback 
    /// </summary>
    private void RegisterFunctionMap()
    {
        // Recreated on each call, starting with a single "LastTarget" entry set to null.
        m_lsMemory = new Dictionary<string, object>();

        m_lsMemory.Add("LastTarget", null);       
    }

    /// <summary>
    /// Update obstacle list.
    /// </summary>
    public void UpdateObstacleList()
    {
       // Runs at most once per timer interval, however often it is called.
       if (!m_TimerUpdateObstacle.IsDone())
       {
            return;
       }

 
       // The timer is re-armed before the query, so the next refresh comes one interval after this
       // one.
       m_TimerUpdateObstacle.SetCountDown(m_fTimeIntervalUpdateObstacle);

       m_ObstacleEntity.Clear();
       
       // Query mode is reset to AllAlive before each query, in case anything else has changed it
       // since Init.
       m_pRadaComponent.QueryMode = EScanMode.AllAlive;
       m_pRadaComponent.Query(m_ObstacleEntity, m_pAllyFilter);
    }

    /// <summary>
    /// In the editor, red marks the body radius and green the attack range around the character.
    /// </summary>
    void OnDrawGizmos()
    {
        if (this.Data == null) return;

        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, Data.GetBodyRadius());

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, Data.GetAttackRange());
    }


    /// <summary>
    /// Enables the animator.
    /// </summary>
    /// <param name="val">If set to <c>true</c> value.</param>
    public void EnableAnimator(bool val)
    {
        if (this.m_pAnimator != null)
        {
            this.m_pAnimator.enabled = val;
        }
    }

    /// <summary>
    /// Check the current animation can be broken
    /// </summary>
    /// <returns></returns>
    internal bool IsBreakAnim()
    {
        return m_CanBreakAnim;
    }

    /// <summary>
    /// Check the current FSM state name
    /// </summary>
    /// <returns></returns>
    internal bool IsState(string stateName )
    {
        // Exact, case-sensitive comparison with the current FSM state name.
        return this.GetCurrentState().StateName.Equals(stateName);
    }

    /** 
    * @brief Check Character should enter Die state
    */
    internal bool IsOnDie()
    {
        // Returns false once already in Die, so a dead character does not keep re-entering Die.
        if (this.IsState("Die"))
            return false;

        return !m_pEntity.IsAlive();
    }

    /** 
    * @brief Check Character should enter PlaySkill state
    */
    internal bool IsOnPlaySkill()
    {
        if (this.m_pEntity.IsStun())                                    // Must use IsStun() first.
            return false;

        if (IsState("PlaySkill") || IsState("Die") )
            return false;

        // With no pending skill, or an INSTANT_NOT_INTERRUPT skill, PlaySkill is not entered.
        if (m_pEntity.GetSkillType() == ESkillSlotType.NULL)
            return false;

        if( m_pEntity.GetSkillType() == ESkillSlotType.INSTANT_NOT_INTERRUPT  )
            return false;

        //Target Spell
        if (m_pEntity.IsSilent())
        {
            // Silence drops the pending skill instead of keeping it for later.
            m_pEntity.SetSkillType(ESkillSlotType.NULL) ;
            return false;
        }

        // UNIT skills also need a live target reference before PlaySkill can start.
        if(m_pEntity.GetSkillType() == ESkillSlotType.UNIT)
        {
            CEntity en = m_pEntity.GetTargetEntity();
            if( en == null ) return false;
        }

        return true;
    }
        
    /** 
    * @brief Cancel skill
    */
    internal bool IsCancelSkill()
    {
        // The skill is cancelled when none is pending, or when silence clears it here.
        if (m_pEntity.GetSkillType() == ESkillSlotType.NULL)
            return true;
        
        //Target Spell
        if (m_pEntity.IsSilent())
        {
            m_pEntity.SetSkillType(ESkillSlotType.NULL) ;
            return true;
        }

        return false;
    }

    /// <summary>
    /// To Check if m_pCharEntity is Stunned or not
    /// </summary>
    /// <returns>true if m_pCharEntity is Stunned</returns>
    internal bool IsStun()
    {
        // Returns false once already in Stun, so the state is not re-entered while it lasts;
        // IsCancelStun then reports when the stun ends.
        if (IsState("Stun"))
        {
            return false;
        }

        return m_pCharEntity.IsStun();
    }

    /// <summary>
    /// To Check if m_pCharEntity is not Stunned
    /// </summary>
    /// <returns></returns>
    internal bool IsCancelStun()
    {
        return !m_pCharEntity.IsStun();
    }
    
    /** 
    * @brief Check target is Enemy
    */
    internal bool IsTargetEnemy()
    {
        return m_pEntity.GetTargetType() == ETargetType.ENEMY;
    }

    /** 
    * @brief Check target is ALLY (bodyguard)
    */
    internal bool IsTargetAlly()
    {
        return m_pEntity.GetTargetType() ==  ETargetType.ALLY;
    }
    
    /** 
    * @brief Check target is NULL
    */
    internal bool IsTargetNull()
    {
        return m_pEntity.GetTargetType() == ETargetType.NULL;
    }

    /** 
    * @brief Check target is reachable position 
    */
    internal bool IsReachTargetPoint()
    {
        // Applies only to move-to-point orders, meaning there is no entity target.
        if (this.m_pEntity.GetTargetType() != ETargetType.NULL)
            return false;

        Vector3 pos = this.m_pEntity.GetPosition();
        Vector3 targetPos = this.m_pEntity.GetTargetPoint();

        // Height is ignored, so only the horizontal distance decides arrival.
        pos.y = 0.0f;
        targetPos.y = 0.0f;

        if (JCore.JMathHelper.Distance(pos, targetPos) > 5.0f)
            return false;

        // On arrival the transform snaps to the exact target point, including its height.
        base.transform.position = this.m_pEntity.GetTargetPoint();

        // The waypoint flag is set only while the entity accepts move input.
        if (m_pCharEntity.GetDoReceiveMoveInput())
        {
            this.m_DoReachTargetWP = true;
        }

        return true;
    }

    /** 
    * @brief Check character is able to attack
    */
    internal bool IsCanAttack()
    {
        // An INSTANT_NOT_INTERRUPT skill blocks attacking for as long as it is pending.
        if (this.m_pEntity.GetSkillType() == ESkillSlotType.INSTANT_NOT_INTERRUPT)
            return false;

        if (this.m_pEntity.IsCannotAttack())
        {
            // While attacking is blocked, an enemy target is dropped and the move target is reset
            // to the current position, so the character stops where it is.
            if (this.m_pEntity.GetTargetType() == ETargetType.ENEMY)
            {
                this.m_pEntity.SetTargetType(ETargetType.NULL);
                this.m_pEntity.SetTargetEntity(null);
                this.m_pEntity.SetTargetPoint(this.m_pEntity.GetPosition());
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// Check Character can move or not
    /// </summary>
    /// <returns></returns>
    internal bool IsCanMove()
    {
        // When tied, the move target is pinned to the current position so the character does not
        // move.
        if (this.m_pEntity.IsTie() == false) return true;

        this.m_pEntity.SetTargetPoint(this.m_pEntity.GetPosition());
        return false;
    }

    /** 
    * @brief Check target is in attack range ?
    */
    internal bool IsTargetOutOfRange()
    {
        // Calls IsLostTarget first, which may clear a dead target.
        if (IsLostTarget())
            return true;

        m_pEntityTMP = this.m_pEntity.GetTargetEntity();

        // The reach is the attack range plus the target's body radius; for example, range 3 and
        // radius 1 count the target as out of range beyond a horizontal distance of 4.
        float fRange = this.Data.GetAttackRange() + (this.m_pEntity.GetTargetEntity().GetEntityData() as CCharacterData).GetBodyRadius();

        Vector3 pos = this.m_pEntity.GetPosition();
        Vector3 targetPos = this.m_pEntityTMP.GetPosition();

        pos.y = 0.0f;
        targetPos.y = 0.0f;


        if (JCore.JMathHelper.Distance(pos, targetPos) > fRange)
        {
            return true;
        }

        return false;
    }

    /** 
    * @brief Check entity is out of desire sight 
    */
    internal bool IsTargetOutOfSight()
    {
        if (IsLostTarget())
        {
            return true;
        }
        
        m_pEntityTMP = this.m_pEntity.GetTargetEntity();

        // Same check as IsTargetOutOfRange, but with sight in place of attack range.
        float fRange = this.Data.GetSight() + (this.m_pEntity.GetTargetEntity().GetEntityData() as CCharacterData).GetBodyRadius();

        Vector3 pos = this.m_pEntity.GetPosition();
        Vector3 targetPos = this.m_pEntityTMP.GetPosition();

        pos.y = 0.0f;
        targetPos.y = 0.0f;

        if (JCore.JMathHelper.Distance(pos, targetPos) > fRange)
        {
            return true;
        }

        return false;
    }

    /** 
    * @brief Check entity to know if it still target or loss
    */
    internal bool IsLostTarget()
    {
        // A NULL target type or a missing target entity counts as lost, with no side effects.
        if (this.m_pEntity.GetTargetType() == ETargetType.NULL)
        {
            return true;
        }

        if (m_pEntity.GetTargetEntity() == null )
        {
            return true ;
        }

        m_pEntityTMP = this.m_pEntity.GetTargetEntity();
        
        if (m_pEntityTMP.IsAlive())
        {
            return false;
        }
        
        // A dead target is cleared together with its type, and the move target is set to the
        // current position, so the FSM stops chasing.
        this.m_pEntity.SetTargetEntity(null);
        this.m_pEntity.SetTargetType(ETargetType.NULL);
        this.m_pEntity.SetTargetPoint(this.m_pEntity.GetPosition());
        
        return true;
    }

    /// <summary>
    /// To Check if character is in fighting zone or safety zone
    /// </summary>
    /// <returns>true if is in fighting zone, false if in safety zone</returns>
    internal bool IsInFightingZone()
    {
        return m_pRadaComponent.IsCharInFightingZone();
    }

    /// <summary>
    /// FSM introspection for the FSM editor interface, read straight from the FSM system.
    /// </summary>
    public List<CStateInfo> GetStateList() 
    { 
        return m_pFSMSystem.GetStateList;
    }

    public List<CTransitionInfo> GetTransitionList() 
    { 
        return m_pFSMSystem.GetTransitionList;
    }

    public CStateInfo GetCurrentState() 
    {
        return m_pFSMSystem.GetCurrentState;
    }

    public CEntity GetEntity() { return m_pEntity; }
    public CCharacter GetCharacterEntity() { return m_pCharEntity; }
    /// <summary>
    /// Stores the value only when it is a CGameCharacter; any other type leaves m_pEntity null.
    /// </summary>
    public void SetEntity(CEntity value) { try { m_pEntity = value as CGameCharacter; } catch (System.Exception e) { JLog.Log(JCore.LogType.GameLogic, "CCharacterController exception: bad type-casting from object to CEntity " + e); } }
}
