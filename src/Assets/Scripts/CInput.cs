/*
 * Player-input entity: it binds to the CInputController on its GameObject, carries a networked
 * list of input commands and feeds received commands to that controller. The controller is looked
 * up and initialised in SetupConnection, which the base constructor calls before this constructor
 * body runs. The team is then set to TEAM_1, which also updates the controller's radar.
 */
using System;
using JNetworkLayer;
using Lidgren.Network;
using MOBA;
using UnityEngine;

public class CInput : CEntity
{
    protected JObjectProperties<CInputCommandList> m_InputCommandList;
    private CInputController m_pGameController;
    public Boolean m_CanControl;

    public CInput(EEntityType type, String name, GameObject gameObject, Boolean isController, Boolean isServer, Boolean isRemote)
        : base(type, name, gameObject, isController, isServer, isRemote)
    {
        Type = type;
        Name = name;
        UnityGameObject = gameObject;
        // Created only after SetupConnection has already run, so that override cannot use this
        // list.
        m_InputCommandList = new JObjectProperties<CInputCommandList>("InputCommandList", new CInputCommandList());
        // Depends on m_pGameController, which SetupConnection set during the base constructor.
        SetTeam(ETeam.TEAM_1);
        m_CanControl = true;
    }

    public override void SetupConnection()
    {
        base.SetupConnection();

        // Expects the GameObject to carry a CInputController; this runs from inside the base
        // constructor.
        m_pGameController = UnityGameObject.GetComponent<CInputController>();
        m_pGameController.SetEntity(this);

        m_pGameController.Init();
    }

    public override void RegisterObjectProperties()
    {
        base.RegisterObjectProperties();
        // Registered under the name InputCommandList with Enable false.
        RegisterObjectState(m_InputCommandList, false);
        m_InputCommandList.ReadOnly = ServerObject;
    }

    protected override void OnDeserializeComplete()
    {
        base.OnDeserializeComplete();
    }

    public override void Serialize(NetOutgoingMessage msg)
    {
        base.Serialize(msg);
    }

    public override void Deserialize(NetIncomingMessage msg)
    {
        base.Deserialize(msg);
    }

    public override void SetTeam(ETeam team)
    {
        base.SetTeam(team);
        m_pGameController.RadarComponent.CurrentTeam = team;
    }

    /// <summary>
    /// Decodes a command list into the shared list, sets each command's Offset to 0 before handing
    /// it to the controller, then empties the list. Any exception is logged and swallowed, and if
    /// one is thrown partway through, the list is not cleared.
    /// </summary>
    public void OnMPInputCommand(NetIncomingMessage msg)
    {
        try
        {

            Debug.Log("Recieve Cmd " + Team);

            CInputCommandList commandList = m_InputCommandList.CurrentValue;
            commandList.Deserialize(msg);

            for (int i = 0; i < commandList.Commands.Count; i++)
            {
                var cmd = commandList.Commands[i];
                cmd.Offset = 0;
                m_pGameController.UpdateInputCommand(cmd);
            }

            commandList.Clear();
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception " + ex);
        }
    }

    public CInputController GetInputController()
    {
        return m_pGameController;
    }

    public CInputCommandList GetInputCommand()
    {
        return m_InputCommandList.CurrentValue;
    }

    public void ResetInputCommand()
    {
        m_InputCommandList.CurrentValue.Clear();
    }

    /// <summary>
    /// The list is changed in place rather than through SetValue, so the change flag is set by
    /// hand.
    /// </summary>
    public void AddInputCommand(CInputCommand cmd)
    {
        m_InputCommandList.CurrentValue.AddCommand(cmd);
        m_InputCommandList.SetChangeFlag(true);
    }

    public void RemoveInputCommand(CInputCommand cmd)
    {
        m_InputCommandList.CurrentValue.RemoveCommand(cmd);
    }

    public CInputCommand GetLastInputCommand()
    {
        return m_InputCommandList.CurrentValue.GetLastCommand();
    }

    public Boolean IsControlActive()
    {
        return m_CanControl;
    }

    public void SetControlActive(Boolean val)
    {
        m_CanControl = val;
    }

    public override void OnTurnEnd()
    {
        base.OnTurnEnd();
    }

}
