/*
 * Base class for game entities. It keeps networked state (position, orientation, view angle, team
 * and an action list) in JObjectProperties wrappers, and a JObjectState reads and writes the
 * registered ones over Lidgren messages. Each FixedUpdate ticks the entity data, passes queued
 * actions to OnNewAction and copies the Unity transform into the properties. SetPosition and
 * SetRotation push values the other way, to the transform. Most gameplay queries are virtual stubs
 * returning neutral defaults for subclasses to override. The constructor calls the virtual
 * SetupConnection, but not RegisterObjectProperties, so properties join the state only once that
 * is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Lidgren.Network;
using JNetworkLayer;
using JCore;
using MOBA;

public class CEntity
{
    /// <summary>
    /// Each networked value is wrapped in a JObjectProperties built under a string name, and the
    /// name-based lookups below find a property by that name once it is registered.
    /// </summary>
    protected JObjectProperties<short> m_ViewAngle;
    protected JObjectProperties<Vector3> m_Position;
    protected JObjectProperties<Quaternion> m_Orientation;
    protected JObjectProperties<CActionList> m_ActionList;
    /// <summary>
    /// Team is stored as a byte; Team, GetTeam and SetTeam cast it to and from ETeam.
    /// </summary>
    protected JObjectProperties<byte> m_Team;
    /// <summary>
    /// Registry of the properties that Serialize, Deserialize and the name lookups work on, filled
    /// by RegisterObjectProperties and the Register/UnRegister helpers.
    /// </summary>
    protected JObjectState m_ObjectState;
    public float PositionThreshold = 5f;
    public float RotationThreshold = 0.3f;
    /// <summary>
    /// Shared by every entity as the running count each constructor draws its UDID from; Reset sets
    /// it to 0, so the next entity gets UDID 1.
    /// </summary>
    public static UInt16 m_nEntityCount = 0;
    private UInt16 m_nIndex = 0;
    private UInt16 m_nUDID = 0;
    private Boolean m_isRemoteObject = true;
    private Boolean m_isServerObject = false;
    private EEntityType m_eType = EEntityType.NONE;
    private GameObject m_pUnityGameObject = null;
    private String m_strName = "";
    /// <summary>
    /// Version of the action list last handled by FixedUpdate; a mismatch means actions were queued
    /// since then.
    /// </summary>
    private int m_LastActionVersion = 0;
    public float m_nScaleRatio = 1.0f;
    public float m_nParticleScaleRatio = 1.0f;
    protected CEntityData m_pEntityData = null;

    public CEntity(EEntityType type, String name, GameObject gameObject, Boolean isController, Boolean isServer, Boolean isRemote)
    {
        // Pre-increment, so ids start at 1 after Reset.
        UDID = ++m_nEntityCount;
        Type = type;
        Name = name;
        UnityGameObject = gameObject;
        ServerObject = isServer;
        RemoteObject = isRemote;

        m_ObjectState = new JObjectState();
        m_Position = new JObjectProperties<Vector3>("m_Position", Vector3.zero);
        m_Orientation = new JObjectProperties<Quaternion>("m_Orientation", Quaternion.identity);
        m_ActionList = new JObjectProperties<CActionList>("m_ActionList", new CActionList());
        m_Team = new JObjectProperties<byte>("Team", (byte)(ETeam.TEAM_NEUTRAL));
        m_ViewAngle = new JObjectProperties<short>("ViewAngle", 0);
        // Starts in step with the fresh list so the first FixedUpdate does not treat it as a new
        // action.
        m_LastActionVersion = m_ActionList.CurrentValue.Version;
        IsReplayMode = false;

        // Virtual call from the constructor: a subclass override runs before that subclass's own
        // constructor body, so it can use only what this constructor has already set (GameObject,
        // name, flags and the properties above).
        SetupConnection();
    }

    public Boolean IsReplayMode
    {
        get;
        set;
    }

    public UInt16 UDID
    {
        get { return m_nUDID; }
        protected set { m_nUDID = value; }
    }

    public Boolean RemoteObject
    {
        get { return m_isRemoteObject; }
        protected set { m_isRemoteObject = value; }
    }

    public Boolean ServerObject
    {
        get { return m_isServerObject; }
        protected set { m_isServerObject = value; }
    }

    public EEntityType Type
    {
        get { return m_eType; }
        protected set { m_eType = value; }
    }

    public ETeam Team
    {
        get { return (ETeam)m_Team.CurrentValue; }
        protected set { m_Team.SetValue((byte)value); }
    }

    public GameObject UnityGameObject
    {
        get { return m_pUnityGameObject; }
        protected set { m_pUnityGameObject = value; }
    }

    public String Name
    {
        get { return m_strName; }
        protected set { m_strName = value; }
    }

    public float ScaleRatio
    {
        get { return m_nScaleRatio; }
        set { m_nScaleRatio = value; }
    }

    public float ParticleScaleRatio
    {
        get { return m_nParticleScaleRatio; }
        set { m_nParticleScaleRatio = value; }
    }

    /// <summary>
    /// Only rewinds the id counter; entities that still exist keep their UDIDs, so ids handed out
    /// after a Reset can repeat theirs.
    /// </summary>
    public static void Reset()
    {
        m_nEntityCount = 0;
    }

    public virtual void SetupConnection()
    {

    }

    /// <summary>
    /// Clears first, so calling again rebuilds the registry instead of adding duplicates. The four
    /// core properties are registered enabled, and the action list is left out of this state here.
    /// </summary>
    public virtual void RegisterObjectProperties()
    {
        m_ObjectState.Clear();
        RegisterObjectState(m_Position, true);
        RegisterObjectState(m_Orientation, true);
        RegisterObjectState(m_ViewAngle, true);
        RegisterObjectState(m_Team, true);
    }

    /// <summary>
    /// Sets Enable on every call, so leaving out isEnable registers the property disabled.
    /// </summary>
    protected void RegisterObjectState(JSerializeProperties prop, Boolean isEnable = false)
    {
        m_ObjectState.Register(prop);
        prop.Enable = isEnable;
    }

    protected void UnRegisterObjectState(JSerializeProperties prop)
    {
        m_ObjectState.UnRegister(prop);
    }

    protected void RegisterObjectState(JCollectionBase prop)
    {
        m_ObjectState.Register(prop);
    }

    protected void UnRegisterObjectState(JCollectionBase prop)
    {
        m_ObjectState.UnRegister(prop);
    }

    /// <summary>
    /// Per-tick order: entity data first, then action dispatch, then the transform-to-property sync
    /// in AutoUpdate.
    /// </summary>
    public virtual void FixedUpdate(float dt)
    {
        if (m_pEntityData != null)
        {
            m_pEntityData.FixedUpdate();
        }

        // When the list's Version differs from the one last seen, subclasses get OnNewAction while
        // the list still holds its actions; the version is then recorded and the list emptied.
        if (m_LastActionVersion != m_ActionList.CurrentValue.Version)
        {
            OnNewAction();
            m_LastActionVersion = m_ActionList.CurrentValue.Version;
            m_ActionList.CurrentValue.Clear();
        }

        AutoUpdate(dt);
    }

   
    /// <summary>
    /// Pulls the Unity transform into the networked properties, the reverse of SetPosition and
    /// SetRotation. It is skipped without a GameObject or in replay mode, where the properties keep
    /// the values they already hold.
    /// </summary>
    protected virtual void AutoUpdate(float dt)
    {
        if (UnityGameObject == null || IsReplayMode)
        {
            return;
        }	
		// Writes only on change, so unchanged frames make no SetValue call.
		if (UnityGameObject.transform.position != m_Position.CurrentValue) {
			Vector3 newView = UnityGameObject.transform.position;
			UnityGameObject.transform.position = newView;
			m_Position.SetValue (newView);
		}
        if (UnityGameObject.transform.rotation != m_Orientation.CurrentValue)
        {
            m_Orientation.SetValue(UnityGameObject.transform.rotation);
            // The yaw goes through JMathHelper.Round and is cast to short; Unity reports
            // eulerAngles.y between 0 and 360, well inside short range.
            m_ViewAngle.SetValue((short)JMathHelper.Round(UnityGameObject.transform.rotation.eulerAngles.y));
        }
    }

    protected virtual void OnNewAction()
    {

    }
    public virtual void OnDestroy()
    {
    }

    public virtual void ApplyDamage(CCharacter attacker, EHitType type, Dictionary<EElemental, UInt16> dicDamage, 
                                    EApllyDamageCondition applyDmgCondition = EApllyDamageCondition.None, Boolean isShowLabel = true)
    {
    }

    public virtual void ApplyHeal(CEntity healer, int value)
    {
    }

    public virtual void ReduceHeal(CEntity healer, int value)
    {
    }

    public virtual void ApplyFury(float value)
    {
    }

    public virtual void OnNewPiece()
    {

    }

    public virtual String GetQuestTargetID()
    {
        return String.Empty;
    }

    /// <summary>
    /// Pairs with GetPropertyModifier: pass the same name and the modifier it returned. Unknown
    /// names are ignored.
    /// </summary>
    public void RemovePropertyModifier(String name, JSerializeProperties.IPropertyModifier modify)
    {
        JSerializeProperties prop = m_ObjectState.FindProperty(name);
        if (prop != null)
        {
            prop.RemoveModifier(modify);
        }
    }

    /// <summary>
    /// Creates a modifier from the named property and attaches it before returning it, so the
    /// property and the caller hold the same instance. Returns null when no property has that name
    /// or the property yields no modifier.
    /// </summary>
    public JSerializeProperties.IPropertyModifier GetPropertyModifier(String name)
    {
        JSerializeProperties prop = m_ObjectState.FindProperty(name);
        if (prop != null)
        {
            JSerializeProperties.IPropertyModifier modifier = prop.CreateModifier();
            if (modifier != null)
            {
                prop.AddModifier(modifier);
            }
            return modifier;
        }
        return null;
    }

    /// <summary>
    /// The enum member's ToString() is the lookup key, so it must match the name a property was
    /// registered under; fields with no match are ignored. The setters below work the same way.
    /// </summary>
    public void SetPropertyEnable(EEntityDataFields field, Boolean enable)
    {
        JSerializeProperties prop = m_ObjectState.FindProperty(field.ToString());
        if (prop != null)
        {
            prop.Enable = enable;
        }
    }

    public void SetPropertyValue(EEntityDataFields field, object value)
    {
        JSerializeProperties prop = m_ObjectState.FindProperty(field.ToString());
        if (prop != null)
        {
            prop.SetObjectValue(value, false);
        }
    }

    /// <summary>
    /// Unlike the setters, reads first remap Damage to the element-specific field.
    /// </summary>
    public object GetPropertyValue(EEntityDataFields field)
    {
        field = ConvertField(field);
        JSerializeProperties prop = m_ObjectState.FindProperty(field.ToString());
        if (prop != null)
        {
            return prop.GetObjectValue();
        }
        return null;
    }

    public void SetPropertyReadOnly(EEntityDataFields field, Boolean enable)
    {
        JSerializeProperties prop = m_ObjectState.FindProperty(field.ToString());
        if (prop != null)
        {
            prop.ReadOnly = enable;
        }
    }

    /// <summary>
    /// Example: a subclass whose GetElement returns Fire reads Damage_Fire, while the base
    /// GetElement gives Damage_Physical. Element values not listed, and every field other than
    /// Damage, pass through unchanged.
    /// </summary>
    private EEntityDataFields ConvertField(EEntityDataFields field)
    {
        if (field == EEntityDataFields.Damage)
        {
            EElemental element = this.GetElement();
            switch (element)
            {
                case EElemental.Arcane:
                    field = EEntityDataFields.Damage_Arcane;
                    break;
                case EElemental.Darkness:
                    field = EEntityDataFields.Damage_Darkness;
                    break;
                case EElemental.Fire:
                    field = EEntityDataFields.Damage_Fire;
                    break;
                case EElemental.Ice:
                    field = EEntityDataFields.Damage_Ice;
                    break;
                case EElemental.Light:
                    field = EEntityDataFields.Damage_Light;
                    break;
                case EElemental.Lightning:
                    field = EEntityDataFields.Damage_Lightning;
                    break;
                case EElemental.Physical:
                    field = EEntityDataFields.Damage_Physical;
                    break;
                case EElemental.Poison:
                    field = EEntityDataFields.Damage_Poison;
                    break;
                default:
                    break;
            }
        }
        return field;
    }

    public ETeam GetTeam()
    {
        return (ETeam)m_Team.CurrentValue;
    }

    public virtual EElemental GetElement()
    {
        return EElemental.Physical;
    }

    public virtual void SetTeam(ETeam team)
    {
        m_Team.SetValue((byte)team);
    }

    public virtual void OnTurnEnd()
    {

    }
    public virtual CEntityData GetEntityData()
    {
        return m_pEntityData;
    }

    public Int16 GetViewAngle()
    {
        return m_ViewAngle.CurrentValue;
    }

    public void SetViewAngle(Int16 val)
    {
        m_ViewAngle.SetValue(val);
    }

    public Vector3 GetPosition()
    {
        return m_Position.CurrentValue;
    }

    /// <summary>
    /// Writes both the property and the transform, so the next AutoUpdate finds them equal and does
    /// nothing. In replay mode or without a GameObject, only the property changes.
    /// </summary>
    public virtual void SetPosition(Vector3 position)
    {
        m_Position.SetValue(position);

        if (!IsReplayMode && UnityGameObject != null)
        {
            UnityGameObject.transform.position = position;
        }
    }

    public Quaternion GetRotation()
    {
        return m_Orientation;
    }

    /// <summary>
    /// Same two-way write as SetPosition. Unlike AutoUpdate it does not touch ViewAngle, and
    /// because transform and property now match, the next AutoUpdate leaves ViewAngle as it is too.
    /// </summary>
    public virtual void SetRotation(Quaternion rotate)
    {
        m_Orientation.SetValue(rotate);

        if (!IsReplayMode && UnityGameObject != null)
        {
            UnityGameObject.transform.rotation = m_Orientation;
        }
    }

    public virtual ESkillSlotType GetSkillType()
    {
        return ESkillSlotType.INSTANT;
    }

    public virtual void SetSkillType(ESkillSlotType skillType)
    {

    }

    public void SetEntityType(EEntityType type)
    {
        Type = type;
    }

    public EEntityType GetEntityType()
    {
        return Type;
    }

    /// <summary>
    /// Adds to the list in place; FixedUpdate notices new actions through the list's Version, not
    /// through SetValue.
    /// </summary>
    public void AddAction(CAction action)
    {
        m_ActionList.CurrentValue.AddCommand(action);
    }

    public CActionList GetActionList()
    {
        return m_ActionList.CurrentValue;
    }

    public virtual ETargetType GetTargetType()
    {
        return ETargetType.NULL;
    }

    public virtual void SetTargetType(ETargetType entityType)
    {

    }

    /// <summary>
    /// Classifies by the first character of Name, so Name must be non-empty; the same holds for
    /// IsPet and IsCreep.
    /// </summary>
    public virtual Boolean IsHero()
    {
        return Name[0] == 'h';
    }

    public virtual bool IsPet()
    {
        return Name[0] == 'p';
    }

    public virtual Boolean IsCreep()
    {
        return Name[0] == 'c';
    }

    /// <summary>
    /// GameObject is null-checked before activeSelf is read. With the base GetHealth of 0 this
    /// stays false until a subclass overrides GetHealth.
    /// </summary>
    public virtual Boolean IsAlive()
    {
        return (GetHealth() > 0 && UnityGameObject != null && UnityGameObject.activeSelf);
    }

    /// <summary>
    /// The base health, fury, shield, targeting and speed members below return neutral values (0,
    /// 1.0, true, null or the entity's own position) and their setters do nothing, so subclasses
    /// supply real behaviour.
    /// </summary>
    public virtual int GetHealth()
    {
        return 0;
    }

    public virtual float GetHealthPercentage()
    {
        return 1.0f;
    }

    public virtual void SetHealth(float value)
    {
    }

    public virtual int GetFury()
    {
        return 0;
    }

    public virtual void SetFury(float value)
    {
    }

    public virtual UInt16 GetShield(EElemental type)
    {
        return 0;
    }

    public virtual void SetShield(EElemental type, UInt16 value)
    {
    }

    public virtual float GetShieldPercentage(EElemental type)
    {
        return 1.0f;
    }

    public virtual Boolean GetAutoPlaySkill()
    {
        return true;
    }

    public virtual void SetAutoPlaySkill(Boolean value)
    {
    }

    public virtual UInt16 GetTargetUDID()
    {
        return 0;
    }

    public virtual void SetTargetUDID(UInt16 i)
    {

    }

    public virtual CEntity GetTargetEntity()
    {
        return null;
    }

    public virtual void SetTargetEntity(CEntity entity)
    {

    }

    public virtual UInt16 GetTargetUDIDFromUser()
    {
        return 0;
    }

    public virtual void SetTargetUDIDFromUser(UInt16 i)
    {

    }

    public virtual CEntity GetTargetEntityFromUser()
    {
        return null;
    }

    public virtual void SetTargetEntityFromUser(CEntity entity)
    {

    }

    /// <summary>
    /// The default target point is the entity's own position.
    /// </summary>
    public virtual Vector3 GetTargetPoint()
    {
        return GetPosition();
    }

    public virtual void SetTargetPoint(Vector3 position)
    {

    }

    public virtual void SetIAS(Single IAS)
    {

    }

    public virtual Single GetIAS()
    {
        return 0;
    }

    public virtual void SetDefaultIAS()
    {
    }

    /// <summary>
    /// Delegates to the object state, so only registered properties appear in the dictionary.
    /// </summary>
    public virtual Dictionary<String, object> GetObjectCurrentValue()
    {
        Dictionary<String, object> dictionary = m_ObjectState.GetObjectCurrentValue();
        return dictionary;
    }

    public virtual void SetActive(bool value)
    {

    }

    public virtual void UpdateSinglePlayer(float dt)
    {
    }

    public virtual void OnWallCollision(Vector3 hitPoint)
    {

    }

    public virtual int AddSetAnimCount()
    {
        return 0;
    }

    public virtual void RemoveSetAnimCount(int count = 1)
    {
    }

    public virtual Boolean IsSetAnim()
    {
        return false;
    }

    /// <summary>
    /// Status effects come as Add, Remove (default count 1) and Is members; in this class each Add
    /// returns 0, each Is returns false and each Remove does nothing.
    /// </summary>
    public virtual int AddStunCount()
    {
        return 0;
    }

    public virtual void RemoveStunCount(int count = 1)
    {

    }

    public virtual Boolean IsStun()
    {
        return false;
    }

    public virtual void SetStunPhysicalValue(Dictionary<String, object> values)
    {
    }

    public virtual Dictionary<String, object> GetStunPhysicalValue()
    {
        return null;
    }

    public virtual int AddTieCount()
    {
        return 0;
    }

    public virtual void RemoveTieCount(int count = 1)
    {

    }

    public virtual Boolean IsTie()
    {
        return false;
    }

    public virtual int AddSleepCount()
    {
        return 0;
    }

    public virtual void RemoveSleepCount(int count = 1)
    {

    }

    public virtual Boolean IsSleep()
    {
        return false;
    }

    public virtual int AddImmortalCount()
    {
        return 0;
    }

    public virtual void RemoveImmortalCount(int count = 1)
    {

    }

    public virtual Boolean IsImmortal()
    {
        return false;
    }

    public virtual int AddIgnorePhysicDamageCount()
    {
        return 0;
    }

    public virtual void RemoveIgnorePhysicDamageCount(int count = 1)
    {
    }

    public virtual Boolean IsIgnoreDamageElement(EElemental element)
    {
        return false;
    }

    public virtual int AddIgnoreFireDamageCount()
    {
        return 0;
    }

    public virtual void RemoveIgnoreFireDamageCount(int count = 1)
    {
    }

    public virtual int AddIgnoreIceDamageCount()
    {
        return 0;
    }

    public virtual void RemoveIgnoreIceDamageCount(int count = 1)
    {
    }

    public virtual int AddIgnoreLightningDamageCount()
    {
        return 0;
    }

    public virtual void RemoveIgnoreLightningDamageCount(int count = 1)
    {
    }

    public virtual int AddIgnorePoisonDamageCount()
    {
        return 0;
    }

    public virtual void RemoveIgnorePoisonDamageCount(int count = 1)
    {
    }

    public virtual int AddIgnoreDarknessDamageCount()
    {
        return 0;
    }

    public virtual void RemoveIgnoreDarknessDamageCount(int count = 1)
    {
    }

    public virtual int AddIgnoreArcaneDamageCount()
    {
        return 0;
    }

    public virtual void RemoveIgnoreArcaneDamageCount(int count = 1)
    {
    }

    public virtual int AddIgnoreLightDamageCount()
    {
        return 0;
    }

    public virtual void RemoveIgnoreLightDamageCount(int count = 1)
    {
    }

    public virtual int AddIgnoreRegenFuryCount()
    {
        return 0;
    }

    public virtual void RemoveIgnoreRegenFuryCount(int count = 1)
    {
    }

    public virtual Boolean IsIgnoreRegenFury()
    {
        return false;
    }

    public virtual int AddSilentCount()
    {
        return 0;
    }

    public virtual void RemoveSilentCount(int count = 1)
    {

    }

    public virtual Boolean IsSilent()
    {
        return false;
    }

    public virtual int AddCannotAttackCount()
    {
        return 0;
    }

    public virtual void RemoveCannotAttackCount(int count = 1)
    {
    }


    public virtual Boolean IsCannotAttack()
    {
        return false;
    }

    public virtual int AddCannotBeTargetedCount()
    {
        return 0;
    }

    public virtual void RemoveCannotBeTargetedCount(int count = 1)
    {
    }

    public virtual Boolean IsCannotBeTargeted()
    {
        return false;
    }

    public virtual int AddCannotBeCastedSkillCount()
    {
        return 0;
    }

    public virtual void RemoveCannotBeCastedSkillCount(int count = 1)
    {
        
    }

    public virtual Boolean IsCannotBeCastedSkill()
    {
        return false;
    }

    public virtual Boolean AddHypnotize(int value)
    {
        return false;
    }

    public virtual void RemoveHypnotize()
    {
        
    }

    public virtual Boolean IsHypnotize()
    {
        return false;
    }

    public virtual int AddCharmCount()
    {
        return 0;
    }

    public virtual void RemoveCharmCount(int count = 1)
    {
        
    }

    public virtual Boolean IsCharm()
    {
        return false;
    }

    /// <summary>
    /// Writes the registered properties; in the base class these are position, orientation, view
    /// angle and team once RegisterObjectProperties has run.
    /// </summary>
    public virtual void Serialize(NetOutgoingMessage msg)
    {
        m_ObjectState.Serialize(msg);
    }

    public virtual void SerializeFullSync(NetOutgoingMessage msg)
    {

    }

    /// <summary>
    /// Applies the received property values, then lets OnDeserializeComplete update the transform.
    /// </summary>
    public virtual void Deserialize(NetIncomingMessage msg)
    {
        m_ObjectState.Deserialize(msg, true);
        OnDeserializeComplete();
    }

    public virtual void DeserializeFirstTime(NetIncomingMessage msg)
    {

    }

    /// <summary>
    /// Snaps the transform to the received position only for a live entity, and that check also
    /// makes sure UnityGameObject is non-null here. Orientation is not applied to the transform.
    /// </summary>
    protected virtual void OnDeserializeComplete()
    {
        if(IsAlive())
        {
            UnityGameObject.transform.position = m_Position.CurrentValue;
        }	
    }

    protected virtual void OnDeserializeFirstTimeComplete()
    {
    }

    protected virtual void OnPostInit()
    {

    }

    private void _unusedmethod()
    {
        List<JObjectProperties<CActionList>.JPropertiesRevision> _revisions = new List<JObjectProperties<CActionList>.JPropertiesRevision>();
        List<JObjectProperties<CInputCommandList>.JPropertiesRevision> _revisions2 = new List<JObjectProperties<CInputCommandList>.JPropertiesRevision>();
    }

}
