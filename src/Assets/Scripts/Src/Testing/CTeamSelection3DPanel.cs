/*
 * Shows a team selection screen: a scroll view of character buttons filled a few per frame, then a
 * row of slots that hold 3D models of the selected characters. OnInit finds the scene objects and
 * wires click listeners; OnEnter shows the panel; OnUpdateUGUI then steps m_eLoadStep from Begin
 * through LoadHero, LoadPet, LoadLastTeam and End, one step per frame. Loading only runs once
 * m_eLoadStep is set to Begin, because its initial value Done leaves the update loop idle.
 * LoadLastTeam marks the saved team as selected, and RefreshTeamSelected gives each selected
 * button the next slot, either reusing a model cached in m_ModelCollection or starting an async
 * load whose callback parents the model under that slot.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

public class CTeamSelection3DPanel : CUGUIBase
{
	#region Events
	#endregion

	#region Variables
	/// <summary>
	/// Upper bound on scroll items filled per frame by the hero loaders; with 7 heroes the loads
	/// cover indices 0-2, 3-5 and 6 over three frames.
	/// </summary>
	const int m_nCharacterPerFrame = 3;

	GameObject m_goBackGround;

	CUGUIButtonBasic m_btnGo;
	CUGUIButtonBasic m_btnBack;
	CUGUIButtonBasic m_btnYes;
	CUGUIButtonBasic m_btnClose;

	Text m_txtPower;

	// [new strategy] instead of adding available slots to select with an arc, we will use scrollview instead
	CUGUIScrollView m_pCharScrollView;

	/// <summary>
	/// Character buttons filled during the current load, in load order until LoadLastTeam re-sorts
	/// them.
	/// </summary>
	List<CUGUIButtonCharacter> m_lsButtonCharacter;
	/// <summary>
	/// Slot buttons, filled in OnInit alongside m_lsSlot, so index i in both lists refers to the
	/// object named Slot_i.
	/// </summary>
	List<CUGUIButtonCharacter> m_lsButtonSlot;

	List<GameObject> m_lsSlot;

	// We need to hold a collection of model already instantiated to avoid multi instantiation
	Dictionary<CUGUIButtonCharacter, GameObject> m_ModelCollection;

	/// <summary>
	/// Reset to 0 in OnEnter and shown through m_txtPower.
	/// </summary>
	int m_nPower;

	// the data loading step
	ELoadStep m_eLoadStep = ELoadStep.Done;
	/// <summary>
	/// Next hero index to fill; it persists between frames so LoadHero can resume, and the Begin
	/// step resets it.
	/// </summary>
	int m_nHeroIndex;
	int m_nPetIndex;
	#endregion

	#region Main

	/// <summary>
	/// When true, finished hero model loads are discarded after the pending count is decremented.
	/// </summary>
	bool m_isDisableAcsync = false;
	/// <summary>
	/// Pending async model loads: LoadModel increments it and the hero callback decrements it.
	/// </summary>
	int m_nAcsyncLoadCount = 0;

	/// <summary>
	/// Steps run in declaration order; a loading step advances only when its loader reports nothing
	/// left to load.
	/// </summary>
	enum ELoadStep : byte
	{
		Begin,
		LoadHero,
		LoadPet,
		LoadLastTeam,
		End,
		Done
	}

	/// <summary>
	/// Each value maps to a set of visible slot children in SetSlotStatus.
	/// </summary>
	enum ESlotStatus : byte
	{
		None,
		Loading,
		HeroInside
	}

	/// <summary>
	/// Passed through the async loaders as extraData, so the completion callback knows which slot
	/// and which character button the model belongs to.
	/// </summary>
	class AcsyncAdditionalModelData
	{
		public Transform parent;
		public CUGUIButtonCharacter btnSlot;
		public CUGUIButtonCharacter btnCharacter;
		public string name = string.Empty;
	}

	#endregion

	#region Methods

	public CTeamSelection3DPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName)
	{

	}

	/// <summary>
	/// In Arena, the defense team replaces the attack team when the current action is
	/// SetDefenseTeam. In Crusade, IDs of characters with HP at or below 0 are blanked in the
	/// returned array, so {"h1","h2"} with h2 dead becomes {"h1",""} and h2 is not reselected.
	/// Unknown modes give an empty array, which selects nobody.
	/// </summary>
	string[] GetLastTeam(MOBA.EGameMode mode)
	{
		string[] _team;
		switch (mode)
		{
		case MOBA.EGameMode.Arena:
			_team = CUserCache.GetArenaTeamAttack();
			if (CUserCache.GetGameAction() == MOBA.EGameAction.SetDefenseTeam)
			{
				_team = JUserProfile.Instance.Arena.ListDefenseCharacterID;
			}
			break;

		case MOBA.EGameMode.Crusade:
			_team = CUserCache.GetCrusadeTeamAttack();
			JCrusade crusade = JUserProfile.Instance.Crusade;
			for (int i = 0; i < crusade.ListCharacterStatus.Count; i++)
			{
				if (crusade.ListCharacterStatus[i].HP <= 0f)
				{
					for (int j = 0; j < _team.Length; j++)
					{
						if (_team[j] == crusade.ListCharacterStatus[i].ID)
						{
							_team[j] = string.Empty;
						}
					}
				}
			}
			break;

		case MOBA.EGameMode.Campaign:
			_team = CUserCache.GetCampaignTeamAttack();
			break;

		default:
			_team = new string[0];
			break;
		}

		return _team;
	}

	#region Overrides

	public override void OnInit()
	{
		base.OnInit();

		// The panel's Camera is the world camera of the scene's Canvas.
		Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
		ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"), "TeamSelection");

		m_goBackGround = CGameUtility.FindObject(BackgroundPanel, "TeamSelection");

		m_txtPower = CGameUtility.FindObject(ParentPanel, "number").GetComponent<Text>();

		m_pCharScrollView = CGameUtility.FindObject(ParentPanel, "Characters").GetComponent<CUGUIScrollView>();

		m_btnGo = CGameUtility.FindObject(ParentPanel, "Go").GetComponent<CUGUIButtonBasic>();
		m_btnBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButtonBasic>();

		m_btnGo.OnButtonClick.AddListener(OnClickGo);
		m_btnBack.OnButtonClick.AddListener(OnClickBack);

		m_lsButtonCharacter = new List<CUGUIButtonCharacter>();
		m_lsButtonSlot = new List<CUGUIButtonCharacter>();
		m_lsSlot = new List<GameObject>();

		m_ModelCollection = new Dictionary<CUGUIButtonCharacter, GameObject>();

		GameObject goCharSelected = CGameUtility.FindObject(ParentPanel, "SelectedCharacters");
		// One slot per child of SelectedCharacters, looked up by the name Slot_0 upward. Slots
		// share the click handler with the scroll buttons.
		for (int i = 0; i < goCharSelected.transform.childCount; i++)
		{
			CUGUIButtonCharacter slot = CGameUtility.FindObject(goCharSelected, "Slot_" + i).GetComponent<CUGUIButtonCharacter>();
			slot.OnButtonClick.AddListener(OnClickButtonCharacter);
			m_lsButtonSlot.Add(slot);

			GameObject pos = CGameUtility.FindObject(slot.gameObject, "Pos");
			m_lsSlot.Add(pos);
		}
	}

	public override void OnEnter()
	{
		ParentPanel.SetActive(true);
		m_goBackGround.SetActive(true);

		m_nPower = 0;
		m_txtPower.text = m_nPower.ToString();

		CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, false, false, false, false, false, false, false, false, false, false);
		CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);

		CUGUIManager.Instance.PushFlow(this);
		SetProjectionCamera(true);
	}

	/// <summary>
	/// Hides the background and empties the scroll view, so the next load rebuilds its items.
	/// </summary>
	public override bool OnInvisible()
	{
		m_goBackGround.SetActive(false);

		m_pCharScrollView.RemoveAllItem();

		return true;
	}

	/// <summary>
	/// Advances at most one load step per frame; the LoadHero step may repeat over several frames
	/// while batches remain.
	/// </summary>
	public override void OnUpdateUGUI(float dt)
	{
		switch (m_eLoadStep)
		{
		case ELoadStep.Begin:
			m_lsButtonCharacter.Clear();

			m_nHeroIndex = 0;
			m_nPetIndex = 0;

			m_eLoadStep = ELoadStep.LoadHero;
			break;

		case ELoadStep.LoadHero:
			bool isMoreToLoad = LoadHero(CUserCache.GetGameMode());
			if (!isMoreToLoad)
			{
				m_eLoadStep = ELoadStep.LoadPet;
			}
			break;

		case ELoadStep.LoadPet:
			isMoreToLoad = LoadPet(CUserCache.GetGameMode());
			if (!isMoreToLoad)
			{
				m_eLoadStep = ELoadStep.LoadLastTeam;
			}
			break;

		case ELoadStep.LoadLastTeam:
			isMoreToLoad = LoadLastTeam();
			if (!isMoreToLoad)
			{
				m_eLoadStep = ELoadStep.End;
			}
			break;

		case ELoadStep.End:
			// Runs only after every item is added, so the layout and the start position take all
			// of them into account.
			m_pCharScrollView.Reposition(true);
			m_pCharScrollView.MoveToStartInstance();

			m_eLoadStep = ELoadStep.Done;
			break;

		case ELoadStep.Done:
			// do nothing
			break;
		}

		// Escape acts as Back only when no popup is open and the tutorial is not running.
		if (Input.GetKeyDown(KeyCode.Escape)
			&& !CUGUIManager.Instance.IsPopupOnScene()
			&& !JUserProfile.Instance.IsTutorial())
		{
			OnClickBack(null);
		}
	}

	#endregion

	#region Team Functions

	bool IsFullTeam()
	{
		return false;
	}

	bool IsEmptyTeam()
	{
		return false;
	}

	bool IsFullHero()
	{
		return false;
	}

	bool IsFullPet()
	{
		return false;
	}

	void RelocateModel(CUGUIButtonCharacter btnSlot, GameObject model)
	{
	}

	/// <summary>
	/// None hides the whole slot, Loading shows only the loading indicator, and HeroInside shows
	/// Pos and Image. Children are found by name on each call.
	/// </summary>
	void SetSlotStatus(CUGUIButtonCharacter btnSlot, ESlotStatus status)
	{
		GameObject pos = CGameUtility.FindObject(btnSlot.gameObject, "Pos");
		GameObject image = CGameUtility.FindObject(btnSlot.gameObject, "Image");
		GameObject _loading = CGameUtility.FindObject(btnSlot.gameObject, "Loading");

		switch (status)
		{
		case ESlotStatus.None:
			btnSlot.gameObject.SetActive(false);
			pos.SetActive(false);
			image.SetActive(false);
			_loading.SetActive(false);
			break;
		case ESlotStatus.Loading:
			btnSlot.gameObject.SetActive(true);
			pos.SetActive(false);
			image.SetActive(false);
			_loading.SetActive(true);
			break;

		case ESlotStatus.HeroInside:
			btnSlot.gameObject.SetActive(true);
			pos.SetActive(true);
			image.SetActive(true);
			_loading.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Puts the slot in Loading state until a callback fills it. IDs starting with "h" are loaded
	/// as skinned meshes at the shop LOD quality with default skins; any other ID loads a prefab
	/// named by the character data's _Model under Prefabs/Characters.
	/// </summary>
	void LoadModel(CUGUIButtonCharacter btnCharacter, CUGUIButtonCharacter btnSlot)
	{
		SetSlotStatus(btnSlot, ESlotStatus.Loading);

		AcsyncAdditionalModelData data = new AcsyncAdditionalModelData();
		data.name = btnCharacter.Data._ID;
		data.btnSlot = btnSlot;
		data.parent = CGameUtility.FindObject(btnSlot.gameObject, "Pos").transform;
		data.btnCharacter = btnCharacter;
		m_nAcsyncLoadCount++;
		if (btnCharacter.Data._ID.StartsWith("h"))
		{
			int quality = (int)JAutoQualitySetting.GetInstance().QualityShopLOD;

			CSkinnedMeshUtility.Instance.LoadAcsync(quality, btnCharacter.Data.Info.CharLogicID,
				CSkinManager.GetDefaultSkins(btnCharacter.Data.Info.CharLogicID), true, true, "Default",
				AcsyncLoadHeroModelAdditionalComplete,
				data);
		}
		else
		{
			string modelName = CDataManager.Instance.GetCharacterData(btnCharacter.Data._ID, false)._Model;

			CDlcUtility.GetPrefabAcsync("Prefabs/Characters/" + modelName, AcsyncLoadPetModelAdditionalComplete, data);
		}
	}

	#endregion

	void SelectCharacter()
	{
	}

	void DeSelectCharacter()
	{
	}

	/// <summary>
	/// Walks the buttons in list order. An unselected button hides its cached model; each selected
	/// button takes the next slot, so selected buttons at positions 1 and 4 go to Slot_0 and
	/// Slot_1. The slot indexer throws if more buttons are selected than there are slots.
	/// </summary>
	void RefreshTeamSelected()
	{
		int slotIndex = 0;
		GameObject model = null;
		CUGUIButtonCharacter btnSlot = null, btnCharacter = null;
		for (int i = 0; i < m_lsButtonCharacter.Count; i++)
		{
			if (m_lsButtonCharacter[i].IsSelected == false)
			{
				if (m_ModelCollection.ContainsKey(m_lsButtonCharacter[i]) && m_ModelCollection[m_lsButtonCharacter[i]] != null)
				{
					m_ModelCollection[m_lsButtonCharacter[i]].SetActive(false);
				}
			}
			else
			{
				if (m_ModelCollection.ContainsKey(m_lsButtonCharacter[i]) && m_ModelCollection[m_lsButtonCharacter[i]] != null)
				{
					model = m_ModelCollection[m_lsButtonCharacter[i]];
					btnSlot = m_lsButtonSlot[slotIndex++];

					RelocateModel(btnSlot, model);
				}
				else
				{
					btnSlot = m_lsButtonSlot[slotIndex++];
					btnCharacter = m_lsButtonCharacter[i];

					LoadModel(btnCharacter, btnSlot);
				}
			}
		}
	}

	/// <summary>
	/// Return whether there are still characters left to load
	/// </summary>
	/// <returns><c>true</c>, if more characters remain to be loaded; <c>false</c> otherwise.</returns>
	bool LoadHero(MOBA.EGameMode mode)
	{
		switch (mode)
		{
		case MOBA.EGameMode.Crusade:
			return LoadHeroMobaMode();

		case MOBA.EGameMode.Assault:
			return LoadHeroArenaV2Mode();

		default:
			return LoadHero();
		}
	}

	/// <summary>
	/// The batch end is m_nHeroIndex + 3, clamped to the hero count; at index 3 with 5 heroes it is
	/// 5, so heroes 3 and 4 are filled and false is returned. Scroll items past the batch end are
	/// hidden. Existing items are reused, and a pooled SampleHeroV2 is added only when the view has
	/// too few. Each item is named by its index.
	/// </summary>
	bool LoadHero()
	{
		int numLoadInFrame = 0;
		GameObject obj = null;
		CUGUIButtonCharacter buttonChar = null;

		numLoadInFrame = m_nHeroIndex + m_nCharacterPerFrame;
		numLoadInFrame = Mathf.Clamp(numLoadInFrame, 0, JUserProfile.Instance.ListHero.Count);

		for (int i = numLoadInFrame; i < m_pCharScrollView.Count; i++)
		{
			m_pCharScrollView.GetItem(i).SetActive(false);
		}

		while (m_nHeroIndex < numLoadInFrame)
		{
			if (m_nHeroIndex >= m_pCharScrollView.Count)
			{
				obj = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
				m_pCharScrollView.AddItem(obj);
			}

			obj = m_pCharScrollView.GetItem(m_nHeroIndex);
			obj.name = m_nHeroIndex.ToString();
			buttonChar = obj.GetComponent<CUGUIButtonCharacter>();
			buttonChar.Init(false);
			buttonChar.SetData(JUserProfile.Instance.ListHero[m_nHeroIndex]);
			buttonChar.SetEnable(true);
			buttonChar.gameObject.SetActive(true);
			buttonChar.OnButtonClick.AddListener(OnClickButtonCharacter);

			m_lsButtonCharacter.Add(buttonChar);

			m_nHeroIndex++;
		}

		if (m_nHeroIndex >= JUserProfile.Instance.ListHero.Count)
		{
			// all data is loaded
			return false;
		}

		// not all char is loaded
		return true;
	}


	bool LoadHeroArenaV2Mode()
	{
		return false;
	}

	/// <summary>
	/// Uses the same batching over the crusade character statuses. Dead characters (HP at or below
	/// 0) are shown disabled with revival, and each button starts deselected with its stored health
	/// and fury.
	/// </summary>
	bool LoadHeroMobaMode()
	{
		int numLoadInFrame = 0;
		GameObject obj = null;
		JCrusade crusade = JUserProfile.Instance.Crusade;
		JCrusadeNode node = crusade.GetNode(CUserCache.GetCrusadeCurrentNodeID());
		JCharacterStatus charStat = null;
		CUGUIButtonCharacter buttonChar = null;

		numLoadInFrame = m_nHeroIndex + m_nCharacterPerFrame;
		numLoadInFrame = Mathf.Clamp(numLoadInFrame, 0, crusade.ListCharacterStatus.Count);

		for (int i = numLoadInFrame; i < m_pCharScrollView.Count; i++)
		{
			m_pCharScrollView.GetItem(i).SetActive(false);
		}

		while (m_nHeroIndex < numLoadInFrame)
		{
			if (m_nHeroIndex >= m_pCharScrollView.Count)
			{
				obj = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
				m_pCharScrollView.AddItem(obj);
			}

			obj = m_pCharScrollView.GetItem(m_nHeroIndex);
			obj.name = m_nHeroIndex.ToString();

			charStat = crusade.ListCharacterStatus[m_nHeroIndex];
			bool isAlive = charStat.HP > 0f;

			buttonChar = obj.GetComponent<CUGUIButtonCharacter>();
			buttonChar.Init(false);
			buttonChar.SetData(JUserProfile.Instance.GetCharacter(charStat.ID));
			buttonChar.SetHeath(charStat.HP);
			buttonChar.SetFury(charStat.Fury);
			buttonChar.SetRevival(!isAlive);
			buttonChar.SetEnable(isAlive);
			buttonChar.SetSelected(false);
			buttonChar.gameObject.SetActive(true);
			buttonChar.OnButtonClick.AddListener(OnClickButtonCharacter);

			m_lsButtonCharacter.Add(buttonChar);

			m_nHeroIndex++;
		}

		if (m_nHeroIndex >= crusade.ListCharacterStatus.Count)
		{
			// all data is loaded
			return false;
		}

		// not all char is loaded
		return true;
	}

	/// <summary>
	/// Return whether there are still characters left to load
	/// </summary>
	/// <returns><c>true</c>, if more characters remain to be loaded; <c>false</c> otherwise.</returns>
	bool LoadPet(MOBA.EGameMode mode)
	{
		switch (mode)
		{
		case MOBA.EGameMode.Crusade:
			return LoadPetMobaMode();

		case MOBA.EGameMode.Assault:
			return LoadPetArenaV2Mode();

		default:
			return LoadPet();
		}
	}

	bool LoadPet()
	{
		return false;
	}

	bool LoadPetArenaV2Mode()
	{
		return false;
	}

	bool LoadPetMobaMode()
	{
		return false;
	}

	/// <summary>
	/// Reorders the buttons with CompareCollectionSortID and then reverses them, so slots fill in
	/// that reversed order. A button is selected when its ID matches any last-team entry. A null
	/// team leaves the selection untouched and skips the slot refresh. This step always finishes in
	/// one frame.
	/// </summary>
	bool LoadLastTeam()
	{
		System.Collections.Generic.IComparer<CUGUIButtonCharacter> comparer = new CompareCollectionSortID();
		m_lsButtonCharacter.Sort(comparer);
		m_lsButtonCharacter.Reverse();

		string[] lastTeam = GetLastTeam(CUserCache.GetGameMode());
		if (lastTeam == null)
		{
			return false;
		}

		for (int i = 0; i < m_lsButtonCharacter.Count; i++)
		{
			m_lsButtonCharacter[i].SetSelected(false);
			for (int j = 0; j < lastTeam.Length; j++)
			{
				if (lastTeam[j] == m_lsButtonCharacter[i].Data._ID)
				{
					m_lsButtonCharacter[i].SetSelected(true);
				}
			}
		}

		RefreshTeamSelected();

		return false;
	}

	#region Click Events

	void OnClickYes(PointerEventData arg)
	{

	}

	void OnClickClose(PointerEventData arg)
	{

	}

	void OnClickBack(PointerEventData arg)
	{

	}

	void OnClickGo(PointerEventData arg)
	{

	}

	/// <summary>
	/// Toggles the selected state of the pressed object's button; the slots are not refreshed here.
	/// </summary>
	void OnClickButtonCharacter(PointerEventData arg)
	{
		CUGUIButtonCharacter btnCharacter = arg.pointerPress.GetComponent<CUGUIButtonCharacter>();
		btnCharacter.SetSelected(!btnCharacter.IsSelected);
	}


	internal void OnArenaSetDefenseTeam()
	{
	}

	internal void OnArena2SetDefenseTeam(string node, string[] charIDs)
	{
	}

	void _OnArenaSetDefenseTeamComplete(bool isSuccess)
	{
	}

	void _OnArena2SetDefenseTeamComplete(bool isSuccess)
	{
	}

	void _OnArenaRequestMatchComplete(bool res)
	{
	}

	void _OnRequestMatchComplete(int errCode, JClientV2.JResponse res)
	{
	}

	void AcsyncLoadHeroModelAdditionalComplete(GameObject asset, object extraData)
	{
		// Decremented before any early return, so the count stays right even when the result is
		// discarded.
		m_nAcsyncLoadCount--;

		if (m_isDisableAcsync)
		{
			return;
		}

		GameObject go = asset as GameObject;
		// A missing asset leaves the slot in its Loading state.
		if (go == null)
		{
			return;
		}

		AcsyncAdditionalModelData data = extraData as AcsyncAdditionalModelData;

		// Caching the model by its button lets RefreshTeamSelected reuse it instead of loading it
		// again.
		m_ModelCollection[data.btnCharacter] = go;

		go.name = data.name;
		// Parenting under the slot's Pos and zeroing local position and rotation places the model
		// at the slot's anchor.
		go.transform.parent = data.parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localEulerAngles = Vector3.zero;

		go.SetActive(true);

		SetSlotStatus(data.btnSlot, ESlotStatus.HeroInside);
	}

	void AcsyncLoadPetModelAdditionalComplete(UnityEngine.Object asset, object extraData)
	{
	}

	#endregion
	#endregion

	#region Enents
	#endregion
}
