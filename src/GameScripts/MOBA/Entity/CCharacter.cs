/*
 * Runs one networked combat character. It holds synced properties (target, health, fury, shields,
 * chosen skill, FSM state and stacked status counters) and owns the damage, health, fury, buff,
 * auto-cast and statistics components, all built in the constructor. Each FixedUpdate runs the
 * base update and then LogicProcess, which ticks buffs and, while health is above zero, folds
 * damage and regen into health and regen into fury, and may queue an auto-cast. Commands arrive as
 * CAction records through OnNewAction, which reads them in two passes: server commands and
 * particle actions first, player input second. Damage enters through ApplyDamage and ends as
 * floating labels that UpdateLabelDisplay releases one at a time. SetupConnection must run before
 * SetCharacterData or the target setters, because those use the character controller it fetches.
 */
using UnityEngine;
using JCore;
using JNetworkLayer;
using System;
using System.Collections;
using System.Collections.Generic;
using MOBA;

/// <summary>
/// Base object of world entity
/// </summary>
public class CCharacter : CGameCharacter {

    #region Object Diff Value Type
    /// <summary>Select Target UDID.</summary>
    protected JObjectProperties<ushort> m_nTargetUDID;
    /// <summary>
    /// Target UDID chosen by player input. Only the CHARACTER_INPUT_SELECT_TARGET and
    /// CHARACTER_INPUT_SELECT_NEXT_TARGET commands write it, together with m_nTargetUDID.
    /// Server-side selection changes only m_nTargetUDID.
    /// </summary>
    protected JObjectProperties<ushort> m_nTargetUDIDFromUser;
    /// <summary>Select Position.</summary>
    protected JObjectProperties<Vector3> m_vTargetPos;
    /// <summary>Position for targeting skill</summary>
    protected JObjectProperties<Vector3> m_vSkillTargetPos;
    ///<summary>Type of selectd target</summary>
    protected JObjectProperties<byte> m_nTargetType;  // ETargetType (byte)

    ///<summary>HP</summary>
    protected JObjectProperties<int> m_nHealth;
    ///<summary>Mana</summary>
    protected JObjectProperties<int> m_fFury;
    ///<summary>Set Auto to Play Skill</summary>
    protected JObjectProperties<byte> m_fAutoPlaySkill;
    /// <summary>
    /// Attack speed increase value. SetIAS keeps it between -100 and 400.
    /// </summary>
    protected JObjectProperties<float> m_fIAS;
    ///<summary>Skill picked Type</summary>
    protected JObjectProperties<byte> m_nSkillType;  // ESkillSlotType (byte)
    ///<summary>Skill picked level</summary>
    protected JObjectProperties<ushort> m_nSkillLevel;

    ///<summary>IsBoostingMovement</summary>
    protected JObjectProperties<bool> m_IsBoostingMovement;

    ///<summary>Physical Shield</summary>
    protected JObjectProperties<ushort> m_nShieldPhysical;
    ///<summary>Fire Shield</summary>
    protected JObjectProperties<ushort> m_nShieldFire;
    ///<summary>Ice Shield</summary>
    protected JObjectProperties<ushort> m_nShieldIce;
    ///<summary>Lightning Shield</summary>
    protected JObjectProperties<ushort> m_nShieldLightning;
    ///<summary>Poison Shield</summary>
    protected JObjectProperties<ushort> m_nShieldPoison;
    ///<summary>Darkness Shield</summary>
    protected JObjectProperties<ushort> m_nShieldDarkness;
    ///<summary>Arcane Shield</summary>
    protected JObjectProperties<ushort> m_nShieldArcane;
    ///<summary>Light Shield</summary>
    protected JObjectProperties<ushort> m_nShieldLight;

    ///<summary>FSM State</summary>
    protected JObjectProperties<byte> m_nFSMState;

    /// <summary>
    /// Set-animation lock counter. Every ...Count property below works the same way. It is a float
    /// stacking counter: each Add...Count adds 1, each Remove...Count subtracts and stops at 0, and
    /// the state is active while the value is above 0. Two overlapping effects therefore keep the
    /// state active until both have removed their count.
    /// </summary>
    protected JObjectProperties<float> m_nSetAnimCount;
    protected JObjectProperties<float> m_nStunCount;
    protected JObjectProperties<float> m_nTieCount;
    protected JObjectProperties<float> m_nSleepCount;
    protected JObjectProperties<float> m_nImmortalCount;
    protected JObjectProperties<float> m_nIgnoreDamagePhysicCount;
    protected JObjectProperties<float> m_nIgnoreDamageFireCount;
    protected JObjectProperties<float> m_nIgnoreDamageIceCount;
    protected JObjectProperties<float> m_nIgnoreDamageLightningCount;
    protected JObjectProperties<float> m_nIgnoreDamagePoisonCount;
    protected JObjectProperties<float> m_nIgnoreDamageDarknessCount;
    protected JObjectProperties<float> m_nIgnoreDamageArcaneCount;
    protected JObjectProperties<float> m_nIgnoreDamageLightCount;
    protected JObjectProperties<float> m_nIgnoreRegenFuryCount;
    protected JObjectProperties<float> m_nSilentCount;
    protected JObjectProperties<float> m_nCharmCount;
    protected JObjectProperties<float> m_nCannotAttackCount;
    protected JObjectProperties<float> m_nCannotBeTargetedCount;
    protected JObjectProperties<float> m_nCannotBeCastedSkillCount;
    /// <summary>
    /// Not a counter. It holds the strongest hypnotize value applied so far: AddHypnotize only
    /// raises it and RemoveHypnotize sets it back to 0.
    /// </summary>
    protected JObjectProperties<float> m_nHypnotizeValue;

    #endregion

    #region Object Reference Type
    /// <summary>
    /// Created in the constructor with this character as owner. LogicProcess drives the damage,
    /// health, fury, statistics and auto-cast components each fixed step.
    /// </summary>
    protected CDamageComponent          m_pDamageComponent;
    protected CHealthCompoment          m_pHealthComponent;
    protected CFuryCompoment            m_pFuryComponent;
    protected CAutoCastCompoment        m_pAutoCastComponent;
    protected CStatisticalCompoment     m_pStatisticalComponent;
    /// <summary>
    /// Fetched in SetupConnection and null before that call. SetTargetType, SetTargetUDID,
    /// SetActive and OnNewCharacterData all dereference it.
    /// </summary>
    private CCharacterController        m_charController;
    /// <summary>
    /// Skill last picked by ActiveSkillID, ActiveSkillIndex or ActiveSubSkill. Both move commands
    /// pass it to CancelSkill, so a move can clear the chosen skill type.
    /// </summary>
    private CSkillComponentData         m_pSkillData;
    private CSkillComponentData         m_pSubSkillData;
    /// <summary>
    /// Target type read from an incoming move or select command, held here before it is copied into
    /// the synced m_nTargetType.
    /// </summary>
    private ETargetType                 m_eTargetType = ETargetType.NONE;
    /// <summary>
    /// Per-slot skill copies; a slot may be null. GetSkillData appends new slots. When an input
    /// play-skill command names slot type NONE, it uses the skill type of slot 0.
    /// </summary>
    private List<CSkillComponentData>   m_pSkillComponentDataList = new List<CSkillComponentData>();
    /// <summary>
    /// Per-slot user skill levels, set through SetSkillLevelData. SetSkillComponent reads them by
    /// slot index.
    /// </summary>
    private List<ushort>                m_pSkillLevel;
    private CBuffManager                m_pBuffManager;
    private ushort                      m_nIndex;
    /// <summary>
    /// Goes up by one on every ApplyDamage call that passes the match-playing check, including hits
    /// that later miss or are filtered out.
    /// </summary>
    private int                         m_nCountHit;
    /// <summary>
    /// Set to true by CHARACTER_INPUT_MOVE. Only SetDoReceivedMoveInput changes it otherwise.
    /// </summary>
    private bool                        m_DidReceiveMoveInput = false;
    /// <summary>
    /// The character's own copy of the values last passed to SetStunPhysicalValue. Null until the
    /// first call.
    /// </summary>
    protected Dictionary<string, object> m_nStunPhysicalValues;
    private CInputController            m_pInputController;
    /// <summary>
    /// Movement speed captured when character data is assigned. IsSlow compares the current speed
    /// against this value.
    /// </summary>
    protected float                     m_DefaultMovingSpeed;
    private int                         m_Level = 1;
    /// <summary>
    /// Last level and star applied by ApplyLevelUp. Both start at -1, so the first ApplyLevelUp
    /// call is never skipped as a repeat.
    /// </summary>
    private int                         charLevel = -1;
    private int                         charStar = -1;
    private string                      m_CacheQuestTargetID = string.Empty;
    #endregion
    #region Server Side Logic
    /// <summary>
    /// Position filled field by field from a move command before it is copied into m_vTargetPos.
    /// </summary>
    private Vector3         m_vPos          = Vector3.zero;
    /// <summary>
    /// Particle objects spawned for this character and still tracked. Lookups by logic UDID, or by
    /// particle id plus first profile id, scan this list in order.
    /// </summary>
    private List<GameObject> m_lsParticleGameObject = new List<GameObject>();
    #endregion

    // Format character
    private static Dictionary<int, string> m_dicFormatCodeHitStatus = null;
    /// <summary>
    /// Static tables shared by all characters and built by the first constructor call. They map
    /// each element to a damage-label code and each hit status to a status code. The
    /// ShowApplyDamageStatus overloads join these codes into label text.
    /// </summary>
    private static Dictionary<int, string> m_dicFormatCodeDamageStatus = null;

    /// <summary>
    /// Action of character entity which contain object reference to call and control View such as playing animation, UI and camera
    /// </summary>
#region Action
    public event System.Action<CEntity> OnKilled;
    /// <summary>
    /// Raised on the killer by the victim's SetHealth when the victim's health reaches 0. The
    /// victim is passed as the argument.
    /// </summary>
    public event System.Action<CEntity> OnKill;
    /// <summary>
    /// Receives the clamped health value that SetHealth stored, not the value requested.
    /// </summary>
    public event System.Action<int> OnHPChange;
    /// <summary>
    /// Receives current health divided by maximum HP, so 250 of 1000 arrives as 0.25.
    /// </summary>
    public event System.Action<float> OnPercentHPChange;
    public event System.Action<ushort> OnPhysicalShieldChange;
    public event System.Action<ushort> OnFireShieldChange;
    public event System.Action<ushort> OnIceShieldChange;
    public event System.Action<ushort> OnLightningShieldChange;
    public event System.Action<ushort> OnPoisonShieldChange;
    public event System.Action<ushort> OnDarknessShieldChange;
    public event System.Action<ushort> OnArcaneShieldChange;
    public event System.Action<ushort> OnLightShieldChange;
    /// <summary>
    /// Invoked with this character's UDID, not with the fury amount. SetFury and SetAutoPlaySkill
    /// both raise it.
    /// </summary>
    public event System.Action<ushort> OnFuryChange;
    /// <summary>
    /// Raised by SetFury when the clamped fury equals the maximum. OnFuryNotFull fires instead for
    /// any lower value.
    /// </summary>
    public event System.Action<ushort> OnFuryFull;
    public event System.Action<ushort> OnFuryNotFull;
    /// <summary>
    /// Raised by OnEndPiece with this character's UDID, before non-passive buffs are removed.
    /// </summary>
    public event System.Action<ushort> OnFuryChargeNewPiece;
    public event System.Action<CEntity, EHitType> OnAttack;
    /// <summary>
    /// Raised once after every element entry has been processed, even when each was blocked by
    /// immunity. It is not raised when the hit missed or the attacker was filtered out.
    /// </summary>
    public event System.Action<CEntity, EHitType, Dictionary<EElemental, ushort>> OnAttacked;
    /// <summary>
    /// Raised once for each element that reaches the damage component, with the effective damage
    /// the component reported.
    /// </summary>
    public event System.Action<CEntity, ushort, EHitType> OnReceiveDamage;
    public event System.Action OnReborn;
    /// <summary>
    /// Raised by SetTargetUDID whenever the UDID resolves to an entity, including when the same
    /// target is selected again.
    /// </summary>
    public event System.Action<CEntity> OnSwitchTarget;
    /// <summary>
    /// OnNewPiece raises OnPassPiece, resets buffs and then raises OnIntoNewPiece. OnEndPiece
    /// raises OnIntoEndPiece as its last step.
    /// </summary>
    public event System.Action OnPassPiece;
    public event System.Action OnIntoNewPiece;
    public event System.Action OnIntoEndPiece;


    /// <summary>
    /// Queues a PARTICLE_SPAWN action carrying a freshly taken UDID and returns that UDID. The
    /// caller can later pass it to ActionUnspawnParticleByUDID or ActionRemoveParticleCountByUDID.
    /// The particle object itself is created only when OnNewAction handles the action.
    /// </summary>
    public ushort ActionSpawnParticle(ushort idParticle, ushort idProfile){
        ushort ushortUDID = CPoolerObject.NextUDID;
        CAction action = CAction.Create(EAction.PARTICLE_SPAWN);
        action.Write(idParticle);
        action.Write(idProfile);
        action.Write(ushortUDID);
        AddAction(action);
        return ushortUDID;

    }

    /// <summary>
    /// Queues PARTICLE_SPAWN_TARGETPOSITION carrying this character's own UDID, and returns that
    /// same UDID rather than a particle UDID. The handler places the particle at the position of
    /// the entity with that UDID and does not add it to the tracking list.
    /// </summary>
    public ushort ActionSpawnParticleTargetPosition(ushort idParticle, ushort idProfile){
        CAction action = CAction.Create(EAction.PARTICLE_SPAWN_TARGETPOSITION);
        action.Write(idParticle);
        action.Write(idProfile);
        action.Write(UDID);
        AddAction(action);
        return UDID;
    }

    /// <summary>
    /// Queues removal of the tracked particle whose logic UDID matches, whatever its count is.
    /// </summary>
    public void ActionUnspawnParticleByUDID(ushort udid){
        CAction action = CAction.Create(EAction.PARTICLE_UNSPAWN_BY_UDID);
        action.Write(udid);
        AddAction(action);
    }

    /// <summary>
    /// Queues removal of the first tracked particle that matches the particle id and first profile
    /// id.
    /// </summary>
    public void ActionUnspawnParticleByIDProfile(ushort idParticle, ushort idProfile){

        CAction action = CAction.Create(EAction.PARTICLE_UNSPAWN_BY_IDPROFILE);
        action.Write(idParticle);
        action.Write(idProfile);
        AddAction(action);
    }

    /// <summary>
    /// Queues a count decrement. The handler drops the particle from the tracking list only when
    /// its count reaches 0 or below.
    /// </summary>
    public void ActionRemoveParticleCountByUDID(ushort udid){
        CAction action = CAction.Create(EAction.PARTICLE_REMOVECOUNT_BY_UDID);
        action.Write(udid);
        AddAction(action);
    }

    /// <summary>
    /// Same as the by-UDID decrement, but the particle is found by particle id and first profile
    /// id.
    /// </summary>
    public void ActionRemoveParticleCountByIDProfile(ushort idParticle, ushort idProfile){
        CAction action = CAction.Create(EAction.PARTICLE_REMOVECOUNT_BY_IDPROFILE);
        action.Write(idParticle);
        action.Write(idProfile);
        AddAction(action);
    }

    /// <summary>
    /// Adds a buff immediately through the buff manager, unlike the particle methods above, which
    /// only queue actions.
    /// </summary>
    public CBuffBase ActionAddBuff(int id,Dictionary<string,object> values)
    {
        return m_pBuffManager.AddBuff(id,values);
    }

    /// <summary>
    /// Removes a buff right away by its UDID through the buff manager.
    /// </summary>
    public void ActionRemoveBuff(ushort udid)
    {
        m_pBuffManager.RemoveBuff(udid);
    }
    public void ActionRemoveCacheBuff(ushort cacheudid)
    {
        m_pBuffManager.RemoveCacheBuff(cacheudid);
    }

    #endregion
    /// <summary>
    /// Set to the UDID string in the constructor; it is free text after that.
    /// </summary>
    public string DebugText { get; set; }

    /// <summary>
    /// Udid of character as entity's index.
    /// </summary>
    public ushort Index
    {
        get { return m_nIndex; }
        // Private setter; only the constructor assigns it.
        private set
        {
            m_nIndex = value;
        }
    }

    #region getter/setter SkillID

    //==== SkillIDs ==========
    /*
       Servermatch and client side, expect the view, use this list for control logic
    */
    public List<CSkillComponentData> SkillComponentDataList
    {
        // The setter replaces the whole list. Slot indices used by SetSkillComponent,
        // IsSkillActive and ActiveSkillIndex then refer to the new list.
        get { return m_pSkillComponentDataList; }
        set { m_pSkillComponentDataList = value; }
    }

    public List<ushort> SkillLevel
    {
        get { return m_pSkillLevel; }
    }


    //====================================

    #endregion
    /// <summary>
    /// Input controller for diffirent platform and input method,
    /// </summary>
    public CInputController InputController { get { return m_pInputController; } set { m_pInputController = value; } }
    public int CountHit { get { return m_nCountHit; } }
    public CCharacterController CharController { get { return m_charController; } }
    public CAutoCastCompoment AutoCastComponent { get { return m_pAutoCastComponent; } }
    public CStatisticalCompoment StatisticalComponent { get { return m_pStatisticalComponent; } }

    /// <summary>
    /// The backing field is declared further down, next to the label queue.
    /// </summary>
    public CPoolerObjectUGUI_FilledChase FilledChase { get { return m_pCPoolerObjectUGUI_FilledChase; } set { m_pCPoolerObjectUGUI_FilledChase = value; } }

    /// <summary>
    /// Creates every synced property with its starting value: health 100, auto-play skill on (1),
    /// and everything else zero or NONE. It then builds the components. Registration for syncing
    /// happens later, in RegisterObjectProperties. Real maximum HP and shields arrive through
    /// SetCharacterData.
    /// </summary>
    public CCharacter(EEntityType type,
                      string name,
                      GameObject gameObject,
                      bool isController,
                      bool isServer,
                      bool isRemote,
                      ushort index
                      ) : base(type, name, gameObject, isController, isServer, isRemote)
    {
        // The base constructor already received these values; they are assigned again here.
        Index = index;
        Type = type;
        Name = name;
        UnityGameObject = gameObject;

        //define object value
        m_nTargetUDID                   = new JObjectProperties<ushort>("TargetUDID", 0);
        m_nTargetUDIDFromUser           = new JObjectProperties<ushort>("TargetUDIDFromUser", 0);
        m_vTargetPos                    = new JObjectProperties<Vector3>("TargetPos", Vector3.zero);
        m_vSkillTargetPos               = new JObjectProperties<Vector3>("SkillTargetPos", Vector3.zero);
        m_nTargetType                   = new JObjectProperties<byte>("TargetType", (byte)ETargetType.NONE);
        m_nHealth                       = new JObjectProperties<int>("Health", 100);
        m_fIAS                          = new JObjectProperties<float>("IAS", 0);
        m_nSkillLevel                   = new JObjectProperties<ushort>("SkillLevel", 0);
        m_nSkillType                    = new JObjectProperties<byte>("SkillType", (byte)ESkillSlotType.NONE);
        m_fFury                         = new JObjectProperties<int>("Fury", 0);
        // Auto-play skill starts switched on (1), so by default UpdateFury queues a cast whenever
        // fury is full.
        m_fAutoPlaySkill                = new JObjectProperties<byte>("AutoPlaySkill", 1);
        m_IsBoostingMovement            = new JObjectProperties<bool>("IsBoostingMovement", false);
        //==== Shield =====

        m_nShieldPhysical               = new JObjectProperties<ushort>("ShieldPhysical", 0);
        m_nShieldFire                   = new JObjectProperties<ushort>("ShieldFire", 0);
        m_nShieldIce                    = new JObjectProperties<ushort>("ShieldIce", 0);
        m_nShieldLightning              = new JObjectProperties<ushort>("ShieldLightning", 0);
        m_nShieldPoison                 = new JObjectProperties<ushort>("ShieldPoison", 0);
        m_nShieldDarkness               = new JObjectProperties<ushort>("ShieldDarkness", 0);
        m_nShieldArcane                 = new JObjectProperties<ushort>("ShieldArcane", 0);
        m_nShieldLight                  = new JObjectProperties<ushort>("ShieldLight", 0);
        //===

        m_nFSMState = new JObjectProperties<byte>("FsmState", (byte) 0);

        //========Status==============
        m_nSetAnimCount                 = new JObjectProperties<float>("SetAnimCount", 0);
        m_nStunCount                    = new JObjectProperties<float>("StunCount", 0);
        m_nTieCount         = new JObjectProperties<float>("TieCount", 0);
        m_nSleepCount                   = new JObjectProperties<float>("SleepCount", 0);
        m_nImmortalCount                = new JObjectProperties<float>("ImmortalCount", 0);
        m_nIgnoreDamagePhysicCount      = new JObjectProperties<float>("IgnoreDamagePhysicCount", 0);
        m_nIgnoreDamageFireCount        = new JObjectProperties<float>("IgnoreDamageFireCount", 0);
        m_nIgnoreDamageIceCount         = new JObjectProperties<float>("IgnoreDamageIceCount", 0);
        m_nIgnoreDamageLightningCount   = new JObjectProperties<float>("IgnoreDamageLightningCount", 0);
        m_nIgnoreDamagePoisonCount      = new JObjectProperties<float>("IgnoreDamagePoisonCount", 0);
        m_nIgnoreDamageDarknessCount    = new JObjectProperties<float>("IgnoreDamageDarknessCount", 0);
        m_nIgnoreDamageArcaneCount      = new JObjectProperties<float>("IgnoreDamageArcaneCount", 0);
        m_nIgnoreDamageLightCount       = new JObjectProperties<float>("IgnoreDamageLightCount", 0);
        m_nIgnoreRegenFuryCount         = new JObjectProperties<float>("IgnoreRegenFuryCount", 0);
        m_nSilentCount                  = new JObjectProperties<float>("SilentCount", 0);
        m_nCharmCount                   = new JObjectProperties<float>("CharmCount", 0);
        m_nCannotAttackCount            = new JObjectProperties<float>("CannotAttackCount", 0);
        m_nCannotBeTargetedCount        = new JObjectProperties<float>("CannotBeTargetedCount", 0);
        m_nCannotBeCastedSkillCount     = new JObjectProperties<float>("CannotBeCastedSkillCount", 0);
        m_nHypnotizeValue               = new JObjectProperties<float>("HypnotizeValue", 0);
        //========Component===========
        m_pDamageComponent = new CDamageComponent(this);
        m_pHealthComponent = new CHealthCompoment(this);
        m_pFuryComponent = new CFuryCompoment(this);
        m_pBuffManager = new CBuffManager(this);
        m_pAutoCastComponent = new CAutoCastCompoment(this);
        m_pStatisticalComponent = new CStatisticalCompoment(this);


        // The format tables are static, so only the first character constructed builds them; later
        // constructions reuse them.
        if (m_dicFormatCodeDamageStatus == null)
        {
            GetFormatCodeDamageElement();
        }

        DebugText = UDID.ToString();
    }

    /// <summary>
    /// Builds both static code tables. Their codes are joined with label text or damage numbers in
    /// the ShowApplyDamageStatus overloads.
    /// </summary>
    private void GetFormatCodeDamageElement()
    {
        m_dicFormatCodeDamageStatus = new Dictionary<int, string>();
        m_dicFormatCodeDamageStatus[(int)EElemental.Arcane] = "!";
        m_dicFormatCodeDamageStatus[(int)EElemental.Darkness] = MOBA_Constant.FORMATCODE_DARKNESS;
        m_dicFormatCodeDamageStatus[(int)EElemental.Fire] = "^";
        m_dicFormatCodeDamageStatus[(int)EElemental.Ice] = "&";
        m_dicFormatCodeDamageStatus[(int)EElemental.Light] = MOBA_Constant.FORMATCODE_LIGHT;
        m_dicFormatCodeDamageStatus[(int)EElemental.Lightning] = "(";
        m_dicFormatCodeDamageStatus[(int)EElemental.Poison] = ")";
        m_dicFormatCodeDamageStatus[(int)EElemental.Physical] = MOBA_Constant.FORMATCODE_PHYSICAL;

        // Miss and Block codes are used by the status-only label overload. The other status codes
        // are used by the overload that also shows damage.
        m_dicFormatCodeHitStatus = new Dictionary<int, string>();
        m_dicFormatCodeHitStatus[(int)EHitStatus.Miss] = MOBA_Constant.FORMATCODE_MISS;
        m_dicFormatCodeHitStatus[(int)EHitStatus.Block] = MOBA_Constant.FORMATCODE_BLOCK;
        m_dicFormatCodeHitStatus[(int)EHitStatus.Absorb] = MOBA_Constant.FORMATCODE_ABSORB;
        m_dicFormatCodeHitStatus[(int)EHitStatus.Critical] = "?";
        m_dicFormatCodeHitStatus[(int)EHitStatus.PierceResistance] = ":";
        m_dicFormatCodeHitStatus[(int)EHitStatus.Greater] = "$";
        m_dicFormatCodeHitStatus[(int)EHitStatus.Less] = "%";
    }

    /// <summary>
    /// Update components and server logic (ex Damage, Regen, buff, proc, idle timeout, hp update, mp update)
    /// </summary>
    /// <param name="dt"></param>
    public override void FixedUpdate(float dt)
    {
        // The base update runs first, then this character's buff, health, fury, statistics and
        // auto-cast step.
        base.FixedUpdate(dt);
        LogicProcess(dt);
    }

    public override void SetupConnection()
    {
        base.SetupConnection();
        // Needs a CCharacterController on the game object. The controller and entity are linked
        // both ways before Init runs.
        m_charController = UnityGameObject.GetComponent<CCharacterController>();
        m_charController.SetEntity(this);
        m_charController.Init();
    }


    #region Serialize Method

    /// <summary>
    /// Register variable Diff to sync from server to client
    /// </summary>
    public override void RegisterObjectProperties()
    {
        // Registers every property created in the constructor. The second argument is true for
        // target, health, skill, IAS, fury and FSM state, and false for status counters,
        // auto-play, boost and shields.
        base.RegisterObjectProperties();
        RegisterObjectState(m_nTargetUDID, true);
        RegisterObjectState(m_nTargetUDIDFromUser, true);
        RegisterObjectState(m_vTargetPos, true);
        RegisterObjectState(m_nTargetType, true);
        RegisterObjectState(m_nHealth, true);
        RegisterObjectState(m_vSkillTargetPos, true);
        RegisterObjectState(m_fIAS, true);
        RegisterObjectState(m_nSkillType, true);
        // register skilllevel instead of skill sequence
        RegisterObjectState(m_nSkillLevel, true);
        RegisterObjectState(m_nSetAnimCount, false);
        RegisterObjectState(m_nStunCount, false);
        RegisterObjectState(m_nTieCount, false);
        RegisterObjectState(m_nSleepCount, false);
        RegisterObjectState(m_nImmortalCount, false);
        RegisterObjectState(m_nIgnoreDamagePhysicCount, false);
        RegisterObjectState(m_nIgnoreDamageFireCount, false);
        RegisterObjectState(m_nIgnoreDamageIceCount, false);
        RegisterObjectState(m_nIgnoreDamageLightningCount, false);
        RegisterObjectState(m_nIgnoreDamagePoisonCount, false);
        RegisterObjectState(m_nIgnoreDamageDarknessCount, false);
        RegisterObjectState(m_nIgnoreDamageArcaneCount, false);
        RegisterObjectState(m_nIgnoreDamageLightCount, false);
        RegisterObjectState(m_nIgnoreRegenFuryCount, false);
        RegisterObjectState(m_nSilentCount, false);
        RegisterObjectState(m_nCharmCount, false);
        RegisterObjectState(m_nCannotAttackCount, false);
        RegisterObjectState(m_nCannotBeTargetedCount, false);
        RegisterObjectState(m_nCannotBeCastedSkillCount, false);
        RegisterObjectState(m_nHypnotizeValue, false);
        RegisterObjectState(m_fFury, true);
        RegisterObjectState(m_fAutoPlaySkill, false);
        RegisterObjectState(m_IsBoostingMovement, false);
        /* ===== Shield  ===== */
        RegisterObjectState(m_nShieldPhysical, false);
        RegisterObjectState(m_nShieldFire, false);
        RegisterObjectState(m_nShieldIce, false);
        RegisterObjectState(m_nShieldLightning, false);
        RegisterObjectState(m_nShieldPoison, false);
        RegisterObjectState(m_nShieldDarkness, false);
        RegisterObjectState(m_nShieldArcane, false);
        RegisterObjectState(m_nShieldLight, false);
        // == FSM States == //
        RegisterObjectState(m_nFSMState, true);
    }
    /// <summary>
    /// Register variable Diff to sync from server to client
    /// </summary>
    public void RegisterObjectData()
    {
        // Registers every stat field of the current character data. SetCharacterData calls this
        // after storing new data, so GetCharacterData already returns that data here.
        RegisterObjectState(GetCharacterData()._bodyRadius, false);
        RegisterObjectState(GetCharacterData()._sight, false);
        RegisterObjectState(GetCharacterData()._HP, false);
        RegisterObjectState(GetCharacterData()._HPRegen, false);
        RegisterObjectState(GetCharacterData()._furyMax, false);
        RegisterObjectState(GetCharacterData()._furyRegen, false);
        RegisterObjectState(GetCharacterData()._furyChargeForEveryAttack, false);
        RegisterObjectState(GetCharacterData()._furyChargeForEveryPercentHPLost, false);
        RegisterObjectState(GetCharacterData()._furyChargeForEveryLastHit, false);
        RegisterObjectState(GetCharacterData()._damage_Physical, false);
        RegisterObjectState(GetCharacterData()._damage_Fire, false);
        RegisterObjectState(GetCharacterData()._damage_Ice, false);
        RegisterObjectState(GetCharacterData()._damage_Lightning, false);
        RegisterObjectState(GetCharacterData()._damage_Poison, false);
        RegisterObjectState(GetCharacterData()._damage_Darkness, false);
        RegisterObjectState(GetCharacterData()._damage_Arcane, false);
        RegisterObjectState(GetCharacterData()._damage_Light, false);
        RegisterObjectState(GetCharacterData()._attackRange, false);
        RegisterObjectState(GetCharacterData()._baseAttackTime, false);
        RegisterObjectState(GetCharacterData()._delayAttackTime, false);
        RegisterObjectState(GetCharacterData()._healingPower, false);
        RegisterObjectState(GetCharacterData()._lifeStealPower, false);
        RegisterObjectState(GetCharacterData()._aoeRange, false);
        RegisterObjectState(GetCharacterData()._isNormalHitAOE, false);
        RegisterObjectState(GetCharacterData()._attackSpeed, false);
        RegisterObjectState(GetCharacterData()._attackSpeedMax, false);
        RegisterObjectState(GetCharacterData()._attackSpeedMin, false);
        RegisterObjectState(GetCharacterData()._movementSpeed, false);
        RegisterObjectState(GetCharacterData()._movementSpeedMax, false);
        RegisterObjectState(GetCharacterData()._movementSpeedMin, false);
        RegisterObjectState(GetCharacterData()._movementPower, false);
        RegisterObjectState(GetCharacterData()._movementPowerMax, false);
        RegisterObjectState(GetCharacterData()._movementPowerMin, false);
        RegisterObjectState(GetCharacterData()._chance_Accuracy, false);
        RegisterObjectState(GetCharacterData()._chance_Evasion, false);
        RegisterObjectState(GetCharacterData()._chance_Critical, false);
        RegisterObjectState(GetCharacterData()._chance_LifeSteal, false);
        RegisterObjectState(GetCharacterData()._chance_PierceRes, false);
        RegisterObjectState(GetCharacterData()._chance_PierceShield, false);
        RegisterObjectState(GetCharacterData()._skillPower_Physical, false);
        RegisterObjectState(GetCharacterData()._skillPower_Fire, false);
        RegisterObjectState(GetCharacterData()._skillPower_Ice, false);
        RegisterObjectState(GetCharacterData()._skillPower_Lightning, false);
        RegisterObjectState(GetCharacterData()._skillPower_Poison, false);
        RegisterObjectState(GetCharacterData()._skillPower_Darkness, false);
        RegisterObjectState(GetCharacterData()._skillPower_Arcane, false);
        RegisterObjectState(GetCharacterData()._skillPower_Light, false);
        RegisterObjectState(GetCharacterData()._damagePower_Physical, false);
        RegisterObjectState(GetCharacterData()._damagePower_Fire, false);
        RegisterObjectState(GetCharacterData()._damagePower_Ice, false);
        RegisterObjectState(GetCharacterData()._damagePower_Lightning, false);
        RegisterObjectState(GetCharacterData()._damagePower_Poison, false);
        RegisterObjectState(GetCharacterData()._damagePower_Darkness, false);
        RegisterObjectState(GetCharacterData()._damagePower_Arcane, false);
        RegisterObjectState(GetCharacterData()._damagePower_Light, false);
        RegisterObjectState(GetCharacterData()._criticalPower_Physical, false);
        RegisterObjectState(GetCharacterData()._criticalPower_Fire, false);
        RegisterObjectState(GetCharacterData()._criticalPower_Ice, false);
        RegisterObjectState(GetCharacterData()._criticalPower_Lightning, false);
        RegisterObjectState(GetCharacterData()._criticalPower_Poison, false);
        RegisterObjectState(GetCharacterData()._criticalPower_Darkness, false);
        RegisterObjectState(GetCharacterData()._criticalPower_Arcane, false);
        RegisterObjectState(GetCharacterData()._criticalPower_Light, false);
        RegisterObjectState(GetCharacterData()._resistance_Physical, false);
        RegisterObjectState(GetCharacterData()._resistance_Fire, false);
        RegisterObjectState(GetCharacterData()._resistance_Ice, false);
        RegisterObjectState(GetCharacterData()._resistance_Lightning, false);
        RegisterObjectState(GetCharacterData()._resistance_Poison, false);
        RegisterObjectState(GetCharacterData()._resistance_Darkness, false);
        RegisterObjectState(GetCharacterData()._resistance_Arcane, false);
        RegisterObjectState(GetCharacterData()._resistance_Light, false);
        RegisterObjectState(GetCharacterData()._counterResistance_Physical, false);
        RegisterObjectState(GetCharacterData()._counterResistance_Fire, false);
        RegisterObjectState(GetCharacterData()._counterResistance_Ice, false);
        RegisterObjectState(GetCharacterData()._counterResistance_Lightning, false);
        RegisterObjectState(GetCharacterData()._counterResistance_Poison, false);
        RegisterObjectState(GetCharacterData()._counterResistance_Darkness, false);
        RegisterObjectState(GetCharacterData()._counterResistance_Arcane, false);
        RegisterObjectState(GetCharacterData()._counterResistance_Light, false);
        RegisterObjectState(GetCharacterData()._defence, false);
        RegisterObjectState(GetCharacterData()._resistancePower, false);
        RegisterObjectState(GetCharacterData()._resistanceFactor, false);
        RegisterObjectState(GetCharacterData()._shield_Physic, false);
        RegisterObjectState(GetCharacterData()._shield_Fire, false);
        RegisterObjectState(GetCharacterData()._shield_Ice, false);
        RegisterObjectState(GetCharacterData()._shield_Lightning, false);
        RegisterObjectState(GetCharacterData()._shield_Poison, false);
        RegisterObjectState(GetCharacterData()._shield_Darkness, false);
        RegisterObjectState(GetCharacterData()._shield_Arcane, false);
        RegisterObjectState(GetCharacterData()._shield_Light, false);
    }
    #endregion

    /// <summary>
    /// Clear all Delegate, for supporting disposing
    /// </summary>
    public override void OnDestroy()
    {
        // Base cleanup runs first. Clearing every event then drops the references this character
        // holds to its subscribers.
        base.OnDestroy();
        OnKilled = null;
        OnKill = null;
        OnHPChange = null;
        OnPercentHPChange = null;
        OnPhysicalShieldChange = null;
        OnFireShieldChange = null;
        OnIceShieldChange = null;
        OnLightningShieldChange = null;
        OnPoisonShieldChange = null;
        OnDarknessShieldChange = null;
        OnArcaneShieldChange = null;
        OnLightShieldChange = null;
        OnFuryChange = null;
        OnFuryFull = null;
        OnFuryNotFull = null;
        OnFuryChargeNewPiece = null;
        OnAttack = null;
        OnAttacked = null;
        OnReceiveDamage = null;
        OnReborn = null;
        OnSwitchTarget = null;
        OnPassPiece = null;
        OnIntoNewPiece = null;
        OnIntoEndPiece = null;
    }
    /// <summary>
    /// Scale size of the character
    /// </summary>
    /// <param name="scale"></param>
    public void SetScale(float scale, float particleScale)
    {
        // Multiplies the current scale, so repeated calls compound: 2 followed by 1.5 gives 3
        // times the size.
        UnityGameObject.transform.localScale *= scale;
        CapsuleCollider capsuleCollider = (CapsuleCollider)UnityGameObject.GetComponent<CapsuleCollider>();
        if (capsuleCollider != null)
        {
            // Collider radius is in local space and grows with the transform. Dividing by the same
            // factor keeps the world-space radius unchanged when scaling is uniform.
            capsuleCollider.radius /= scale;
        }
        // Particle scale is replaced with the new value, not multiplied.
        ParticleScaleRatio = particleScale;
    }


    public override string ToString()
    {
        return Name + ' ' + UDID.ToString();
    }

    /// <summary>
    /// a server process that apply action from character controller, involved with many octype (op codes)
    /// Handle every command here.
    /// Each character entity have their own object class. Some action can only affect the entity own by that character.
    /// </summary> 
    protected override void OnNewAction()
    {
        // Holds the target UDID from whichever select command was read last.
        ushort ushortTargetUDID = 0;
        CActionList actionList = GetActionList();
        if (actionList.Commands.Count > 0)
        {
            // First pass, in list order: server-side commands and particle actions.
            for (int i = 0; i < actionList.Commands.Count; i++)
            {
                EAction opCode = actionList.Commands[i].OpCode;
                CAction action = actionList.Commands[i];
                // Both passes decode the same action objects, so the read offset is reset to 0
                // before each one is decoded.
                action.Offset = 0;

                // //==== Register action to check tutorial ==// // 

                if (JUserProfile.Instance.Tutorial > 0)
                {
                    // Tutorial hook. It runs only in this first pass, once for every command of
                    // any kind.
                    CTutorialManager.Instance.CheckAction(opCode, UDID);
                }

                switch (opCode)
                {
                    //=== Server Side Command ====
                    case EAction.CHARACTER_PLAY_SKILL:
                        {
                            // The payload is the slot type byte followed by the skill id, read in
                            // that order.
                            ESkillSlotType skillType = (ESkillSlotType)action.ReadByte();
                            ushort skillID = action.ReadUInt16();

                            SetSkillType(skillType);
                            // reset furry to 0, can't accumulate more
                            SetFury(0);
                        }
                        break;
                    case EAction.CHARACTER_MOVE:
                        {
                            // The move payload is three floats (x, y, z) followed by the target
                            // type byte.
                            m_vPos.x = action.ReadFloat();
                            m_vPos.y = action.ReadFloat();
                            m_vPos.z = action.ReadFloat();
                            m_eTargetType= (ETargetType)action.ReadByte();
                            SetTargetPoint(m_vPos);
                            SetTargetType(m_eTargetType);
                            // Clears the current skill type only if the last picked skill lists
                            // "Move" among its cancel conditions.
                            CancelSkill(m_pSkillData, "Move");
                        }
                        break;
                    case EAction.CHARACTER_SELECT_TARGET:
                        {
                            ushortTargetUDID = action.ReadUInt16();
                            m_eTargetType = (ETargetType)action.ReadByte();
                            SetTargetUDID(ushortTargetUDID);
                            SetTargetType(m_eTargetType);
                        }
                        break;
                    case EAction.PARTICLE_SPAWN:
                        {
                            ushort id = action.ReadUInt16();
                            ushort idProfile = action.ReadUInt16();
                            ushort udid = action.ReadUInt16();

                            // If an alive particle with the same id and first profile is already
                            // tracked, its count goes up instead of spawning a second object. The
                            // udid carried by this action is then not stored.
                            if (IsParticleGameobjectExists(id, idProfile))
                            {
                                GetParticleGameobject(id, idProfile).GetComponent<CPoolerObjectParticle>().AddCount();
                                break;
                            }

                            // The pool may return null, in which case nothing is tracked.
                            GameObject go = CPoolerManager.Instance.UseParticle(this, id.ToString(), idProfile);

                            if (go != null)
                            {
                                // The logic UDID from the action lets the later by-UDID commands
                                // find this object in m_lsParticleGameObject.
                                go.GetComponent<CPoolerObjectParticle>().LogicUDID = udid;
                                go.GetComponent<CPoolerObjectParticle>().AddCount();
                                m_lsParticleGameObject.Add(go);
                            }

                            break;
                        }
                    case EAction.PARTICLE_SPAWN_TARGETPOSITION:
                        {
                            ushort id = action.ReadUInt16();
                            ushort idProfile = action.ReadUInt16();
                            ushort udid = action.ReadUInt16();

                            // The udid here is the owning entity's UDID, written by
                            // ActionSpawnParticleTargetPosition. The particle is placed at that
                            // entity's current position and is not tracked.
                            CPoolerManager.Instance.UseParticle(CEntityManager.Instance.FindEntityByUDID(udid).UnityGameObject.transform.position, id.ToString(), idProfile, false);
                        }
                        break;
                    case EAction.PARTICLE_UNSPAWN_BY_UDID:
                        {
                            ushort udid = action.ReadUInt16();
                            // The lookup by logic UDID returns null when nothing matches.
                            GameObject go = GetParticleGameobject(udid);
                            CPoolerManager.Instance.ReturnParticle(go);
                            m_lsParticleGameObject.Remove(go);

                        }
                        break;
                    case EAction.PARTICLE_UNSPAWN_BY_IDPROFILE:
                        {
                            ushort id = action.ReadUInt16();
                            ushort idProfile = action.ReadUInt16();
                            // Takes the first tracked object with this id and first-profile id,
                            // alive or not.
                            GameObject go = GetParticleGameobject(id, idProfile);
                            CPoolerManager.Instance.ReturnParticle(go);

                            m_lsParticleGameObject.Remove(go);

                        }
                        break;
                    case EAction.PARTICLE_REMOVECOUNT_BY_UDID:
                        {
                            ushort udid = action.ReadUInt16();
                            GameObject go = GetParticleGameobject(udid);
                            // Decrements the count. The list entry is dropped only once the count
                            // reaches 0 or below.
                            CPoolerManager.Instance.ReturnParticleByCount(go);
                            if (GetParticleGameObjectCount(go) <= 0)
                            {
                                m_lsParticleGameObject.Remove(go);
                            }
                        }
                        break;
                    case EAction.PARTICLE_REMOVECOUNT_BY_IDPROFILE:
                        {
                            ushort id = action.ReadUInt16();
                            ushort idProfile = action.ReadUInt16();
                            GameObject go = GetParticleGameobject(id, idProfile);
                            CPoolerManager.Instance.ReturnParticleByCount(go);
                            if (GetParticleGameObjectCount(go) <= 0)
                            {
                                m_lsParticleGameObject.Remove(go);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }


            //Process client side command
            // because some skill is cancel same by same side( client or server ) command, we gotta sync it
            // Move it to the last process
            for (int j = 0; j < actionList.Commands.Count; j++)
            {
                // Second pass: player input. Because it runs after every server command, its
                // effects overwrite theirs for the same list. For example, an input move read
                // after a server move leaves the input's target point.
                EAction opCode = actionList.Commands[j].OpCode;
                CAction action = actionList.Commands[j];
                action.Offset = 0;

                switch (opCode)
                {
                    //==== Client Request Command====
                    case EAction.CHARACTER_INPUT_PLAY_SKILL:
                        {
                            ESkillSlotType skillType = (ESkillSlotType)action.ReadByte();

                            ushort skillID = action.ReadUInt16();
                            // Slot type NONE, which UpdateFury's auto-cast sends, is resolved to
                            // slot 0's skill type. This reads index 0, so the list needs a
                            // non-null first slot here.
                            if(skillType == ESkillSlotType.NONE)
                            {
                                skillType = SkillComponentDataList[0].SkillType;
                            }

                            SetSkillType(skillType);
                            // reset furry to 0, can't accumulate more
                            SetFury(0);
                        }
                        break;
                    case EAction.CHARACTER_INPUT_MOVE:
                        {
                            m_vPos.x = action.ReadFloat();
                            m_vPos.y = action.ReadFloat();
                            m_vPos.z = action.ReadFloat();
                            m_eTargetType = (ETargetType)action.ReadByte();
                            SetTargetPoint(m_vPos);
                            SetTargetType(m_eTargetType);
                            // Unlike the server move, an input move also records that move input
                            // arrived and turns boosting on.
                            SetDoReceivedMoveInput(true);
                            SetBoostingMovement(true);
                            CancelSkill(m_pSkillData, "Move");
                        }
                        break;
                    case EAction.CHARACTER_INPUT_SELECT_TARGET:
                        {
                            ushortTargetUDID = action.ReadUInt16();
                            m_eTargetType = (ETargetType)action.ReadByte();
                            SetTargetUDID(ushortTargetUDID);
                            // Input selection writes both the current target and the user-chosen
                            // target.
                            SetTargetUDIDFromUser(ushortTargetUDID);
                            SetTargetType(m_eTargetType);
                            
                        }
                        break;

                    // The next-target command carries only a UDID. The target type stays as it
                    // was.
                    case EAction.CHARACTER_INPUT_SELECT_NEXT_TARGET:
                        {
                            ushortTargetUDID = action.ReadUInt16();
                            SetTargetUDID(ushortTargetUDID);
                            SetTargetUDIDFromUser(ushortTargetUDID);                            

                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private void CancelSkill(CSkillComponentData skillData, string conditionDisable)
    {
        // Does nothing when no skill has been picked. Otherwise the skill type is cleared only for
        // conditions named in the skill's CancelBy.
        if (skillData == null)
            return;
        if (!skillData.CancelBy.Contains(conditionDisable))
            return;

        // Zero is the NONE slot type, per the inline note.
        SetSkillType(0); //None
    }

    /// <summary>
    /// Get Entity's attribute for debugging purpose.
    /// </summary>
    /// <returns></returns>
    public override Dictionary<string, object> GetObjectCurrentValue()
    {
        
        // Adds this character's hit statistics, buffs, level and per-slot skill levels to the base
        // debug values.
        Dictionary<string, object> dicValue = base.GetObjectCurrentValue();
        dicValue["S_NormalHitCount"] = m_pStatisticalComponent.NumberOfNormalAttack;
        dicValue["Buff"] = m_pBuffManager.ToString();
        dicValue["LEVEL"] = m_Level;

        // The shared builder is emptied before use. SKLEVEL then reads like "101:2,null,205:1,",
        // with one entry per slot and a trailing comma.
        JTextHelper.sb.Length = 0;
        for(int a =0; a < m_pSkillComponentDataList.Count; a++)
        {
            if(m_pSkillComponentDataList[a] != null)
            {
                JTextHelper.sb.Append(m_pSkillComponentDataList[a].SkillID+":"+m_pSkillComponentDataList[a].GetSkillLevel()+",");
            }
            else
            {
                JTextHelper.sb.Append("null,");
            }
        }
        dicValue["SKLEVEL"] = JTextHelper.sb.ToString();

        return dicValue;
    }

    public void RemoveBuffs()
    {
        m_pBuffManager.RemoveAllBuff();
    }
    public bool IsCacheBuff(ushort cacheudid)
    {
        return m_pBuffManager.IsCacheBuff(cacheudid);
    }
    public void RemoveNonePassiveBuffs()
    {
        // Called by OnEndMatch and OnEndPiece.
        m_pBuffManager.RemoveNonePassiveBuff();
    }
    public void ResetBuffs()
    {
        // Called by OnNewPiece at the start of every piece.
        m_pBuffManager.ResetBuff();
    }

    /// <summary>
    /// Same as ActionAddBuff, but the buff that is created is not returned.
    /// </summary>
    public void AddBuffs(int id,Dictionary<string,object> values)
    {
        m_pBuffManager.AddBuff(id,values);
    }

    #region Status Funx

    public override void ApplyHeal(CEntity healer, int value)
    {
        // Without a health component nothing happens, not even the base call.
        if (m_pHealthComponent == null)
            return;

        base.ApplyHeal(healer, value);
        int appliedValue;
        // The health component reports the amount it actually applied through appliedValue. Its
        // sign is dropped below, so the label shows the magnitude.
        m_pHealthComponent.Heal(healer, value, out appliedValue);

        appliedValue = Math.Abs(appliedValue);
        // An applied amount of 0 shows no label.
        if(appliedValue > 0){
            JTextAP obj = CDataManager.Instance.GetTextAPByName("_ap_txtHP Increased");

            
            AddLabelDisplay("Text","+"+appliedValue.ToString(),obj.Color, obj.Size,obj.Anim,obj.Font);
        }
    }
    public override void ReduceHeal(CEntity healer, int value)
    {
        if (m_pHealthComponent == null)
            return;

        base.ReduceHeal(healer, value);
        int appliedValue;
        // Same flow as ApplyHeal, but through Reduce and with a minus-prefixed label.
        m_pHealthComponent.Reduce(healer, value, out appliedValue);

        appliedValue = Math.Abs(appliedValue);
        if(appliedValue > 0){
             JTextAP obj = CDataManager.Instance.GetTextAPByName("_ap_txtHP Increased");
            AddLabelDisplay("Text","-"+appliedValue.ToString(),obj.Color, obj.Size,obj.Anim,obj.Font);
        }
    }

    public override void ApplyFury(float value)
    {
        if (m_pFuryComponent == null)
            return;
        // Rounded before both the base call and the component. Mathf.RoundToInt rounds halves to
        // even, so 2.5 becomes 2 and 3.5 becomes 4.
        int appliedValue = Mathf.RoundToInt(value);

        base.ApplyFury(appliedValue);
        m_pFuryComponent.Heal(appliedValue);
    }
    public void ReduceFury(float value)
    {
        if (m_pFuryComponent == null)
            return;

        int appliedValue = Mathf.RoundToInt(value);

        // The rounded value is added to current fury, so its sign decides the direction. SetFury
        // then clamps to the range 0 to max: 30 plus -45 stores 0.
        SetFury(GetFury() + appliedValue);
    }

    public void AddSpecialAttacker(int udid)
    {
        // While this list is non-empty, ApplyDamage ignores hits from any attacker not in it and
        // shows Miss instead.
        lsSpecialAttacker.Add(udid);
    }

    public void RemoveSpecialAttacker(int udid)
    {
        lsSpecialAttacker.Remove(udid);

    }

    public void ResetSpecialAttacker(int udid)
    {
        // Clears the whole list; the argument is not read.
        lsSpecialAttacker.Clear();
    }

    /// <summary>
    /// Empty by default, which lets any attacker deal damage.
    /// </summary>
    List<int> lsSpecialAttacker = new List<int>();

    public override void ApplyDamage(CCharacter attacker, EHitType hitType, Dictionary<EElemental, ushort> dicDamage, EApllyDamageCondition applyDmgCondition = EApllyDamageCondition.None, bool isShowLabel = true)
    {
        /// [0] Restrict damage when not playing
        if (!CMatchManager.Instance.IsPlaying())
            return;
        /// Increase hit count
        m_nCountHit += 1;
        /// Trigger OnAttack event
        attacker.OnAttackTrigger(this, hitType);


        // The filter runs after the hit count and the attacker's OnAttack, so a filtered hit is
        // still counted and still raises OnAttack.
        if (lsSpecialAttacker != null && lsSpecialAttacker.Count > 0 && !lsSpecialAttacker.Contains(attacker.UDID))
        {
             //skip damage when attacker are not in special list 
            if (isShowLabel)
            {
                ShowApplyDamageStatus(EHitStatus.Miss);
            }
            return;
        }
        ///[1] Damage from normal attack have a change to miss
        bool isNormalHit = false;
        // Only the four normal-attack hit types can miss; skill hit types skip the miss roll
        // entirely.
        isNormalHit = isNormalHit || (hitType == EHitType.Normal);
        isNormalHit = isNormalHit || (hitType == EHitType.AoeNormal);
        isNormalHit = isNormalHit || (hitType == EHitType.Combo);
        isNormalHit = isNormalHit || (hitType == EHitType.AoeCombol);


        if (isNormalHit)
        {
            // if conditon want to ignore miss check
            isNormalHit = ((applyDmgCondition & EApllyDamageCondition.IgnoreMissCheck) != 0);
            // isNormalHit is reused here to hold whether IgnoreMissCheck is set, so the roll runs
            // only when that flag is absent.
            if (!isNormalHit)
            {
                // Calculation Hit rate
                float hitRate           = attacker.GetCharacterData().GetChanceAccuracy();
                float evasionRate       = GetCharacterData().GetChanceEvasion();
                // Evasion is subtracted from accuracy and the result is clamped to 0..1. Accuracy
                // 0.9 and evasion 0.25 give 0.65. Any roll result other than 1 counts as a miss.
                hitRate -= evasionRate;
                hitRate = Mathf.Clamp(hitRate, 0, 1);
                int counter = CGameUtility.LogicalRandomChance(hitRate);
                if (counter != 1)
                {// evade
                    if (isShowLabel)
                    {
                        ShowApplyDamageStatus(EHitStatus.Miss);
                    }
                    return;
                }
                
            }
        }

        // Process Logical before apply damage
        CCharacterData attackerData = attacker.GetCharacterData();
        // Each element entry is handled separately, so one hit can produce several damage labels
        // and several OnReceiveDamage events.
        foreach (var dmg in dicDamage)
        {
            EElemental damageType = dmg.Key;
            ushort damage = dmg.Value;

            // Damage power for the normal types, skill power for the skill types, and 1 for any
            // other type. Here it only decides whether the element is applied.
            float damagePower = 1;
            switch (hitType)
            {
                case EHitType.Normal:
                case EHitType.Combo:
                case EHitType.AoeNormal:
                case EHitType.AoeCombol:
                    damagePower = attackerData.GetDamagePower(damageType);
                    break;
                case EHitType.Skill:
                case EHitType.AoeSkill:// Damage Skill//
                    damagePower = attackerData.GetSkillPower(damageType);
                    break;
            }


            // An element with zero power or zero amount is skipped without a label. An element the
            // target is immune to shows Miss instead.
            if (damagePower > 0 && damage > 0)
            {
                // apply damage from each damage element
                if(!IsIgnoreDamageElement(damageType))
                {
                    ApplyDamageWithElemental(attacker,hitType, damageType, damage,applyDmgCondition,isShowLabel);
                }else if (isShowLabel){
                    ShowApplyDamageStatus(EHitStatus.Miss);
                }
            }
        }
        // trigger attacked event
        OnAttackedTrigger(attacker, hitType, dicDamage);
    }

    ///[1] Before apply damage Process
    private void ApplyDamageWithElemental(CCharacter attacker,EHitType hitType, EElemental damageType, ushort damage, EApllyDamageCondition applyDmgCondition, bool isShowLabel)
    {

        // A dead target receives no further elemental damage and raises no OnReceiveDamage.
        if (!IsAlive())
            return;

        if (m_pDamageComponent == null)
        {
            return;
        }

        if (damage <= 0)
            return;

        //===
        CCharacterData attackerData = attacker.GetCharacterData();

        float damagePower = attackerData.GetDamagePower(damageType);


        // apply damage from each damage element and overall damage
        // Apply damage
        // for skill attack , Normal attack should be called only once

        ushort finalEffectiveDamage = 0;
        // The damage component returns the hit status flags and outputs the effective amount used
        // by the event and the label.
        EHitStatus hitStatus = m_pDamageComponent.ApplyDamage(hitType, attacker, damageType, damage,out finalEffectiveDamage, applyDmgCondition);

        OnReceiveDamageTrigger(attacker, finalEffectiveDamage, hitType);

        // The event fires even when labels are suppressed.
        if (!isShowLabel)
            return;


        // Show damage label
        ShowApplyDamageStatus(hitStatus, finalEffectiveDamage, damageType);
    }

    /// <summary>
    /// Status-only label used for misses and blocks. Block wins when both bits are set; any other
    /// status only logs a warning.
    /// </summary>
    private void ShowApplyDamageStatus(EHitStatus status)
    {
        /// 2 Status final only one 
        // belong SingleHit
        if(( status & (EHitStatus.Block)) != 0)
        {
            JTextAP obj = CDataManager.Instance.GetTextAPByName("_ap_txtBlock");
            AddLabelDisplay("Text",m_dicFormatCodeHitStatus[(int)EHitStatus.Block]+CLanguageManager.LoadKey("_ap_txtBlock"),obj.Color, obj.Size,obj.Anim,obj.Font);
        }
        else if (( status & (EHitStatus.Miss)) != 0) //[1]
        {
            
            JTextAP obj = CDataManager.Instance.GetTextAPByName("_ap_txtMiss");
            AddLabelDisplay("Text",m_dicFormatCodeHitStatus[(int)EHitStatus.Miss]+CLanguageManager.LoadKey("_ap_txtMiss"),obj.Color, obj.Size,obj.Anim,obj.Font);
        }
        else
        {
            Debug.LogWarning("[CCharacter] ShowApplyDamageStatus(). This case not set. Apply damage status: " + (int)status);
        }
    }

    // Show damage to Client

    private void ShowApplyDamageStatus(EHitStatus status, ushort damage, EElemental damageType)
    {
        // Status bits are checked in priority order: Absorb, Critical, PierceResistance, Greater,
        // Less, and then exactly 0. Only the first match builds a label. Any other combination
        // leaves color empty, so nothing is shown.
        string formatting = string.Empty;
        string color = string.Empty;
        /// 2 Status final only one 
        // belong SingleHit
        if ((status & (EHitStatus.Absorb)) != 0)
        {
            formatting = string.Empty;
            formatting += m_dicFormatCodeHitStatus[(int)EHitStatus.Absorb];
            formatting += CLanguageManager.LoadKey("_ap_txtAbsorb");

            color = "_ap_txtAbsorb";
        }
        else if ((status & EHitStatus.Critical) != 0)
        {
            formatting = string.Empty;
            formatting += m_dicFormatCodeHitStatus[(int)EHitStatus.Critical];
            // A critical label shows the critical code followed by the amount, with no element
            // code.
            formatting += damage.ToString();
            color = "_ap_txtCritical";
        }
        else if ((status & EHitStatus.PierceResistance) != 0)
        {
            // A pierce also spawns a particle on this character, and its code comes after the
            // amount.
            CPoolerManager.Instance.UseParticle(this, "226", 0);

            formatting = string.Empty;
            formatting += damage.ToString();
            formatting += m_dicFormatCodeHitStatus[(int)EHitStatus.PierceResistance];
            color = "_ap_txtPierce";
        }
        else if ((status & EHitStatus.Greater) != 0)
        {
            formatting = string.Empty;
            formatting += m_dicFormatCodeDamageStatus[(int)damageType];
            formatting += damage.ToString();
            formatting += m_dicFormatCodeHitStatus[(int)EHitStatus.Greater];
            // The style key is built from the element name. A Fire hit of 120 flagged Greater
            // shows the Fire code, then "120", then the Greater code, styled with key
            // "_ap_txtFire".
            color = "_ap_txt" + damageType;
        }
        else if ((status & EHitStatus.Less) != 0)
        {
            formatting = string.Empty;
            formatting += m_dicFormatCodeDamageStatus[(int)damageType];
            formatting += damage.ToString();
            formatting += m_dicFormatCodeHitStatus[(int)EHitStatus.Less];
            color = "_ap_txt" + damageType;
        }
        else if ((int)status == 0)
        {
            // A plain hit shows the element code followed by the amount.
            formatting = string.Empty;
            formatting += m_dicFormatCodeDamageStatus[(int)damageType];
            formatting += damage.ToString();
            color = "_ap_txt" + damageType;
        }

        if(color == string.Empty)
        {
            return;
        }

        JTextAP obj = CDataManager.Instance.GetTextAPByName(color);
        // Missing styling is logged and the label is dropped.
        if(obj == null)
        {
            JLog.Log(-1,"Missing TextAP "+ color);
            return;
        }
        AddLabelDisplay("Text",formatting,obj.Color, obj.Size,obj.Anim,obj.Font);
    }

    #endregion

    public override string GetQuestTargetID()
    {
        // The quest target id is the character data's _ID.
        return GetCharacterData()._ID;
    }

    /// <summary>
    /// Activates a skill by id. GetSkillData finds it in this character's slots, or clones it from
    /// the catalog into a new slot at the given level. The skill's selectors then run in order
    /// until one yields a living unit. With no unit nothing spawns; otherwise the slot type picks
    /// the spawn call, and AREA aims at the unit's position.
    /// </summary>
    public void ActiveSkillID(int skillid, int level, Dictionary<string, object> parameters = null)
    {
        // This overload rejects only a negative id or a negative level.
        if (!IsSkillActive(skillid, level))
            return;
        // Stored in m_pSkillData even when no target is found below, so a later move can still
        // cancel it.
        m_pSkillData            = GetSkillData(skillid, level);
        if (m_pSkillData == null)
            return;
        CEntity info = null;
        INpcSelector selector = null;
        if (m_pSkillData.ListTargetSelector != null && m_pSkillData.ListTargetSelector.Count > 0)
        {
            for (int i = 0; i < m_pSkillData.ListTargetSelector.Count; i++)
            {
                // Select target until get result // only 1 skill type that need this
                if (info != null && info.IsAlive())
                    continue;

                selector = CSelectCharacterFactory.Create(m_pSkillData.ListTargetSelector[i]);
                if (selector != null)
                {
                    info                = selector.SelectUnit(this);
                }
            }
        }

        if (info == null)
        {
            return;
        }

        switch (m_pSkillData.SkillType)
        {
            case ESkillSlotType.INSTANT:
            case ESkillSlotType.INSTANT_NOT_INTERRUPT:
                {
                    CPoolerSkill.Instance.SpawnSkill(UDID, m_pSkillData.SkillID, m_pSkillData.GetSkillLevel(),info.UDID, EAction.SKILL_SPAWN_INSTANCE, parameters);
                }
                break;
            case ESkillSlotType.UNIT:
                {
                    CPoolerSkill.Instance.SpawnSkill(UDID, m_pSkillData.SkillID, m_pSkillData.GetSkillLevel(),info.UDID, EAction.SKILL_SPAWN_TARGETENTITY, parameters);
                }
                break;
            case ESkillSlotType.AREA:
                {
                    CPoolerSkill.Instance.SpawnSkill(UDID, m_pSkillData.SkillID, m_pSkillData.GetSkillLevel(),info.GetPosition(),info.UDID, parameters);
                }
                break;
            case ESkillSlotType.PASSIVE:
                {
                    // PASSIVE spawns like INSTANT, but the caller's parameters are not passed on.
                    CPoolerSkill.Instance.SpawnSkill(UDID, m_pSkillData.SkillID, m_pSkillData.GetSkillLevel(), info.UDID,EAction.SKILL_SPAWN_INSTANCE, null);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Same as ActiveSkillID but works on an existing slot. IsSkillActive(index) checks bounds, a
    /// non-null slot and the slot's own active flag. Only INSTANT, INSTANT_NOT_INTERRUPT, UNIT and
    /// AREA have spawn cases here.
    /// </summary>
    public void ActiveSkillIndex(int index, Dictionary<string, object> parameters = null)
    {
        if (!IsSkillActive(index))
            return;
        m_pSkillData = m_pSkillComponentDataList[index];
        CEntity info = null;
        INpcSelector selector = null;
        if (m_pSkillData.ListTargetSelector != null && m_pSkillData.ListTargetSelector.Count > 0)
        {
            for (int i = 0; i < m_pSkillData.ListTargetSelector.Count; i++)
            {
                // Select target until get result // only 1 skill type that need this
                if (info != null && info.IsAlive())
                    continue;

                selector = CSelectCharacterFactory.Create(m_pSkillData.ListTargetSelector[i]);
                if (selector != null)
                {
                    info                = selector.SelectUnit(this);
                }
            }
        }

        if (info == null)
        {
            return;
        }

        switch (m_pSkillData.SkillType)
        {
            case ESkillSlotType.INSTANT:
            case ESkillSlotType.INSTANT_NOT_INTERRUPT:
                {
                    CPoolerSkill.Instance.SpawnSkill(UDID, m_pSkillData.SkillID, m_pSkillData.GetSkillLevel(),info.UDID, EAction.SKILL_SPAWN_INSTANCE, parameters);
                }
                break;
            case ESkillSlotType.UNIT:
                {
                    CPoolerSkill.Instance.SpawnSkill(UDID, m_pSkillData.SkillID, m_pSkillData.GetSkillLevel(),info.UDID, EAction.SKILL_SPAWN_TARGETENTITY, parameters);
                }
                break;
            case ESkillSlotType.AREA:
                {
                    CPoolerSkill.Instance.SpawnSkill(UDID, m_pSkillData.SkillID, m_pSkillData.GetSkillLevel(),info.GetPosition(),info.UDID, parameters);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Spawns a sub-skill. Its target is the entity with targetUDID, and the sub-skill's selectors
    /// run only when that lookup finds nothing. The spawn uses the sub-skill's id with the parent
    /// skill's level and slot type. Both ids go through GetSkillData, so an id not yet in the slots
    /// is added as a new slot.
    /// </summary>
    public void ActiveSubSkill(int skillID, int subSkillID, ushort targetUDID, Dictionary<string, object> parameters = null)
    {
        bool isCalling = false;
        CEntity info = null;
        INpcSelector selector = null;
        m_pSkillData            = GetSkillData(skillID);
        m_pSubSkillData         = GetSkillData(subSkillID);
        // info has not been assigned yet, so the UDID lookup always runs.
        isCalling = info == null;
        if (isCalling)
        {
            info = CEntityManager.Instance.FindEntityByUDID(targetUDID);
        }
        isCalling = info == null;
        isCalling = isCalling && m_pSubSkillData.ListTargetSelector!=null;
        isCalling = isCalling && m_pSubSkillData.ListTargetSelector.Count > 0;
        if ( isCalling )
        {
            for (int i = 0; i < m_pSubSkillData.ListTargetSelector.Count; i++)
            {
                // Select target until get result // only 1 skill type that need this
                isCalling = !(info == null);
                // At this point isCalling means a living target is already held, so the selector
                // is skipped.
                isCalling = isCalling && info.IsAlive();
                if (isCalling )
                    continue;

                selector = CSelectCharacterFactory.Create(m_pSubSkillData.ListTargetSelector[i]);
                if (selector != null)
                {
                    info                = selector.SelectUnit(this);
                }
            }
        }

        isCalling = info == null;
        if ( isCalling )
        {
            return;
        }

        switch (m_pSkillData.SkillType)
        {
            case ESkillSlotType.INSTANT:
            case ESkillSlotType.INSTANT_NOT_INTERRUPT:
                {
                    // The sub-skill id is spawned at the parent skill's level.
                    CPoolerSkill.Instance.SpawnSkill(UDID, m_pSubSkillData.SkillID, m_pSkillData.GetSkillLevel(),info.UDID, EAction.SKILL_SPAWN_INSTANCE, parameters);
                }
                break;
            case ESkillSlotType.UNIT:
                {
                    CPoolerSkill.Instance.SpawnSkill(UDID, m_pSubSkillData.SkillID, m_pSkillData.GetSkillLevel(),info.UDID, EAction.SKILL_SPAWN_TARGETENTITY, parameters);
                }
                break;
            case ESkillSlotType.AREA:
                {
                    CPoolerSkill.Instance.SpawnSkill(UDID, m_pSubSkillData.SkillID, m_pSkillData.GetSkillLevel(),info.GetPosition(),info.UDID, parameters);
                }
                break;
            case ESkillSlotType.PASSIVE:
                {
                    CPoolerSkill.Instance.SpawnSkill(UDID, m_pSubSkillData.SkillID, m_pSkillData.GetSkillLevel(),info.UDID, EAction.SKILL_SPAWN_INSTANCE, parameters);
                }
                break;
            default:
                break;
        }
    }

    //get Active SkillData
    

    private CSkillComponentData GetSkillData(int  skillID,int level = 1)
    {
        
        // Searches this character's slots first, ignoring level; a slot that is found keeps its
        // own level.
        CSkillComponentData obj = null;
        if (m_pSkillComponentDataList != null)
        {
            for (int i = 0, size = m_pSkillComponentDataList.Count; i < size; i++)
            {
                if (m_pSkillComponentDataList[i] == null)
                    continue;
                if (m_pSkillComponentDataList[i].SkillID != skillID)
                    continue;
                obj = m_pSkillComponentDataList[i];
                break;
            }
        }
        if (obj == null)
        {
            // Otherwise the first catalog entry with this id is cloned into a new slot appended at
            // the end at the given level; with 3 slots it lands at index 3. An id found in neither
            // place returns null.
            int size = CDataManager.Instance.ListSkillComponentData.Count, i;
            for (i = 0; i < size; i++)
            {
                if (CDataManager.Instance.ListSkillComponentData[i].SkillID != skillID)
                    continue;
                SkillComponentDataList.Add(null);
                obj = CDataManager.Instance.ListSkillComponentData[i];
                obj = SetSkillComponent(SkillComponentDataList.Count - 1, obj,level);
                break;
            }
        }
        return obj;
    }

    #region Object Diff Value Property
    public byte GetFSMState()
    {
        return m_nFSMState.CurrentValue;
    }

    public void SetFSMState(byte val)
    {
        // The FSM state is synced; OnDeserializeComplete pushes the received value into the
        // controller.
        m_nFSMState.SetValue(val);
    }


    /// <summary>
    /// Take damage Funzx
    /// </summary>
    /// <returns></returns>
    public CDamageComponent GetDamageComponent()
    {
        return m_pDamageComponent;
    }
    public CCharacterData GetCharacterData()
    {
        // Returns null if the entity data is not CCharacterData.
        return m_pEntityData as CCharacterData;
    }
    public void SetCharacterData(CCharacterData charData)
    {
        // Order matters: the data is stored before OnNewCharacterData runs, because its SetHealth
        // and SetShield calls read GetCharacterData.
        m_pEntityData = charData;
        // Snapshot for IsSlow, taken on each assignment. Later speed changes from buffs do not
        // move it.
        m_DefaultMovingSpeed = charData.GetMovementSpeed();
        OnNewCharacterData(charData);

        // Runs on every assignment, after the reset, so the stat fields of the new data are the
        // ones registered.
        RegisterObjectData();

    }

    public override void SetActive(bool value)
    {
        // Toggles the controller's game object.
        m_charController.gameObject.SetActive(value);
    }


    public bool GetDoReceiveMoveInput()
    {
        return m_DidReceiveMoveInput;
    }

    public void SetDoReceivedMoveInput(bool temp)
    {
        m_DidReceiveMoveInput = temp;
    }

    /// <summary>
    /// Type of target that character is selecting now
    /// </summary>
    /// <returns></returns>
    public override ETargetType GetTargetType()
    {
        return (ETargetType)m_nTargetType.CurrentValue;
    }

    public override void SetTargetType(ETargetType entityType)
    {
        // Returns early when the type is unchanged, so controller memory is left untouched.
        if (m_nTargetType.CurrentValue == (byte)entityType)
            return;
        if (m_charController.Memories != null)
        {
            // "LastTarget" receives the target type here but the target entity in SetTargetUDID.
            // Whichever of the two setters ran last decides its value.
            m_charController.Memories["LastTarget"] = entityType;
        }
        m_nTargetType.SetValue((byte)entityType);
    }

    /// <summary>
    /// UDID of target that character is selecting now
    /// </summary>
    /// <returns></returns>
    public override ushort GetTargetUDID()
    {
        return m_nTargetUDID.CurrentValue;
    }

    /// <summary>
    /// Set Target that we send action command selection 
    /// </summary>
    /// <param name="targetUDID"></param>
    public override void SetTargetUDID(ushort targetUDID)
    {
        // The lookup happens before storing, so the memory gets the entity, or null for an unknown
        // UDID. The UDID is stored either way.
        CEntity target = CEntityManager.Instance.FindEntityByUDID(targetUDID);
        if (m_charController.Memories != null)
        {
            m_charController.Memories["LastTarget"] = target;
        }
        m_nTargetUDID.SetValue(targetUDID);

        if (target != null)
        {
            OnSwitchTargetTrigger(target);
        }
    }

    public override CEntity GetTargetEntity()
    {
        return CEntityManager.Instance.FindEntityByUDID(m_nTargetUDID.CurrentValue);
    }

    public override void SetTargetEntity(CEntity entity)
    {
        // A null entity maps to UDID 0. The value is written only when it changes. No
        // OnSwitchTarget is raised and controller memory is not touched.
        ushort newUDID = 0;
        if (entity == null)
        {
            newUDID = 0;
        }
        else
        {
            newUDID = entity.UDID;
        }
        if (newUDID != m_nTargetUDID.CurrentValue)
        {
            m_nTargetUDID.SetValue(newUDID);
        }
    }

    public override ushort GetTargetUDIDFromUser()
    {
        return m_nTargetUDIDFromUser.CurrentValue;
    }
    public override void SetTargetUDIDFromUser(ushort targetID)
    {
        m_nTargetUDIDFromUser.SetValue(targetID);
    }

    public override CEntity GetTargetEntityFromUser()
    {
        return CEntityManager.Instance.FindEntityByUDID(m_nTargetUDIDFromUser.CurrentValue);
    }

    public override void SetTargetEntityFromUser(CEntity entity)
    {
        // A null entity is stored as UDID 0.
        if (entity == null)
        {
            m_nTargetUDIDFromUser.SetValue(0);
        }
        else
        {
            m_nTargetUDIDFromUser.SetValue(entity.UDID);
        }
    }

    /// <summary>
    /// Target position of selected position if TargetType is positon
    /// </summary>
    /// <returns></returns>
    public override Vector3 GetTargetPoint()
    {
        return m_vTargetPos.CurrentValue;
    }

    /// <summary>
    /// Set the Target that we send acton command selecttion
    /// </summary>
    /// <param name="position"></param>
    public override void SetTargetPoint(Vector3 position)
    {
        m_vTargetPos.SetValue(position);
    }

    public void SetWayPointCount(ushort i)
    {
    }

    /// <summary>
    /// Element of damage of character in this stage
    /// </summary>
    /// <returns>Element of damage</returns>
    public override EElemental GetElement()
    {
        // Falls back to Physical when there is no character data.
        CCharacterData data = GetCharacterData();
        if (data != null)
        {
            return data.GetElemental();
        }
        return EElemental.Physical;
    }

    public override int GetHealth()
    {
        return m_nHealth.CurrentValue;
    }
    public override float GetHealthPercentage()
    {
        // Divides by maximum HP from the data: 250 / 1000 gives 0.25.
        return (float)m_nHealth.CurrentValue / GetCharacterData().GetHP();
    }
    public override void SetHealth(float value)
    {
        // Rounds first, then returns early if the value equals current health, before any
        // clamping. The value is then clamped to the range 0 to max HP, so with max 1000 a value
        // of 1200.4 stores 1000.
        int appliedHealth = Mathf.RoundToInt(value);

        if (m_nHealth.CurrentValue == appliedHealth)
            return;

        int fixHealth = Mathf.RoundToInt(GetCharacterData().GetHP());
        appliedHealth = Mathf.Min(appliedHealth, fixHealth);
        appliedHealth = Mathf.Max(appliedHealth, 0);
        m_nHealth.SetValue(appliedHealth);
        OnHPChangeTrigger(appliedHealth);
        OnPercentHPChangeTrigger(GetHealthPercentage());
        // Death events fire when a change lands at 0. Setting 0 a second time hits the early
        // return above, so it fires only once.
        if (appliedHealth <= 0)
        {
            // The killer comes from the damage component. A null killer still raises OnKilled, but
            // no OnKill.
            OnKilledTrigger(m_pDamageComponent.KillerEntity);
            CCharacter killer = m_pDamageComponent.KillerEntity;
            if (killer != null)
            {
                killer.OnKillTrigger(this);
            }
        }
    }
    public void DirtySetHealth(float value)
    {
        // Stores the rounded value with no clamping, no equality check and no events.
        int appliedHealth = Mathf.RoundToInt(value);
        m_nHealth.SetValue(appliedHealth);
    }

    public override ushort GetShield(EElemental type)
    {
        // Element values outside the eight listed return 0.
        switch (type)
        {
            case EElemental.Physical:
                return m_nShieldPhysical.CurrentValue;
            case EElemental.Fire:
                return m_nShieldFire.CurrentValue;
            case EElemental.Ice:
                return m_nShieldIce.CurrentValue;
            case EElemental.Lightning:
                return m_nShieldLightning.CurrentValue;
            case EElemental.Poison:
                return m_nShieldPoison.CurrentValue;
            case EElemental.Darkness:
                return m_nShieldDarkness.CurrentValue;
            case EElemental.Arcane:
                return m_nShieldArcane.CurrentValue;
            case EElemental.Light:
                return m_nShieldLight.CurrentValue;
            default:
                return 0;
        }
    }

    public override void SetShield(EElemental type, ushort value)
    {
        value = Math.Max(value, (ushort)0);
        value = Math.Min(value, ushort.MaxValue);
        // Writes the element's synced shield and raises that element's event. An element outside
        // the eight cases is ignored.
        switch (type)
        {
            case EElemental.Physical:
                m_nShieldPhysical.SetValue(value);
                OnPhysicalShieldChangeTrigger(value);
                break;
            case EElemental.Fire:
                m_nShieldFire.SetValue(value);
                OnFireShieldChangeTrigger(value);
                break;
            case EElemental.Ice:
                m_nShieldIce.SetValue(value);
                OnIceShieldChangeTrigger(value);
                break;
            case EElemental.Lightning:
                m_nShieldLightning.SetValue(value);
                OnLightningShieldChangeTrigger(value);
                break;
            case EElemental.Poison:
                m_nShieldPoison.SetValue(value);
                OnPoisonShieldChangeTrigger(value);
                break;
            case EElemental.Darkness:
                m_nShieldDarkness.SetValue(value);
                OnDarknessShieldChangeTrigger(value);
                break;
            case EElemental.Arcane:
                m_nShieldArcane.SetValue(value);
                OnArcaneShieldChangeTrigger(value);
                break;
            case EElemental.Light:
                m_nShieldLight.SetValue(value);
                OnLightShieldChangeTrigger(value);
                break;

        }
    }

    public override float GetShieldPercentage(EElemental type)
    {
        switch (type)
        {
            case EElemental.Physical:
                // Ratio to the data's shield for the same element: 30 of 120 gives 0.25.
                return (float)m_nShieldPhysical.CurrentValue / GetCharacterData().GetShield(type);
            case EElemental.Fire:
                return (float)m_nShieldFire.CurrentValue / GetCharacterData().GetShield(type);
            case EElemental.Ice:
                return (float)m_nShieldIce.CurrentValue / GetCharacterData().GetShield(type);
            case EElemental.Lightning:
                return (float)m_nShieldLightning.CurrentValue / GetCharacterData().GetShield(type);
            case EElemental.Poison:
                return (float)m_nShieldPoison.CurrentValue / GetCharacterData().GetShield(type);
            case EElemental.Darkness:
                return (float)m_nShieldDarkness.CurrentValue / GetCharacterData().GetShield(type);
            case EElemental.Arcane:
                return (float)m_nShieldArcane.CurrentValue / GetCharacterData().GetShield(type);
            case EElemental.Light:
                return (float)m_nShieldLight.CurrentValue / GetCharacterData().GetShield(type);
            default:
                return 0f;
        }
    }

    public override int GetFury()
    {
        return m_fFury.CurrentValue;
    }
    public override void SetFury(float value)
    {
        // Same pattern as SetHealth: round, return if unchanged, then clamp to the range 0 to max
        // fury. With max 100, a value of 150 stores 100 and raises OnFuryFull; a value of 40
        // raises OnFuryNotFull.
        int appliedFury = Mathf.RoundToInt(value);

        if (m_fFury.CurrentValue == appliedFury)
            return;

        int fixFury = Mathf.RoundToInt(GetCharacterData().GetFury());
        appliedFury = Mathf.Min(appliedFury, fixFury);
        appliedFury = Mathf.Max(appliedFury, 0);
        m_fFury.SetValue(appliedFury);
        OnFuryChangeTrigger(UDID);
        if(appliedFury<fixFury)
        {
            OnFuryNotFullTrigger(UDID);
        }else{
            OnFuryFullTrigger(UDID);
        }
    }
    public void DirtySetFurry(float value)
    {
        // Stores the rounded value with no clamping and no events.
        int appliedFury = Mathf.RoundToInt(value);
        m_fFury.SetValue(appliedFury);
    }

    public bool GetBoostingMovement()
    {
        return m_IsBoostingMovement.CurrentValue;
    }

    public void SetBoostingMovement(bool value)
    {
        m_IsBoostingMovement.SetValue(value);
    }

    public override bool GetAutoPlaySkill()
    {
        // Only exactly 1 counts as on.
        return m_fAutoPlaySkill.CurrentValue == 1 ? true : false;
    }
    public override void SetAutoPlaySkill(bool value)
    {
        if (value == true)
        {
            m_fAutoPlaySkill.SetValue(1);
        }
        else
        {
            m_fAutoPlaySkill.SetValue(0);
        }
        // Also raises OnFuryChange with the UDID, whether or not the value changed.
        OnFuryChangeTrigger(UDID);
    }

    public override void SetIAS(float IAS)
    {
        // The value is written first and then corrected, so 450 stores 450 and then 400, and -150
        // ends as -100.
        m_fIAS.SetValue(IAS);
        if (m_fIAS.CurrentValue > 400f)
        {
            m_fIAS.SetValue(400f);
        }
        else if (m_fIAS.CurrentValue < -100f)
        {
            m_fIAS.SetValue(-100f);
        }
    }

    public bool IsSlow()
    {
        // Casts the entity data directly. Returns true when the current movement speed is below
        // the snapshot taken in SetCharacterData.
        if(((CCharacterData)m_pEntityData).GetMovementSpeed() < m_DefaultMovingSpeed)
        {
            return true;
        }
        return false;
    }

    public override float GetIAS()
    {
        return m_fIAS.CurrentValue;
    }

    public override void SetDefaultIAS()
    {
        m_fIAS.SetValue(0f);
    }

    public override ESkillSlotType GetSkillType()
    {
        return (ESkillSlotType)m_nSkillType.CurrentValue;
    }
    public override void SetSkillType(ESkillSlotType skillType)
    {
        m_nSkillType.SetValue((byte)skillType);
    }

    public override void SetStunPhysicalValue(Dictionary<string, object> values)
    {
        // Keeps its own copy, reused across calls and emptied first. Later changes to the caller's
        // dictionary therefore do not reach it.
        if (m_nStunPhysicalValues == null)
        {
            m_nStunPhysicalValues = new Dictionary<string, object>();
        }
        else
        {
            m_nStunPhysicalValues.Clear();
        }
        foreach (var item in values)
        {
            m_nStunPhysicalValues.Add(item.Key, item.Value);
        }
    }
    #endregion

    public override Dictionary<string, object> GetStunPhysicalValue()
    {
        // Returns the internal dictionary itself, or null before the first set.
        return m_nStunPhysicalValues;
    }

    #region ParticleGameObject Method

    public void AddParticleGameobject(GameObject go)
    {
        // Only objects carrying CPoolerObjectParticle are tracked; the same object can be added
        // twice.
        if (go == null || go.GetComponent<CPoolerObjectParticle>() == null)
            return;

        m_lsParticleGameObject.Add(go);
    }

    public void RemoveParticleGameobject(GameObject go)
    {
        if (go == null || go.GetComponent<CPoolerObjectParticle>() == null)
            return;

        m_lsParticleGameObject.Remove(go);
    }

    public GameObject GetParticleGameobject(ushort udid)
    {
        for (int i = 0; i < m_lsParticleGameObject.Count; i++)
        {
            // Every tracked object is assumed to carry the particle component. The first match
            // wins.
            if (m_lsParticleGameObject[i].GetComponent<CPoolerObjectParticle>().LogicUDID == udid)
            {
                return m_lsParticleGameObject[i];
            }
        }
        return null;
    }

    public GameObject GetParticleGameobject(ushort id, ushort idProfile)
    {
        for (int i = 0; i < m_lsParticleGameObject.Count; i++)
        {
            // Compares against the first profile in the particle's profile list only.
            if (m_lsParticleGameObject[i].GetComponent<CPoolerObjectParticle>().ParticleInfo.id == id &&
                m_lsParticleGameObject[i].GetComponent<CPoolerObjectParticle>().ParticleInfo.listprofile[0].id == idProfile)
            {

                GameObject go = m_lsParticleGameObject[i];

                return go;
            }
        }
        return null;
    }
    public bool IsParticleGameobjectExists(ushort id, ushort idProfile)
    {
        for (int i = 0; i < m_lsParticleGameObject.Count; i++)
        {
            if (m_lsParticleGameObject[i].GetComponent<CPoolerObjectParticle>().ParticleInfo.id == id &&
                m_lsParticleGameObject[i].GetComponent<CPoolerObjectParticle>().ParticleInfo.listprofile[0].id == idProfile)
            {

                // The first match decides: if it is not alive the result is false, even if a later
                // entry matches and is alive.
                if (m_lsParticleGameObject[i].GetComponent<CPoolerObjectParticle>().isAlive)
                {
                    return true;
                }
                else return false;
            }
        }
        return false;
    }

    public int GetParticleGameObjectCount(GameObject go)
    {
        if (go == null || go.GetComponent<CPoolerObjectParticle>() == null)
            return 0;

        // Null or component-less objects count as 0, which makes the remove-count handlers remove
        // them from the list.
        return go.GetComponent<CPoolerObjectParticle>().GetCount();
    }
    #endregion

    #region Temp Order
    public void MPForceDie()
    {
        // Raises OnKilled with this character as killer and notifies the replay manager, without
        // changing health.
        OnKilledTrigger(this);
    }
    #endregion

    #region Condition Funx
    public override int AddSetAnimCount()
    {
        // Adds one to the set-animation counter. The return value is always 1.
        float newValue = 0;
        newValue = m_nSetAnimCount.CurrentValue;
        newValue += 1;
        m_nSetAnimCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveSetAnimCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nSetAnimCount.CurrentValue - count;
        // Never goes below 0, so removing more than was added just ends at 0.
        newValue = Math.Max(newValue, 0);
        m_nSetAnimCount.SetValue(newValue);
    }
    public override bool IsSetAnim()
    {
        return m_nSetAnimCount.CurrentValue > 0;
    }
    public override int AddStunCount()
    {
        // Stacked stuns: two Add calls give 2, one Remove leaves 1, and IsStun stays true until
        // the second Remove.
        float newValue = 0;
        newValue = m_nStunCount.CurrentValue;
        newValue += 1;
        m_nStunCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveStunCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nStunCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nStunCount.SetValue(newValue);
    }
    public override bool IsStun()
    {
        return m_nStunCount.CurrentValue > 0;
    }
    public override int AddTieCount()
    {
        float newValue = 0;
        newValue = m_nTieCount.CurrentValue;
        newValue += 1;
        m_nTieCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveTieCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nTieCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nTieCount.SetValue(newValue);
    }
    public override bool IsTie()
    {
        return m_nTieCount.CurrentValue > 0;
    }
    public override int AddSleepCount()
    {
        float newValue = 0;
        newValue = m_nSleepCount.CurrentValue;
        newValue += 1;
        m_nSleepCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveSleepCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nSleepCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nSleepCount.SetValue(newValue);
    }
    public override bool IsSleep()
    {
        return m_nSleepCount.CurrentValue > 0;
    }
    public override int AddImmortalCount()
    {
        // DamageCalculationStep reads IsImmortal and keeps health at 1 or more while this counter
        // is above 0.
        float newValue = 0;
        newValue = m_nImmortalCount.CurrentValue;
        newValue += 1;
        m_nImmortalCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveImmortalCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nImmortalCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nImmortalCount.SetValue(newValue);
    }
    public override bool IsImmortal()
    {
        return m_nImmortalCount.CurrentValue > 0;
    }

    public override int AddIgnorePhysicDamageCount()
    {
        // The physical ignore counter follows the same add, remove and floor-at-0 rule as the
        // other element counters.
        float newValue = 0;
        newValue = m_nIgnoreDamagePhysicCount.CurrentValue;
        newValue += 1;
        m_nIgnoreDamagePhysicCount.SetValue(newValue);
        return 1;
    }

    public override void RemoveIgnorePhysicDamageCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nIgnoreDamagePhysicCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nIgnoreDamagePhysicCount.SetValue(newValue);
    }

    /// <summary>
    /// Each element has its own counter. ApplyDamage shows Miss instead of applying an element the
    /// target currently ignores.
    /// </summary>
    public override bool IsIgnoreDamageElement(EElemental element)
    {
        switch (element)
        {
            case EElemental.Arcane:
                {
                    return m_nIgnoreDamageArcaneCount.CurrentValue > 0;
                }
            case EElemental.Darkness:
                {
                    return m_nIgnoreDamageDarknessCount.CurrentValue > 0;
                }
            case EElemental.Fire:
                {
                    return m_nIgnoreDamageFireCount.CurrentValue > 0;
                }
            case EElemental.Ice:
                {
                    return m_nIgnoreDamageIceCount.CurrentValue > 0;
                }
            case EElemental.Light:
                {
                    return m_nIgnoreDamageLightCount.CurrentValue > 0;
                }
            case EElemental.Lightning:
                {
                    return m_nIgnoreDamageLightningCount.CurrentValue > 0;
                }
            case EElemental.Physical:
                {
                    return m_nIgnoreDamagePhysicCount.CurrentValue > 0;
                }
            case EElemental.Poison:
                {
                    return m_nIgnoreDamagePoisonCount.CurrentValue > 0;
                }
            default:
                return false;
        }
    }

    public override int AddIgnoreFireDamageCount()
    {
        // Fire, Ice, Lightning, Poison, Darkness, Arcane and Light each repeat the same increment
        // and floored-decrement pattern on their own counter.
        float newValue = 0;
        newValue = m_nIgnoreDamageFireCount.CurrentValue;
        newValue += 1;
        m_nIgnoreDamageFireCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveIgnoreFireDamageCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nIgnoreDamageFireCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nIgnoreDamageFireCount.SetValue(newValue);
    }
    public override int AddIgnoreIceDamageCount()
    {
        float newValue = 0;
        newValue = m_nIgnoreDamageIceCount.CurrentValue;
        newValue += 1;
        m_nIgnoreDamageIceCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveIgnoreIceDamageCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nIgnoreDamageIceCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nIgnoreDamageIceCount.SetValue(newValue);
    }
    public override int AddIgnoreLightningDamageCount()
    {
        float newValue = 0;
        newValue = m_nIgnoreDamageLightningCount.CurrentValue;
        newValue += 1;
        m_nIgnoreDamageLightningCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveIgnoreLightningDamageCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nIgnoreDamageLightningCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nIgnoreDamageLightningCount.SetValue(newValue);
    }
    public override int AddIgnorePoisonDamageCount()
    {
        float newValue = 0;
        newValue = m_nIgnoreDamagePoisonCount.CurrentValue;
        newValue += 1;
        m_nIgnoreDamagePoisonCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveIgnorePoisonDamageCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nIgnoreDamagePoisonCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nIgnoreDamagePoisonCount.SetValue(newValue);
    }
    public override int AddIgnoreDarknessDamageCount()
    {
        float newValue = 0;
        newValue = m_nIgnoreDamageDarknessCount.CurrentValue;
        newValue += 1;
        m_nIgnoreDamageDarknessCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveIgnoreDarknessDamageCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nIgnoreDamageDarknessCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nIgnoreDamageDarknessCount.SetValue(newValue);
    }
    public override int AddIgnoreArcaneDamageCount()
    {
        float newValue = 0;
        newValue = m_nIgnoreDamageArcaneCount.CurrentValue;
        newValue += 1;
        m_nIgnoreDamageArcaneCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveIgnoreArcaneDamageCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nIgnoreDamageArcaneCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nIgnoreDamageArcaneCount.SetValue(newValue);
    }
    public override int AddIgnoreLightDamageCount()
    {
        float newValue = 0;
        newValue = m_nIgnoreDamageLightCount.CurrentValue;
        newValue += 1;
        m_nIgnoreDamageLightCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveIgnoreLightDamageCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nIgnoreDamageLightCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nIgnoreDamageLightCount.SetValue(newValue);
    }
    public override int AddIgnoreRegenFuryCount()
    {
        float newValue = 0;
        newValue = m_nIgnoreRegenFuryCount.CurrentValue;
        newValue += 1;
        m_nIgnoreRegenFuryCount.SetValue(newValue);
        // The fury component is told after every change: it is asked to stop regen while this
        // counter is above 0.
        m_pFuryComponent.SetStopRegenFury(IsIgnoreRegenFury());
        return 1;
    }
    public override void RemoveIgnoreRegenFuryCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nIgnoreRegenFuryCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nIgnoreRegenFuryCount.SetValue(newValue);
        // Also refreshes the fury component, so regen resumes once the counter reaches 0.
        m_pFuryComponent.SetStopRegenFury(IsIgnoreRegenFury());
    }
    public override bool IsIgnoreRegenFury()
    {
        return m_nIgnoreRegenFuryCount.CurrentValue > 0;
    }
    public override int AddSilentCount()
    {
        // Silence counter, stacked like the others.
        float newValue = 0;
        newValue = m_nSilentCount.CurrentValue;
        newValue += 1;
        m_nSilentCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveSilentCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nSilentCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nSilentCount.SetValue(newValue);
    }
    public override bool IsSilent()
    {
        return m_nSilentCount.CurrentValue > 0;
    }
    public override int AddCannotAttackCount()
    {
        // Cannot-attack counter, stacked like the others.
        float newValue = 0;
        newValue = m_nCannotAttackCount.CurrentValue;
        newValue += 1;
        m_nCannotAttackCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveCannotAttackCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nCannotAttackCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nCannotAttackCount.SetValue(newValue);
    }
    public override bool IsCannotAttack()
    {
        return m_nCannotAttackCount.CurrentValue > 0;
    }

    public override int AddCannotBeTargetedCount()
    {
        // Cannot-be-targeted counter, stacked like the others.
        float newValue = 0;
        newValue = m_nCannotBeTargetedCount.CurrentValue;
        newValue += 1;
        m_nCannotBeTargetedCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveCannotBeTargetedCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nCannotBeTargetedCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nCannotBeTargetedCount.SetValue(newValue);
    }
    public override bool IsCannotBeTargeted()
    {
        return m_nCannotBeTargetedCount.CurrentValue > 0;
    }

    public override int AddCannotBeCastedSkillCount()
    {
        // Cannot-be-cast-on counter, stacked like the others.
        float newValue = 0;
        newValue = m_nCannotBeCastedSkillCount.CurrentValue;
        newValue += 1;
        m_nCannotBeCastedSkillCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveCannotBeCastedSkillCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nCannotBeCastedSkillCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nCannotBeCastedSkillCount.SetValue(newValue);
    }
    public override bool IsCannotBeCastedSkill()
    {
        return m_nCannotBeCastedSkillCount.CurrentValue > 0;
    }
    public override bool AddHypnotize(int value)
    {

        // Keeps the strongest value. With 3 stored, a value of 2 returns false and keeps 3; a
        // value of 5 stores 5 and returns true.
        if (value > m_nHypnotizeValue.CurrentValue)
        {
            m_nHypnotizeValue.SetValue(value);
            return true;
        }
        return false;
    }
    public override void RemoveHypnotize()
    {
        // A single call clears it, however many hypnotize effects were added.
        m_nHypnotizeValue.SetValue(0);
    }

    public override bool IsHypnotize()
    {
        return m_nHypnotizeValue.CurrentValue > 0;
    }


    public override int AddCharmCount()
    {
        // Charm counter, stacked like the others.
        float newValue = 0;
        newValue = m_nCharmCount.CurrentValue;
        newValue += 1;
        m_nCharmCount.SetValue(newValue);
        return 1;
    }
    public override void RemoveCharmCount(int count = 1)
    {
        float newValue = 0;
        newValue = m_nCharmCount.CurrentValue - count;
        newValue = Math.Max(newValue, 0);
        m_nCharmCount.SetValue(newValue);
    }
    public override bool IsCharm()
    {
        return m_nCharmCount.CurrentValue > 0;
    }
    #endregion

    #region Life Cycle Trigger Method
    public void OnEndMatch()
    {
        // A dead character is left as it is at match end.
        if (GetHealth() <= 0)
        {
            return;
        }

        // SetBuff: For supporting the next match
        RemoveNonePassiveBuffs();

        // Reset Animatiion
        CCharacterController charcontroller = UnityGameObject.GetComponent<CCharacterController>();
        if (charcontroller != null)
        {
            charcontroller.SetAnimState(EAnimState.Idle);
        }

    }
    public void OnEndPiece()
    {
        if (GetHealth() <= 0)
        {
            return;
        }
        // Resets per-piece state: statistics, auto-cast, target type, target entity and skill
        // type. Dead characters return early above and skip all of it.
        StatisticalComponent.Reset();
        AutoCastComponent.Clear();
        SetTargetType(ETargetType.NONE);
        SetTargetEntity(null);
        SetSkillType(ESkillSlotType.NONE);

        {
            // Regen is a fraction of max HP added to current health. A rate of 0.1, max 1000 and
            // current 500 give 600; the result is capped at max before SetHealth.
            int appliedRegen = (int)(GetCharacterData().GetHPRegenOnNewPiece() * GetCharacterData().GetHP() + GetHealth());
            SetHealth(appliedRegen < GetCharacterData().GetHP() ? appliedRegen : (int)GetCharacterData().GetHP());
        }

        // dispel buff
        OnFuryChargeOnNewPiece();
        RemoveNonePassiveBuffs();
        OnIntoEndPieceTrigger();
    }
    public void OnNewPiece()
    {
        // Order: OnPassPiece, then buffs reset, then OnIntoNewPiece.
        OnPassPieceTrigger();
        ResetBuffs();
        OnIntoNewPieceTrigger();
    }

    public void OnRebornTrigger()
    {
        // Public, so outside code raises OnReborn.
        if (OnReborn != null)
        {
            OnReborn.Invoke();
        }
    }
    #endregion

    #region InGame Event

    #region Status 1:1

    void OnHPChangeTrigger(int new_Health)
    {
        if (OnHPChange != null)
        {
            OnHPChange.Invoke(new_Health);
        }
    }
    void OnPercentHPChangeTrigger(float new_PercentHealth)
    {
        if (OnPercentHPChange != null)
        {
            OnPercentHPChange.Invoke(new_PercentHealth);
        }
    }

    void OnPhysicalShieldChangeTrigger(ushort new_PhysicalShield)
    {
        if (OnPhysicalShieldChange != null)
        {
            OnPhysicalShieldChange.Invoke(new_PhysicalShield);
        }
    }
    void OnFireShieldChangeTrigger(ushort new_FireShield)
    {
        if (OnFireShieldChange != null)
        {
            OnFireShieldChange.Invoke(new_FireShield);
        }
    }
    void OnIceShieldChangeTrigger(ushort new_IceShield)
    {
        if (OnIceShieldChange != null)
        {
            OnIceShieldChange.Invoke(new_IceShield);
        }
    }
    void OnLightningShieldChangeTrigger(ushort new_LightningShield)
    {
        if (OnLightningShieldChange != null)
        {
            OnLightningShieldChange.Invoke(new_LightningShield);
        }
    }
    void OnPoisonShieldChangeTrigger(ushort new_PoisonShield)
    {
        if (OnPoisonShieldChange != null)
        {
            OnPoisonShieldChange.Invoke(new_PoisonShield);
        }

    }
    void OnDarknessShieldChangeTrigger(ushort new_DarknessShield)
    {
        if (OnDarknessShieldChange != null)
        {
            OnDarknessShieldChange.Invoke(new_DarknessShield);
        }
    }
    void OnArcaneShieldChangeTrigger(ushort new_ArcaneShield)
    {
        if (OnArcaneShieldChange != null)
        {
            OnArcaneShieldChange.Invoke(new_ArcaneShield);
        }
    }
    void OnLightShieldChangeTrigger(ushort new_LightShield)
    {
        if (OnLightShieldChange != null)
        {
            OnLightShieldChange.Invoke(new_LightShield);
        }
    }

    void OnFuryChangeTrigger(float new_Fury)
    {
        if (OnFuryChange != null)
        {
            // Invokes with this character's UDID whatever new_Fury holds.
            OnFuryChange.Invoke(UDID);
        }


    }

    void OnFuryFullTrigger(ushort udid)
    {
        if (OnFuryFull != null)
        {
            OnFuryFull.Invoke(udid);
        }
    }
    void OnFuryNotFullTrigger(ushort udid)
    {
        if (OnFuryNotFull != null)
        {
            OnFuryNotFull.Invoke(udid);
        }
    }

    void OnFuryChargeOnNewPiece()
    {
        if (OnFuryChargeNewPiece != null)
        {
            OnFuryChargeNewPiece.Invoke(UDID);
        }
    }
    #endregion
    #region Action 1:1

    public void OnReceiveDamageTrigger(CEntity attacker, ushort damage, EHitType hitType)
    {
        if (OnReceiveDamage != null)
        {
            // Public, so other code can raise this character's OnReceiveDamage.
            OnReceiveDamage.Invoke(attacker, damage, hitType);
        }
    }

    public void OnAttackTrigger(CEntity attacker, EHitType hitType)
    {
        if (OnAttack != null)
        {
            // ApplyDamage calls this on the attacker, passing the target as the first argument.
            OnAttack.Invoke(attacker, hitType);
        }
    }

    void OnAttackedTrigger(CEntity attacker, EHitType hitType, Dictionary<EElemental, ushort> dicDamage)
    {
        if (OnAttacked != null)
        {
            OnAttacked.Invoke(attacker, hitType, dicDamage);
        }
    }

    void OnKillTrigger(CEntity target)
    {
        if (OnKill != null)
        {
            OnKill.Invoke(target);
        }
    }


    void OnKilledTrigger(CEntity killer)
    {
        if (OnKilled != null)
        {
            OnKilled.Invoke(killer);
        }
        
        // The replay manager is notified even when there are no subscribers.
        CReplayManager.Instance.OnCharacterDie(UDID);
    }

    void OnSwitchTargetTrigger(CEntity target)
    {
        if (OnSwitchTarget != null)
        {
            OnSwitchTarget.Invoke(target);
        }
    }

    void OnPassPieceTrigger()
    {
        if (OnPassPiece != null)
        {
            OnPassPiece.Invoke();
        }
    }

    void OnIntoNewPieceTrigger()
    {
        if (OnIntoNewPiece != null)
        {
            OnIntoNewPiece.Invoke();
        }
    }
    void OnIntoEndPieceTrigger()
    {
        if (OnIntoEndPiece != null)
        {
            OnIntoEndPiece.Invoke();
        }
    }
    #endregion

    #endregion

    #region Character Process

    /// <summary>
    /// Subtracts this step's damage from the damage component from current health. An immortal
    /// character is floored at 1: health 50 and damage 80 give -30, which becomes 1, or 0 when not
    /// immortal.
    /// </summary>
    protected virtual int DamageCalculationStep(float dt)
    {
        // true hp
        int calculatedHealth = Mathf.RoundToInt(m_nHealth.CurrentValue - m_pDamageComponent.Calculate(dt));
        if (IsImmortal())
        {
            calculatedHealth = Mathf.Max(1, calculatedHealth);

        }
        else
        {
            calculatedHealth = Mathf.Max(0, calculatedHealth);
        }
        return calculatedHealth;
    }

    protected virtual int HealthRegenStep(float dt)
    {
        // Returns the regen amount for the step; UpdateHealth adds it on top of the damaged
        // health.
        return m_pHealthComponent.Calculate(dt);
    }

    protected virtual float FuryRegenStep(float dt)
    {
        return m_pFuryComponent.Calculate(dt);
    }

    private void LogicProcess(float dt)
    {

        // Buffs tick even when the character is dead; everything after this stops once health is 0
        // or below.
        m_pBuffManager.UpdateListBuff(dt);
        
        if (m_nHealth.CurrentValue <= 0)
        {
            return;
        }

        UpdateHealth(dt);
        UpdateFury(dt);
        // Statistics and auto-cast update after health and fury for this step.
        m_pStatisticalComponent.LateUpdate();

        m_pAutoCastComponent.LateUpdate();
    }

    private void OnNewCharacterData(CCharacterData charData)
    {
        // Refills health to maximum and shields to the data's values, then reloads the controller.
        // SetCharacterData and a successful ApplyLevelUp both call this.
        SetHealth((int)charData.GetHP());
        SetShield(EElemental.Physical, charData.GetShield(EElemental.Physical));
        SetShield(EElemental.Fire, charData.GetShield(EElemental.Fire));
        SetShield(EElemental.Ice, charData.GetShield(EElemental.Ice));
        SetShield(EElemental.Lightning, charData.GetShield(EElemental.Lightning));
        SetShield(EElemental.Poison, charData.GetShield(EElemental.Poison));
        SetShield(EElemental.Darkness, charData.GetShield(EElemental.Darkness));
        SetShield(EElemental.Arcane, charData.GetShield(EElemental.Arcane));
        SetShield(EElemental.Light, charData.GetShield(EElemental.Light));

        m_charController.LoadData();
    }

    private void UpdateHealth(float dt)
    {
        int maxHealth = 0;
        int currentHealth = 0;
        int newHealth = 0;

        maxHealth = Mathf.RoundToInt(GetCharacterData().GetHP());
        currentHealth = m_nHealth.CurrentValue;
        // Current 900, damage 150, regen 20 and max 1000 give 770. SetHealth then clamps the
        // result and fires death events if it reaches 0.
        newHealth = DamageCalculationStep(dt) + HealthRegenStep(dt);

        newHealth = Mathf.Min(newHealth, maxHealth);
        SetHealth((float)newHealth);
    }

    private void UpdateFury(float dt)
    {

        int maxFury = 0;
        int addingFury = 0;
        int currentFury = 0;
        int newFury = 0;

        maxFury = Mathf.RoundToInt(GetCharacterData().GetFury());
        // Regen is rounded before it is added, so a step regen of 0.4 adds nothing and 0.6 adds 1.
        addingFury = Mathf.RoundToInt(FuryRegenStep(dt));
        currentFury = m_fFury.CurrentValue;

        newFury = currentFury + addingFury;

        newFury = Mathf.Min(newFury, maxFury);
        SetFury((float)newFury);

        // on auto, a full fury casts the ultimate as the skill button's command does (CInputController.UpdateInputCommand)
        if (newFury >= maxFury && GetAutoPlaySkill() && !IsReplayMode)
        {
            // The queued action goes through OnNewAction's input pass. Slot NONE resolves to slot
            // 0 there, and SetFury(0) empties fury. Replay mode never queues it.
            CAction action = CAction.Create(EAction.CHARACTER_INPUT_PLAY_SKILL);
            action.Write((byte)ESkillSlotType.NONE);
            action.Write((ushort)1);
            AddAction(action);
        }
    }

    public void ApplyLevelUp(int level, int star = 1)
    {
        // The same level and star skip all work.
        if (charLevel == level && charStar == star)
        {
            return;
        }
        // The level is stored before the bonus check, so GetLevel reports it even when no bonus
        // data exists.
        m_Level = level;
        charLevel = level;
        charStar = star;

        CCharacterData charData = GetCharacterData();
        Dictionary<string, object> values = charData.GetLevelBonusData(star);

        if (values == null)
        {
            return;
        }

        // Health and shields refill through OnNewCharacterData only when ApplyLevelup reports that
        // it applied a change.
        bool isApplied = charData.ApplyLevelup(level,star);
        if (isApplied)
        {
            OnNewCharacterData(charData);
        }
    }
    public int GetLevel()
    {
        return m_Level;
    }

    //==========Active Skill==========
    

    public void SetSkillLevelData(List<ushort> skillLevel)
    {
        m_pSkillLevel = skillLevel;
    }

    //limit Component size
    public void SetSkillComponent(int index, CSkillComponentData data)
    {
        // The slot gets a clone, so later edits do not touch the source data; the index must
        // already exist in the list. Statistical skills get level 1. Otherwise, with levels [3,1],
        // index 1 gets 1 and index 4 gets 1, and with no level list every slot gets 0.
        m_pSkillComponentDataList[index] = CSkillComponentData.Clone(data);
        if (data.IsStatisticalSkill())
        {
            m_pSkillComponentDataList[index].SetUserSkillLevel(1);
            return;
        }
        if (m_pSkillLevel != null && index >= 0)
        {
            if (index < m_pSkillLevel.Count)
            {
                m_pSkillComponentDataList[index].SetUserSkillLevel(m_pSkillLevel[index]);
            }
            else
            {
                m_pSkillComponentDataList[index].SetUserSkillLevel(1);
            }
        }
        else
        {

            m_pSkillComponentDataList[index].SetUserSkillLevel(0);
        }
    }
    public CSkillComponentData SetSkillComponent(int index, CSkillComponentData data, int level)
    {
        // Clones into the slot with an explicit level and returns the slot's copy.
        m_pSkillComponentDataList[index] = CSkillComponentData.Clone(data);
        m_pSkillComponentDataList[index].SetUserSkillLevel(level);
        return m_pSkillComponentDataList[index];
    }
    #region Active Skill

    public bool IsSkillActive(int index)
    {
        // Rejects a negative index, an index past the list end and an empty slot before asking the
        // slot itself.
        if (index < 0)
            return false;
        if (index >= m_pSkillComponentDataList.Count)
            return false;
        if (m_pSkillComponentDataList[index] == null)
            return false;
        return m_pSkillComponentDataList[index].IsSkillActive();
    }
    public bool IsSkillActive(int skillID, int skillLevel)
    {
        // Only negative values are rejected; the id and level are not looked up.
        if (skillID < 0)
            return false;
        if (skillLevel < 0)
            return false;
        return true;
    }
    #endregion

    #endregion

    protected override void OnDeserializeComplete()
    {
        base.OnDeserializeComplete();
        // SetTargetUDID has no early return, so this refreshes controller memory and raises
        // OnSwitchTarget for the received target.
        SetTargetUDID(m_nTargetUDID.CurrentValue);
        SetTargetType((ETargetType)m_nTargetType.CurrentValue);

        // The controller takes the received FSM state.
        m_charController.SetFSMState(m_nFSMState.CurrentValue);

        //Workaround
        if (GetHealth() <= 0)
        {
            // A received health of 0 or below raises OnKilled with this character as killer.
            OnKilledTrigger(this);
        }
    }


    /// <summary>
    /// One queued floating label with its text and styling.
    /// </summary>
    struct LabelDisplayItem{
        public string id;
        public string value;
        public Color color;
        public int size;
        public string font;
        public string anim;
    }
    
    /// <summary>
    /// Minimum seconds between two labels shown for this character.
    /// </summary>
    private const float LABEL_DISPLAY_INTERVAL = 0.2f;
	private Queue<LabelDisplayItem> m_QueueLabelDisplay = new Queue<LabelDisplayItem>();
	private float mLabelDisplayTimer = 0f;

    private CPoolerObjectUGUI_FilledChase m_pCPoolerObjectUGUI_FilledChase = null;
    
    /// <summary>
    /// True when OnFuryChange has no subscribers.
    /// </summary>
    public bool IsOnFuryChangeNull()
    {
        if (OnFuryChange != null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only queues the label; nothing is shown until UpdateLabelDisplay dequeues it.
    /// </summary>
    public void AddLabelDisplay(string id, string value, Color color, int size, string anim = "TextUp",string font = "ARIAL SDF")
    {
        LabelDisplayItem item = new LabelDisplayItem();
        item.id = id;
        item.value = value;
        item.color = color;
        item.size = size;
        item.font = font;
        item.anim = anim;
        m_QueueLabelDisplay.Enqueue(item);
    }

    public void UpdateLabelDisplay(float dt)
	{
		// The timer keeps growing while the queue is empty, so after a quiet spell the next label
		// shows on the next call. At most one label is shown per call: three hits queued together
		// appear about 0.2 s apart.
		mLabelDisplayTimer += dt;
		if (m_QueueLabelDisplay.Count > 0 && mLabelDisplayTimer > LABEL_DISPLAY_INTERVAL)
		{
			LabelDisplayItem item = m_QueueLabelDisplay.Dequeue();

            CPoolerManager.Instance.UseUGUI_Text(this, item.id, item.value, item.color, item.size, item.anim, item.font);

			// Reset only after a label is shown.
			mLabelDisplayTimer = 0.0f;
		}
	}
}
