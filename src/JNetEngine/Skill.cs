/*
 * Holds a skill entity's skill ID, level, owner and target, and starts or stops its
 * CSkillController from incoming actions. SetupConnection fetches the controller from the
 * GameObject and has to run before OnNewAction. OnNewAction decodes each command in the action
 * list and drives the controller's state. All three spawn actions begin with the same payload of
 * skill ID, level, owner and target, and the position spawn adds a target point. Start parameters
 * sit in a separate dictionary that SetStartParameter refills and GetStartParameter hands out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using JNetworkLayer;

using MOBA;

public class CSkill : CEntity
{
    #region Variable
    /// <summary>
    /// The skill ID is 32-bit, while the level and UDIDs are 16-bit. The level defaults to 1 and
    /// the others to 0.
    /// </summary>
    protected JObjectProperties<uint> m_SkillID;
    protected JObjectProperties<ushort> m_SkillLevel;
    protected JObjectProperties<ushort> m_OwnerUDID;
    protected JObjectProperties<ushort> m_TargetUDID;

    /// <summary>
    /// The controller set in SetupConnection, which is null until then.
    /// </summary>
    public CSkillController SkillController { get { return m_pSkillController; } }
    CSkillController m_pSkillController;
    #endregion

    #region Constructor
    public CSkill( EEntityType type, string name, GameObject gameObject, bool isController, bool isServer, bool isRemote)
        : base( type, name, gameObject, isController, isServer, isRemote )
    {
        m_SkillID = new JObjectProperties<uint>("SkillID", 0);
        m_SkillLevel = new JObjectProperties<ushort>("SkillLevel", 1);
        m_OwnerUDID = new JObjectProperties<ushort>("OwnerUDID", 0);
        m_TargetUDID = new JObjectProperties<ushort>("TargetUDID", 0);
    }
    #endregion

    /// <summary>
    /// Registers the four skill properties after the base entity's own.
    /// </summary>
    public override void RegisterObjectProperties()
    {
        base.RegisterObjectProperties();

        RegisterObjectState(m_SkillID, false);
        RegisterObjectState(m_SkillLevel, false);
        RegisterObjectState(m_OwnerUDID, false);
        RegisterObjectState(m_TargetUDID, false);
    }

    public override void SetupConnection()
    {
        base.SetupConnection();

        // controller
        m_pSkillController = UnityGameObject.GetComponent<CSkillController>();
        // SetEntity runs before Init, so Init sees the entity already linked.
        m_pSkillController.SetEntity(this);
        m_pSkillController.Init();
    }

    protected override void OnNewAction()
    {
        base.OnNewAction();

        CActionList actionList = GetActionList();
        if (actionList.Commands.Count > 0)
        {
            // do action based on command id
            for (int i = 0; i < actionList.Commands.Count; i++)
            {
                CAction action = actionList.Commands[i];
                // Each command is decoded from offset 0.
                action.Offset = 0;

                switch (action.OpCode)
                {
                    // Action spawn
                    case EAction.SKILL_SPAWN_INSTANCE:
                        // The payload is a uint skill ID followed by three ushorts for level,
                        // owner and target. SKILL_SPAWN_TARGETENTITY reads exactly the same
                        // fields.
                        uint skillID = action.ReadUInt32();
                        ushort skillLevel = action.ReadUInt16();
                        ushort ownerUDID = action.ReadUInt16();
                        ushort targetUDID = action.ReadUInt16();

                        m_SkillID.SetValue(skillID);
                        m_SkillLevel.SetValue(skillLevel);
                        m_OwnerUDID.SetValue(ownerUDID);
                        m_TargetUDID.SetValue(targetUDID);

                        // The state is set to Begin before the controller is activated.
                        m_pSkillController.SetState(ESkillControllerState.Begin);
                        m_pSkillController.SetActive(true);
                        break;

                    case EAction.SKILL_SPAWN_TARGETENTITY:
                        uint skillID2 = action.ReadUInt32();
                        ushort skillLevel2 = action.ReadUInt16();
                        ushort ownerUDID2 = action.ReadUInt16();
                        ushort targetUDID2 = action.ReadUInt16();

                        m_SkillID.SetValue(skillID2);
                        m_SkillLevel.SetValue(skillLevel2);
                        m_OwnerUDID.SetValue(ownerUDID2);
                        m_TargetUDID.SetValue(targetUDID2);

                        m_pSkillController.SetState(ESkillControllerState.Begin);
                        m_pSkillController.SetActive(true);
                        break;

                    case EAction.SKILL_SPAWN_TARGETPOSITION:

                        // Reads the same four leading fields, then three floats of the target
                        // point, which go straight to the controller.
                        uint skillID3 = action.ReadUInt32();
                        ushort skillLevel3 = action.ReadUInt16();
                        ushort ownerUDID3 = action.ReadUInt16();
                        ushort targetUDID3 = action.ReadUInt16();

                        float x = action.ReadFloat();
                        float y = action.ReadFloat();
                        float z = action.ReadFloat();

                        m_SkillID.SetValue(skillID3);
                        m_SkillLevel.SetValue(skillLevel3);
                        m_OwnerUDID.SetValue(ownerUDID3);
                        m_TargetUDID.SetValue(targetUDID3);
                        m_pSkillController.SetTargetPosition( new Vector3(x,y,z) );

                        m_pSkillController.SetState(ESkillControllerState.Begin);
                        m_pSkillController.SetActive(true);
                        break;

                    // Action un-spawn
                    case EAction.SKILL_UNSPAWN:
                        // Unspawn only moves the controller to Exit. Nothing here deactivates it.
                        m_pSkillController.SetState(ESkillControllerState.Exit);
                        break;
                }
            }
        }
    }

    public ushort GetOwnerUDID()
    {
        return m_OwnerUDID.CurrentValue;
    }
    public override ushort GetTargetUDID()
    {
        return m_TargetUDID.CurrentValue;
    }
    public uint GetSkillID()
    {
        return m_SkillID.CurrentValue;
    }
    public ushort GetSkillLevel()
    {
        return m_SkillLevel.CurrentValue;
    }

    /// <summary>
    /// Each skill instance has its own copy of the start parameters.
    /// </summary>
    Dictionary<string, object> m_dicStartParameter = new Dictionary<string,object>();

    /// <summary>
    /// A null argument leaves the current parameters untouched. Otherwise the dictionary is cleared
    /// and refilled, so keys missing from the new set are dropped, and reference-type values stay
    /// shared with the caller.
    /// </summary>
    public void SetStartParameter(Dictionary<string, object> parameters)
    {
        if (parameters == null) return;

        m_dicStartParameter.Clear();
        foreach (KeyValuePair<string, object> pair in parameters)
        {
            string key = pair.Key;
            object value = pair.Value;

            m_dicStartParameter[key] = value;
        }
    }
    /// <summary>
    /// Returns the internal dictionary itself, so changes the caller makes show up in later reads.
    /// </summary>
    public Dictionary<string, object> GetStartParameter()
    {
        return m_dicStartParameter;
    }
}
