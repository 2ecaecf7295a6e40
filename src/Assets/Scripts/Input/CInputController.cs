using System.Collections.Generic;
using MOBA;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The player's input in battle, on the "UserInput" object that CEntityManager.CreateObject makes for
/// the CInput entity.
/// It owns the touch input (CTouchInput) and turns its gestures and the hero skill buttons of the play
/// panel into input commands (CInputCommand) on the CInput entity; in single player it applies them at
/// once as actions (CAction) on the characters, CInputControllerMP sends them to the server instead.
/// It keeps the command gauge (command points from the fury events of the owner characters, a stack of
/// at most three commands), the tutorial restrictions and the action counts the analytics report.
/// </summary>
public class CInputController : MonoBehaviour, JUnityControllerInterface
{
	#region Constant
	private const int MAX_COMMAND_STACK = 3;
	private const int MAX_SKILL_BUTTON = 5;
	private const ushort ULTIMATE_VOICE = 1;
	private const string SKILL_BUTTON_NAME = "SkillV2_";
	private const string COMMAND_FILL_NAME = "CommandFill";
	private const string STACK_COUNT_NAME = "Stack";
	#endregion

	#region Variable
	protected CInput m_pEntity;
	protected CTouchInput m_pTouchInput;
	protected CRadaComponent m_pRadarComponent;

	// Values of the command being applied
	protected CAction m_pAction;
	protected CEntity pCharEntity;
	protected CEntity pTargetEntity;
	protected CCharacter m_pCurrentOwner;
	protected ushort nCharID;
	protected ushort nSelectID;
	protected ushort nTargetID;
	protected ETargetType eTargetType;
	protected ETargetType m_eTargetType;
	protected Vector3 m_vTargetPos;

	// Command gauge
	private float m_fCommandPoint;
	private Image m_pCommandCountdown;
	private Text m_pStackCount;

	// Statistics
	private long m_nNumOfMoveAction;
	private long m_nNumOfCastFuryAction;

	private bool m_bDisableAllControl;

	// Tutorial
	private bool m_bTutorialCastSkill;
	private bool m_bTutorialMove;
	private bool m_bTutorialAttack;
	private ushort m_nTutorialCharUDID;
	private ushort m_nTutorialTargetUDID;
	private Vector3 m_vTutorialMovePos;
	private float m_fTutorialMoveRange;

	// Hero skill buttons of the play panel
	private List<CUGUIButtonBasicWithSlider> m_lsSkillButton = new List<CUGUIButtonBasicWithSlider>();
	private List<UnityAction<PointerEventData>> m_lsSkillButtonAction = new List<UnityAction<PointerEventData>>();
	#endregion

	#region Property
	/// <summary>
	/// Radar of the input: the alive enemies the touch input may forecast as targets
	/// </summary>
	public CRadaComponent RadarComponent
	{
		get { return m_pRadarComponent; }
	}

	public bool DisableAllControl
	{
		get { return m_bDisableAllControl; }
	}

	/// <summary>
	/// Fill of the command gauge on the play panel (1 when the gauge is full)
	/// </summary>
	public Image CommandCountdown
	{
		get
		{
			if (m_pCommandCountdown == null)
			{
				m_pCommandCountdown = CUGUIManager.Instance.GetUGUIComponentByName<Image>(COMMAND_FILL_NAME);
			}
			return m_pCommandCountdown;
		}
	}

	public float ATTACK_COEFFICIENT
	{
		get { return CDataManager.Instance.GameplayConfig.ATTACK_COEFFICIENT; }
	}

	public float ATTACKED_COEFFICIENT
	{
		get { return CDataManager.Instance.GameplayConfig.ATTACKED_COEFFICIENT; }
	}

	public float LASTHIT_COEFFICIENT
	{
		get { return CDataManager.Instance.GameplayConfig.LASTHIT_COEFFICIENT; }
	}

	public float COMPLETE_WAVE_COEFFICIENT
	{
		get { return CDataManager.Instance.GameplayConfig.COMPLETE_WAVE_COEFFICIENT; }
	}

	public float FURY_REGEN_COEFFICIENT
	{
		get { return CDataManager.Instance.GameplayConfig.FURY_REGEN_COEFFICIENT; }
	}
	#endregion

	#region JUnityControllerInterface
	public CEntity GetEntity()
	{
		return m_pEntity;
	}

	public void SetEntity(CEntity value)
	{
		m_pEntity = value as CInput;
	}
	#endregion

	#region Initialization
	/// <summary>
	/// Called by CInput.SetupConnection once the entity is set
	/// </summary>
	public void Init()
	{
		m_pTouchInput = new CTouchInput(this);

		m_pRadarComponent = new CRadaComponent(this.gameObject);
		// The input stands at the origin: its radar covers the whole field
		m_pRadarComponent.DetectedRange = float.MaxValue;
		m_pRadarComponent.CurrentTeam = m_pEntity.Team;
		m_pRadarComponent.ScanMode = EScanMode.AllEnemyAlive;
		m_pRadarComponent.QueryMode = EScanMode.AllEnemyAlive;

		m_fCommandPoint = 0.0f;
		UpdateCommmandSkill(CDataManager.Instance.GameplayConfig.F_INITIALIZATION);

		m_nNumOfMoveAction = 0;
		m_nNumOfCastFuryAction = 0;
		m_bDisableAllControl = false;
		_ClearTutorialCondition();
	}
	#endregion

	#region Unity Method
	void Update()
	{
		if (m_pEntity == null || !IsControlActive())
		{
			return;
		}

		_BindOwnerCharacters();
		_BindSkillButtons();
		_UpdateCommandUI();

		// The touch input casts its rays from the battle camera
		if (Camera.main != null)
		{
			m_pTouchInput.Update(Time.deltaTime);
		}
	}

	void FixedUpdate()
	{
		if (m_pEntity == null)
		{
			return;
		}

		m_pRadarComponent.Update(Time.fixedDeltaTime);

		if (CMatchManager.Instance.IsPlaying() && !CMatchManager.Instance.IsTutorial())
		{
			UpdateCommmandSkill(CDataManager.Instance.GameplayConfig.F_REGEN * Time.fixedDeltaTime);
		}
	}

	void OnDestroy()
	{
		_UnbindSkillButtons();
	}
	#endregion

	#region Control
	public ETeam GetTeam()
	{
		return m_pEntity.GetTeam();
	}

	public bool IsControlActive()
	{
		return m_pEntity != null && m_pEntity.IsControlActive();
	}

	/// <summary>
	/// Disable (or enable again) every control of the player: touches and skill buttons
	/// </summary>
	public void DisableControl(bool value)
	{
		m_bDisableAllControl = value;
	}

	public long GetNumOfMoveAction()
	{
		return m_nNumOfMoveAction;
	}

	public long GetNumOfCastFuryAction()
	{
		return m_nNumOfCastFuryAction;
	}
	#endregion

	#region Tutorial
	/// <summary>
	/// True while a tutorial waits for an ultimate: the touches are suspended
	/// </summary>
	public bool IsTutorialCastSkill()
	{
		return m_bTutorialCastSkill;
	}

	/// <summary>
	/// Wait for the ultimate of the character udid (0: any); with false, lift every tutorial restriction
	/// (the campaign mode calls it so when a tutorial step is done)
	/// </summary>
	public void SetTutorialCastSkillCondition(bool isTutorial, ushort udid = 0)
	{
		_ClearTutorialCondition();
		m_bTutorialCastSkill = isTutorial;
		m_nTutorialCharUDID = isTutorial ? udid : (ushort)0;
	}

	/// <summary>
	/// Accept only a move of the character udid to a point within range of position
	/// </summary>
	public void SetTutorialMoveCondition(bool isTutorial, ushort udid, Vector3 position, float range)
	{
		_ClearTutorialCondition();
		m_bTutorialMove = isTutorial;
		if (isTutorial)
		{
			m_nTutorialCharUDID = udid;
			m_vTutorialMovePos = position;
			m_fTutorialMoveRange = range;
		}
	}

	/// <summary>
	/// Accept only the attack of the character charUDID on the target targetUDID
	/// </summary>
	public void SetTutorialAttackCondition(bool isTutorial, ushort charUDID, ushort targetUDID)
	{
		_ClearTutorialCondition();
		m_bTutorialAttack = isTutorial;
		if (isTutorial)
		{
			m_nTutorialCharUDID = charUDID;
			m_nTutorialTargetUDID = targetUDID;
		}
	}

	private void _ClearTutorialCondition()
	{
		m_bTutorialCastSkill = false;
		m_bTutorialMove = false;
		m_bTutorialAttack = false;
		m_nTutorialCharUDID = 0;
		m_nTutorialTargetUDID = 0;
		m_vTutorialMovePos = Vector3.zero;
		m_fTutorialMoveRange = 0.0f;
	}

	private bool _IsTutorialCharacter(ushort charUDID)
	{
		return m_nTutorialCharUDID == 0 || m_nTutorialCharUDID == charUDID;
	}
	#endregion

	#region Add Command
	/// <summary>
	/// Move the character to a point; after it the character attacks nextTargetUDID (0: none)
	/// </summary>
	public void AddSelectPointCommand(ushort charUDID, Vector3 position, ushort nextTargetUDID)
	{
		if (m_pEntity == null)
		{
			return;
		}

		if (m_bTutorialAttack)
		{
			return;
		}

		if (m_bTutorialMove)
		{
			Vector3 offset = position - m_vTutorialMovePos;
			offset.y = 0.0f;
			if (!_IsTutorialCharacter(charUDID) || offset.magnitude > m_fTutorialMoveRange)
			{
				return;
			}
		}

		CInputCommand cmd = new CInputCommand(EInputCommand.SELECT_POINT);
		cmd.Write(charUDID);
		cmd.Write(position.x);
		cmd.Write(position.y);
		cmd.Write(position.z);
		cmd.Write((byte)ETargetType.NULL);
		cmd.Write(nextTargetUDID);

		m_nNumOfMoveAction++;
		m_pEntity.AddInputCommand(cmd);
		OnInputCommandChange();
	}

	/// <summary>
	/// Send the character to attack (or guard) the target
	/// </summary>
	public void AddSelectTargetCommand(ushort charUDID, ushort targetUDID, ETargetType targetType)
	{
		if (m_pEntity == null)
		{
			return;
		}

		if (m_bTutorialMove)
		{
			return;
		}

		if (m_bTutorialAttack && (!_IsTutorialCharacter(charUDID) || targetUDID != m_nTutorialTargetUDID))
		{
			return;
		}

		CInputCommand cmd = new CInputCommand(EInputCommand.SELECT_TARGET);
		cmd.Write(charUDID);
		cmd.Write(targetUDID);
		cmd.Write((byte)targetType);

		m_nNumOfMoveAction++;
		m_pEntity.AddInputCommand(cmd);
		OnInputCommandChange();
	}

	/// <summary>
	/// Play the character's skill of the slot (NONE: its first skill), the ultimate that spends its fury
	/// </summary>
	public void AddPlaySkillCommand(CCharacter character, ESkillSlotType eSlotType, ushort uiVoice)
	{
		if (m_pEntity == null || character == null)
		{
			return;
		}

		if (m_bTutorialCastSkill && !_IsTutorialCharacter(character.UDID))
		{
			return;
		}

		CInputCommand cmd = new CInputCommand(EInputCommand.PLAY_SKILL);
		cmd.Write(character.UDID);
		cmd.Write((byte)eSlotType);
		cmd.Write(uiVoice);

		m_nNumOfCastFuryAction++;
		m_pEntity.AddInputCommand(cmd);
		OnInputCommandChange();
	}
	#endregion

	#region Apply Command
	/// <summary>
	/// The commands of the input entity have changed: in single player they are applied at once
	/// </summary>
	public virtual void OnInputCommandChange()
	{
		if (m_pEntity == null)
		{
			return;
		}

		CInputCommandList pCommands = m_pEntity.GetInputCommand();

		for (int i = 0; i < pCommands.Commands.Count; ++i)
		{
			CInputCommand pCommand = pCommands.Commands[i];
			pCommand.Offset = 0;
			UpdateInputCommand(pCommand);
		}

		m_pEntity.ResetInputCommand();
	}

	/// <summary>
	/// Turn one command into the actions of its character
	/// </summary>
	public virtual void UpdateInputCommand(CInputCommand cmd)
	{
		switch (cmd.OpCode)
		{
			case EInputCommand.PLAY_SKILL:
				{
					nCharID = cmd.ReadUInt16();
					ESkillSlotType eSlotType = (ESkillSlotType)cmd.ReadByte();
					ushort uiVoice = cmd.ReadUInt16();
					pCharEntity = CEntityManager.Instance.FindEntityByUDID(nCharID);

					if (pCharEntity == null)
					{
						Debug.LogError("[CInputController] UpdateInputCommand/PLAY_SKILL character entity " + nCharID + " is null.");
						return;
					}

					m_pAction = CAction.Create(EAction.CHARACTER_INPUT_PLAY_SKILL);
					m_pAction.Write((byte)eSlotType);
					m_pAction.Write(uiVoice);
					pCharEntity.AddAction(m_pAction);
				}
				break;

			case EInputCommand.SELECT_OWNER:
				{
					nSelectID = cmd.ReadUInt16();
					m_pCurrentOwner = CEntityManager.Instance.FindEntityByUDID(nSelectID) as CCharacter;
				}
				break;

			case EInputCommand.SELECT_TARGET:
				{
					nCharID = cmd.ReadUInt16();
					nTargetID = cmd.ReadUInt16();
					eTargetType = (ETargetType)cmd.ReadByte();
					pCharEntity = CEntityManager.Instance.FindEntityByUDID(nCharID);
					pTargetEntity = CEntityManager.Instance.FindEntityByUDID(nTargetID);

					if (pCharEntity == null || pTargetEntity == null)
					{
						Debug.LogError("[CInputController] UpdateInputCommand/SELECT_TARGET entity " + nCharID + " or " + nTargetID + " is null.");
						return;
					}

					if (IsControlActive())
					{
						if (IsStackCountZero())
						{
							return;
						}

						CalculateCommandSkill();
					}

					m_pAction = CAction.Create(EAction.CHARACTER_INPUT_SELECT_TARGET);
					m_pAction.Write(nTargetID);
					m_pAction.Write((byte)eTargetType);
					pCharEntity.AddAction(m_pAction);

					m_pAction = CAction.Create(EAction.CHARACTER_INPUT_MOVE);
					m_vTargetPos = PathFindSystem.Instance.GetClosestNode(pTargetEntity.GetPosition(), true, -1).Position;
					m_pAction.Write(m_vTargetPos.x);
					m_pAction.Write(m_vTargetPos.y);
					m_pAction.Write(m_vTargetPos.z);
					m_pAction.Write((byte)eTargetType);
					pCharEntity.AddAction(m_pAction);
				}
				break;

			case EInputCommand.SELECT_POINT:
				{
					nCharID = cmd.ReadUInt16();
					m_vTargetPos.x = cmd.ReadFloat();
					m_vTargetPos.y = cmd.ReadFloat();
					m_vTargetPos.z = cmd.ReadFloat();
					m_eTargetType = (ETargetType)cmd.ReadByte();
					nTargetID = cmd.ReadUInt16();
					pCharEntity = CEntityManager.Instance.FindEntityByUDID(nCharID);

					if (pCharEntity == null)
					{
						Debug.LogError("[CInputController] UpdateInputCommand/SELECT_POINT character entity " + nCharID + " is null.");
						return;
					}

					if (IsControlActive())
					{
						if (IsStackCountZero())
						{
							return;
						}

						CalculateCommandSkill();
					}

					m_pAction = CAction.Create(EAction.CHARACTER_INPUT_MOVE);
					m_vTargetPos = PathFindSystem.Instance.GetClosestNode(m_vTargetPos, true, -1).Position;
					m_pAction.Write(m_vTargetPos.x);
					m_pAction.Write(m_vTargetPos.y);
					m_pAction.Write(m_vTargetPos.z);
					m_pAction.Write((byte)m_eTargetType);
					pCharEntity.AddAction(m_pAction);

					m_pAction = CAction.Create(EAction.CHARACTER_INPUT_SELECT_NEXT_TARGET);
					m_pAction.Write(nTargetID);
					pCharEntity.AddAction(m_pAction);
				}
				break;

			default:
				{
					Debug.LogError("[CInputController] UpdateInputCommand: command " + cmd.OpCode + " is not handled.");
				}
				break;
		}
	}
	#endregion

	#region Command Gauge
	/// <summary>
	/// Add command points (the fury events of the owner characters, times their coefficient)
	/// </summary>
	public void UpdateCommmandSkill(float value)
	{
		m_fCommandPoint = Mathf.Clamp(m_fCommandPoint + value, 0.0f, _GetMilestone(MAX_COMMAND_STACK));
	}

	/// <summary>
	/// True when no command is left; a tutorial waiting for a move or an attack always has one
	/// </summary>
	public bool IsStackCountZero()
	{
		if (m_bTutorialMove || m_bTutorialAttack)
		{
			return false;
		}

		return _GetStackCount() == 0;
	}

	/// <summary>
	/// Spend one command of the stack
	/// </summary>
	public void CalculateCommandSkill()
	{
		int stack = _GetStackCount();
		if (stack <= 0)
		{
			return;
		}

		float cost = _GetMilestone(stack) - _GetMilestone(stack - 1);
		m_fCommandPoint = Mathf.Max(0.0f, m_fCommandPoint - cost);
	}

	/// <summary>
	/// Command points needed for a stack of the given size (F1, F2, F3 milestones of the gameplay config)
	/// </summary>
	private float _GetMilestone(int stack)
	{
		CGameplayConfig config = CDataManager.Instance.GameplayConfig;
		switch (stack)
		{
			case 1:
				return config.F1_MILESTONE;
			case 2:
				return config.F2_MILESTONE;
			case 3:
				return config.F3_MILESTONE;
			default:
				return 0.0f;
		}
	}

	private int _GetStackCount()
	{
		int count = 0;
		for (int stack = 1; stack <= MAX_COMMAND_STACK; stack++)
		{
			if (m_fCommandPoint >= _GetMilestone(stack))
			{
				count = stack;
			}
		}
		return count;
	}

	/// <summary>
	/// Progress towards the next command, 1 when the stack is full
	/// </summary>
	private float _GetCommandFill()
	{
		int stack = _GetStackCount();
		if (stack >= MAX_COMMAND_STACK)
		{
			return 1.0f;
		}

		float below = _GetMilestone(stack);
		float above = _GetMilestone(stack + 1);
		if (above <= below)
		{
			return 1.0f;
		}

		return Mathf.Clamp01((m_fCommandPoint - below) / (above - below));
	}

	private void _UpdateCommandUI()
	{
		Image commandFill = CommandCountdown;
		if (commandFill != null)
		{
			commandFill.fillAmount = _GetCommandFill();
		}

		if (m_pStackCount == null)
		{
			m_pStackCount = CUGUIManager.Instance.GetUGUIComponentByName<Text>(STACK_COUNT_NAME);
		}
		if (m_pStackCount != null)
		{
			m_pStackCount.text = _GetStackCount().ToString();
		}
	}
	#endregion

	#region Owner Characters
	/// <summary>
	/// The owner characters report their fury events to this input (CFuryCompoment)
	/// </summary>
	private void _BindOwnerCharacters()
	{
		List<CCharacter> owners = CEntityManager.Instance.OwnerCharacters;
		for (int i = 0; i < owners.Count; i++)
		{
			if (owners[i].InputController == null)
			{
				owners[i].InputController = this;
			}
		}
	}

	/// <summary>
	/// Bind the hero skill buttons of the play panel (SkillV2_1..5) to the owner heroes, in their order,
	/// once the panel shows them
	/// </summary>
	private void _BindSkillButtons()
	{
		if (m_lsSkillButton.Count > 0)
		{
			return;
		}

		List<CCharacter> heroes = CEntityManager.Instance.OwnerHeroes;
		if (heroes.Count == 0)
		{
			return;
		}

		CUGUIButtonBasicWithSlider firstButton = CUGUIManager.Instance.GetUGUIComponentByName<CUGUIButtonBasicWithSlider>(SKILL_BUTTON_NAME + 1);
		if (firstButton == null || !firstButton.gameObject.activeInHierarchy)
		{
			return;
		}

		for (int i = 0; i < heroes.Count && i < MAX_SKILL_BUTTON; i++)
		{
			CUGUIButtonBasicWithSlider button = CUGUIManager.Instance.GetUGUIComponentByName<CUGUIButtonBasicWithSlider>(SKILL_BUTTON_NAME + (i + 1));
			if (button == null)
			{
				continue;
			}

			CCharacter hero = heroes[i];
			if (JUserProfile.Instance.GetCharacter(hero.Name) != null)
			{
				button.SetButtonEntity(hero);
			}

			JCharacterInfo characterInfo = CDataManager.Instance.GetCharacterInfo(hero.Name);
			if (characterInfo != null)
			{
				button.ChangeButtonImage(CUGUIAssetManager.LoadAvatar(characterInfo.AvatarID));
			}

			UnityAction<PointerEventData> action = delegate(PointerEventData eventData)
			{
				_OnClickSkillButton(hero);
			};
			button.OnButtonClick.AddListener(action);

			m_lsSkillButton.Add(button);
			m_lsSkillButtonAction.Add(action);
		}
	}

	private void _UnbindSkillButtons()
	{
		for (int i = 0; i < m_lsSkillButton.Count; i++)
		{
			if (m_lsSkillButton[i] != null)
			{
				m_lsSkillButton[i].OnButtonClick.RemoveListener(m_lsSkillButtonAction[i]);
			}
		}
		m_lsSkillButton.Clear();
		m_lsSkillButtonAction.Clear();
	}

	/// <summary>
	/// A hero button casts the hero's ultimate when its fury is full
	/// </summary>
	private void _OnClickSkillButton(CCharacter hero)
	{
		if (m_bDisableAllControl || !IsControlActive() || !CMatchManager.Instance.IsPlaying())
		{
			return;
		}

		if (!hero.IsAlive() || hero.GetFury() < hero.GetCharacterData().GetFury())
		{
			return;
		}

		AddPlaySkillCommand(hero, ESkillSlotType.NONE, ULTIMATE_VOICE);
	}
	#endregion
}
