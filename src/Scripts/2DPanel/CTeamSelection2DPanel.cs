/*
 * Drives a team-building screen where the player picks heroes and pets from a scrollable board
 * into the slots of team A or team B. OnUpdateUGUI runs a per-frame loading state machine whose
 * stages call overridable OnLoad hooks, then sorts the hero, pet and friend pools and drops
 * selected IDs the profile no longer holds. Clicks on the board, the slots, the tabs and the team
 * buttons only edit the two ID lists and set refresh flags. The next frame's update then redraws
 * either the slot row or the board. SetTeamA and SetTeamB must set the slot limits before SetTeam
 * lays out the slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MOBA;

public class CTeamSelection2DPanel : CUGUIBase
{
	public enum ETab
	{
		All,
		Tanker,
		Supporter,
		Nuker,
		DamageDealer,
		Friend
	}

	/// <summary>
	/// Stages of the loading sequence. Each Hero, Pet, Friend and Selection stage waits on its
	/// hook, and the matching End stage post-processes in a single frame.
	/// </summary>
	private enum ELoading
	{
		Begin,
		Hero, EndHero,
		Pet, EndPet,
		Friend, EndFriend,
		Selection, EndSelection,
		End, Done
	}

	public Text Power;

	private Sprite mNodePositionON;
	private Sprite mNodePositionOFF;

	private CUGUIScrollView mScrollView;
	private CUGUIButton mButtonBack;
	private CUGUIButton mButtonTabAll;
	private CUGUIButton mButtonTabTanker;
	private CUGUIButton mButtonTabSupporter;
	private CUGUIButton mButtonTabNuker;
	private CUGUIButton mButtonTabDamageDealer;
	private CUGUIButton mButtonTabFriend;
	private CUGUIButton mButtonGo;
	private CUGUIButton mButtonHeroes;
	private CUGUIButton mButtonPets;
	private CUGUIButtonTeam mButtonTeamA;
	private CUGUIButtonTeam mButtonTeamB;
	private CUGUIButtonTeam mButtonTeamAB;

	/// <summary>
	/// Pooled board buttons, kept index-aligned with mListFilter: button i shows mListFilter[i].
	/// </summary>
	private List<CUGUIButtonCharacter> mListButtonCharacter = new List<CUGUIButtonCharacter>();
	/// <summary>
	/// One entry per child of the "Slots" object; SetTeam shows, types and locks these to match the
	/// current team's limits.
	/// </summary>
	private List<CUGUIButtonSelection> mListButtonSelection = new List<CUGUIButtonSelection>();

	private List<JCharacter> mListAllHero = new List<JCharacter>();
	private List<JCharacter> mListAllPet = new List<JCharacter>();
	private List<JCharacter> mListAllFriend = new List<JCharacter>();

	/// <summary>
	/// Selected character IDs per team. The checks below read an ID's first character: 'h' counts
	/// as a hero, and any other character as a pet.
	/// </summary>
	private List<string> mListCharacterTeamA = new List<string>();
	private List<string> mListCharacterTeamB = new List<string>();

	/// <summary>
	/// Per-tab filter results; SetTab fills only one of the two, depending on mIsTabHero.
	/// </summary>
	private List<JCharacter> mListFilterHero = new List<JCharacter>();
	private List<JCharacter> mListFilterPet = new List<JCharacter>();
	private List<JCharacter> mListFilter = new List<JCharacter>();

	/// <summary>
	/// Scratch buffer reused by _SortSelectedCharacters so sorting does not allocate a new list
	/// each time.
	/// </summary>
	private List<JCharacterInfo> mListTemp = new List<JCharacterInfo>();

	private IComparer<JCharacter> mComparerBoard = new JCharacter.CompareUtility();
	private IComparer<JCharacterInfo> mComparerSelection = new JCharacterInfo.CompareUtility();

	/// <summary>
	/// Current loading stage; OnEnter resets it to Begin so every entry reloads.
	/// </summary>
	private ELoading mCurLoading;
	private ETab mCurTab;
	private ETeam mCurTeam;
	private bool mIsTabHero = true;

	private bool mIsShowTeam;
	private bool mIsShowStatus;
	/// <summary>
	/// Deferred redraw requests, consumed once per frame in OnUpdateUGUI.
	/// </summary>
	private bool mIsRefreshBoard;
	private bool mIsRefreshSelection;

	private int mBoardCount;
	private int mBoardIndex;

	/// <summary>
	/// mMax* is how many slots of a kind are shown for the team and mNum* how many of them are
	/// usable; SetTeam locks the slots between mNum and mMax.
	/// </summary>
	private int mMaxHeroTeamA;
	private int mMaxPetTeamA;
	private int mMaxFriendTeamA;
	private int mNumHeroTeamA;
	private int mNumPetTeamA;
	private int mNumFriendTeamA;
	private int mMaxHeroTeamB;
	private int mMaxPetTeamB;
	private int mMaxFriendTeamB;
	private int mNumHeroTeamB;
	private int mNumPetTeamB;
	private int mNumFriendTeamB;

	public CTeamSelection2DPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName)
	{
	}

	public List<JCharacter> ListAllHero
	{
		get { return mListAllHero; }
		set { mListAllHero = value; }
	}

	public List<JCharacter> ListAllPet
	{
		get { return mListAllPet; }
		set { mListAllPet = value; }
	}

	public List<JCharacter> ListAllFriend
	{
		get { return mListAllFriend; }
		set { mListAllFriend = value; }
	}

	public List<string> ListCharacterTeamA
	{
		get { return mListCharacterTeamA; }
		set { mListCharacterTeamA = value; }
	}

	public List<string> ListCharacterTeamB
	{
		get { return mListCharacterTeamB; }
		set { mListCharacterTeamB = value; }
	}

	//================================= Unity =================================
	public override void OnInit()
	{
		base.OnInit();
		// Takes the UI camera and this panel's root from the scene object named "Canvas"; the
		// lookups below search under that root by child name.
		Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
		ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"), PrefabName);

		mButtonBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();

		GameObject container;

		// =============== TABS =================
		GameObject containerTabs = CGameUtility.FindObject(ParentPanel, "Tabs");
		mButtonTabAll = CGameUtility.FindObject(containerTabs, "All").GetComponent<CUGUIButton>();
		mButtonTabTanker = CGameUtility.FindObject(containerTabs, "Tanker").GetComponent<CUGUIButton>();
		mButtonTabSupporter = CGameUtility.FindObject(containerTabs, "Supporter").GetComponent<CUGUIButton>();
		mButtonTabNuker = CGameUtility.FindObject(containerTabs, "Nuker").GetComponent<CUGUIButton>();
		mButtonTabDamageDealer = CGameUtility.FindObject(containerTabs, "DamageDealer").GetComponent<CUGUIButton>();
		mButtonTabFriend = CGameUtility.FindObject(containerTabs, "Friend").GetComponent<CUGUIButton>();

		// =============== RESOURCE =================
		GameObject containerResource = CGameUtility.FindObject(ParentPanel, "Resource");
		mScrollView = CGameUtility.FindObject(containerResource, "Scroll").GetComponent<CUGUIScrollView>();
		mButtonHeroes = CGameUtility.FindObject(containerResource, "HEROES").GetComponent<CUGUIButton>();
		mButtonPets = CGameUtility.FindObject(containerResource, "PETS").GetComponent<CUGUIButton>();

		// =============== SELECTION =================
		GameObject containerSelection = CGameUtility.FindObject(ParentPanel, "Selection");
		container = CGameUtility.FindObject(containerSelection, "Power");
		Power = CGameUtility.FindObject(container, "Text").GetComponent<Text>();
		mButtonTeamA = CGameUtility.FindObject(containerSelection, "TeamA").GetComponent<CUGUIButtonTeam>();
		// Each team button is initialised once here; SetTeamA, SetTeamB and SetTeam later change
		// only its lock, highlight and listener.
		mButtonTeamA.Init();
		mButtonTeamB = CGameUtility.FindObject(containerSelection, "TeamB").GetComponent<CUGUIButtonTeam>();
		mButtonTeamB.Init();
		mButtonTeamAB = CGameUtility.FindObject(containerSelection, "TeamAB").GetComponent<CUGUIButtonTeam>();
		mButtonTeamAB.Init();
		mButtonGo = CGameUtility.FindObject(containerSelection, "Go").GetComponent<CUGUIButton>();

		mListButtonSelection.Clear();
		container = CGameUtility.FindObject(containerSelection, "Slots");
		// Collects every slot child in hierarchy order and starts each one empty; the slot count
		// caps how many team slots SetTeam can lay out.
		for(int i = 0; i < container.transform.childCount; i++)
		{
			mListButtonSelection.Add(container.transform.GetChild(i).GetComponent<CUGUIButtonSelection>());
			mListButtonSelection[i].Init();
			mListButtonSelection[i].SetData(null);
		}

		// sprite
		mNodePositionON = CUGUIAssetManager.LoadAtlas_General("N_BTT_node_on");
		mNodePositionOFF = CUGUIAssetManager.LoadAtlas_General("N_BTT_node_off");

		// Board buttons are only taken from the pool when a tab is drawn, so none exist right
		// after init.
		mListButtonCharacter.Clear();
	}

    public override void OnEnter()
    {
		ParentPanel.SetActive(true);
		// Shows this screen's HUD top and bottom bars. The flags are passed positionally, so their
		// meaning is set by the HUD panel.
		CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, false, false, false, false, false, false, false, false, false, false);
		CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);
		SetProjectionCamera(true);

		// Each entry starts with team markers and status bars hidden. Subclasses turn these on
		// through SetShowCharTeam and SetShowCharStatus.
		mIsShowTeam = false;
        mIsShowStatus = false;
        mIsRefreshBoard = false;
		mIsRefreshSelection = false;
		mCurLoading = ELoading.Begin;
    }

	/// <summary>
	/// Replaces every board button with `amount` fresh pooled ones. Because DestroyListButton
	/// empties the list first, index i of the loop is also the new button's list index.
	/// </summary>
	public void InitListButton(int amount)
	{
		DestroyListButton();

		for(int i = 0; i < amount; i++)
		{
			GameObject obj = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
			mListButtonCharacter.Add(obj.GetComponent<CUGUIButtonCharacter>());
			// Pooled objects may still hold a listener from earlier use, so it is cleared before
			// OnClickCharacter is bound.
			mListButtonCharacter[i].OnButtonClick.RemoveAllListeners();
			mListButtonCharacter[i].OnButtonClick.AddListener(OnClickCharacter);
			mScrollView.AddItem(obj);
		}

		// Lays out the new items and scrolls back to the top after each tab change.
		mScrollView.Reposition(true);
		mScrollView.MoveToStartInstance();
	}

	public void DestroyListButton()
	{
		// Unbinds each button before handing it back to the pool so a reused object cannot call
		// into this panel. Then both the list and the scroll view are emptied.
		for(int i = 0; i < mListButtonCharacter.Count; i++)
		{
			mListButtonCharacter[i].OnButtonClick.RemoveAllListeners();
			CPoolerManager.Instance.ReturnUGUI(mListButtonCharacter[i].gameObject);
		}
		mListButtonCharacter.Clear();
		mScrollView.RemoveAllItem();
	}

	/// <summary>
	/// Rebinds all button handlers each time the panel becomes visible. Removing before adding
	/// keeps a single listener per button across repeated show and hide cycles.
	/// </summary>
	public override bool OnVisible()
    {
		mButtonBack.OnButtonClick.RemoveAllListeners();
		mButtonTabTanker.OnButtonClick.RemoveAllListeners();
		mButtonTabSupporter.OnButtonClick.RemoveAllListeners();
		mButtonTabNuker.OnButtonClick.RemoveAllListeners();
		mButtonTabDamageDealer.OnButtonClick.RemoveAllListeners();
		mButtonTabFriend.OnButtonClick.RemoveAllListeners();
		mButtonHeroes.OnButtonClick.RemoveAllListeners();
		mButtonPets.OnButtonClick.RemoveAllListeners();
		mButtonGo.OnButtonClick.RemoveAllListeners();

		mButtonHeroes.OnButtonClick.AddListener(OnClickHeroes);
		mButtonPets.OnButtonClick.AddListener(OnClickPets);

		mButtonBack.OnButtonClick.AddListener(OnClickBack);
		mButtonTabAll.OnButtonClick.AddListener(OnClickTabAll);
		mButtonTabTanker.OnButtonClick.AddListener(OnClickTabTanker);
		mButtonTabSupporter.OnButtonClick.AddListener(OnClickTabSupporter);
		mButtonTabNuker.OnButtonClick.AddListener(OnClickTabNuker);
		mButtonTabDamageDealer.OnButtonClick.AddListener(OnClickTabDamageDealer);
		mButtonTabFriend.OnButtonClick.AddListener(OnClickTabFriend);
		mButtonGo.OnButtonClick.AddListener(OnClickGo);

		// Slot clicks land on the slot's inner Button; OnClickSelection climbs to the parent to
		// find the CUGUIButtonSelection.
		for(int i = 0; i < mListButtonSelection.Count; i++)
		{
			mListButtonSelection[i].Button.OnButtonClick.RemoveAllListeners();
			mListButtonSelection[i].Button.OnButtonClick.AddListener(OnClickSelection);
		}

		return true;
    }

	public override void OnExit()
	{
	}

    /// <summary>
    /// Unbinds the handlers bound in OnVisible and returns the pooled board buttons, so a hidden
    /// panel holds no pooled objects.
    /// </summary>
    public override bool OnInvisible()
    {
		mButtonHeroes.OnButtonClick.RemoveAllListeners();
		mButtonPets.OnButtonClick.RemoveAllListeners();

		mButtonBack.OnButtonClick.RemoveAllListeners();
		mButtonTabAll.OnButtonClick.RemoveAllListeners();
		mButtonTabTanker.OnButtonClick.RemoveAllListeners();
		mButtonTabSupporter.OnButtonClick.RemoveAllListeners();
		mButtonTabNuker.OnButtonClick.RemoveAllListeners();
		mButtonTabDamageDealer.OnButtonClick.RemoveAllListeners();
		mButtonTabFriend.OnButtonClick.RemoveAllListeners();
		mButtonGo.OnButtonClick.RemoveAllListeners();

		for(int i = 0; i < mListButtonSelection.Count; i++)
		{
			mListButtonSelection[i].Button.OnButtonClick.RemoveAllListeners();
		}

		DestroyListButton();

		return true;
    }

	public override void OnUpdateUGUI(float deltaTime)
	{
		// Each hook stage stays put until its hook returns true. A subclass can therefore spread
		// loading over several frames by returning false while work is pending.
		switch(mCurLoading)
		{
		case ELoading.Begin:
			// Opens the loading popup only if one is not already up, since this stage can run on
			// several frames.
			if(!CUGUIManager.Instance.IsShowLoading())
				CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);

			if(OnLoadBegin())
				mCurLoading = ELoading.Hero;
			break;

		case ELoading.Hero:
			if(OnLoadHero())
				mCurLoading = ELoading.EndHero;
			break;

		case ELoading.EndHero:
			// Sorting with the comparer and then reversing puts the pool in descending order of
			// that comparer, with the highest sort value first.
			for(int i = 0; i < mListAllHero.Count; i++)
			{
				mListAllHero[i].UpdatePower(false);
				mListAllHero[i].UpdateSortValue();
			}
			mListAllHero.Sort(mComparerBoard);
			mListAllHero.Reverse();

			mCurLoading = ELoading.Pet;
			break;

		case ELoading.Pet:
			if(OnLoadPet())
				mCurLoading = ELoading.EndPet;
			break;

		case ELoading.EndPet:
			for(int i = 0; i < ListAllPet.Count; i++)
			{
				mListAllPet[i].UpdatePower(false);
				mListAllPet[i].UpdateSortValue();
			}
			mListAllPet.Sort(mComparerBoard);
			mListAllPet.Reverse();

			mCurLoading = ELoading.Friend;
			break;

		case ELoading.Friend:
			if(OnLoadFriend())
				mCurLoading = ELoading.EndFriend;
			break;

		case ELoading.EndFriend:
			for (int i = 0; i < ListAllFriend.Count; i++)
			{
				mListAllFriend[i].UpdatePower(false);
				mListAllFriend[i].UpdateSortValue();
			}
			mListAllFriend.Sort(mComparerBoard);
			mListAllFriend.Reverse();

			mCurLoading = ELoading.Selection;
			break;

		case ELoading.Selection:
			if(OnLoadSelection())
				mCurLoading = ELoading.EndSelection;
			break;

		case ELoading.EndSelection:
			// Invalid IDs are dropped before sorting because _SortSelectedCharacters relies on
			// every ID resolving through _GetCharacter.
			_RemoveInvalidSelectedCharacters();
			_SortSelectedCharacters();

			mCurLoading = ELoading.End;
			break;

		// Once the last hook succeeds, the loading popup closes and any team whose button is
		// locked loses its preselected IDs. A locked team therefore never carries characters into
		// the screen.
		case ELoading.End:
			if(OnLoadEnd())
			{
				CUGUIManager.Instance.HideLoading();

				// locking team
				if(mButtonTeamA.IsLocked)
					mListCharacterTeamA.Clear();
				if(mButtonTeamB.IsLocked)
					mListCharacterTeamB.Clear();

				mCurLoading = ELoading.Done;
			}
			break;

		case ELoading.Done:
			break;
		}

		// Only one redraw runs per frame and the slot row wins. When both flags are set, as after
		// a slot click, the board redraw follows on the next frame.
		if(mIsRefreshSelection)
		{
			_RefreshSelection();
			mIsRefreshSelection = false;
		}
		else if(mIsRefreshBoard)
		{
			_RefreshBoard();
			mIsRefreshBoard = false;
		}

		// Escape acts as Back only when no popup is open and the tutorial is not running.
		if(Input.GetKeyDown(KeyCode.Escape) && !CUGUIManager.Instance.IsPopupOnScene())
		{
			if(!JUserProfile.Instance.IsTutorial())
				OnClickBack(null);
		}
	}

	//================================= Event Functions =================================
	public virtual bool OnLoadBegin()
	{
		return true;
	}

	public virtual bool OnLoadHero()
    {
        return true;
    }

    public virtual bool OnLoadPet()
    {
        return true;
    }

    public virtual bool OnLoadFriend()
    {
        return true;
    }

	public virtual bool OnLoadSelection()
	{
		return true;
	}

	public virtual bool OnLoadEnd()
    {
        return true;
    }

	/// <summary>
	/// Go and Back do nothing here; subclasses supply the behaviour.
	/// </summary>
	public virtual void OnClickGo(PointerEventData arg0)
	{
	}

	public virtual void OnClickBack(PointerEventData arg0)
	{
	}

	public void OnClickTabAll(PointerEventData arg0)
	{
		SetTab(ETab.All);
	}

	public void OnClickTabTanker(PointerEventData arg0)
	{
		SetTab(ETab.Tanker);
	}

	public void OnClickTabSupporter(PointerEventData arg0)
	{
		SetTab(ETab.Supporter);
	}

	public void OnClickTabNuker(PointerEventData arg0)
	{
		SetTab(ETab.Nuker);
	}

	public void OnClickTabDamageDealer(PointerEventData arg0)
	{
		SetTab(ETab.DamageDealer);
	}

	public void OnClickTabFriend(PointerEventData arg0)
	{
		SetTab(ETab.Friend);
	}

	public void OnClickTeamA(PointerEventData arg0)
	{
		SetTeam(ETeam.TeamA);
	}

	public void OnClickTeamB(PointerEventData arg0)
	{
		SetTeam(ETeam.TeamB);
	}

	/// <summary>
	/// Forces the hero pool and redraws the given tab even if it is already current, which is how
	/// the board is first filled.
	/// </summary>
	public void OnSetFirstTab(ETab tab)
	{
		mCurTab = tab;
		mIsTabHero = true;
		mButtonPets.GetComponent<CUGUIButtonSpriteActive>().SetActive(false);
		mButtonHeroes.GetComponent<CUGUIButtonSpriteActive>().SetActive(true);
		SetTab(mCurTab, true);
	}

	/// <summary>
	/// Switches the board to the pet pool, keeping the current role tab and re-filtering it; repeat
	/// clicks while pets are shown do nothing.
	/// </summary>
	public void OnClickPets(PointerEventData arg0)
	{
		if(mIsTabHero)
		{
			mIsTabHero = false;
			mButtonPets.GetComponent<CUGUIButtonSpriteActive>().SetActive(true);
			mButtonHeroes.GetComponent<CUGUIButtonSpriteActive>().SetActive(false);
			SetTab(mCurTab, true);
		}
	}

	/// <summary>
	/// Mirror of OnClickPets for the hero pool.
	/// </summary>
	public void OnClickHeroes(PointerEventData arg0)
	{
		if(!mIsTabHero)
		{
			mIsTabHero = true;
			mButtonPets.GetComponent<CUGUIButtonSpriteActive>().SetActive(false);
			mButtonHeroes.GetComponent<CUGUIButtonSpriteActive>().SetActive(true);
			SetTab(mCurTab, true);
		}
	}

	/// <summary>
	/// Toggles a board character in or out of the current team. Empty buttons and buttons marked
	/// dead are ignored. A click on an already-selected character removes it from whichever team
	/// holds it, not just the current one.
	/// </summary>
	public void OnClickCharacter(PointerEventData arg0)
	{
		// tutorial
		if(JUserProfile.Instance.IsTutorial())
			CTutorialManager.Instance.LoadTutorialMenu(this, string.Empty);

		CUGUIButtonCharacter charButton = arg0.pointerPress.GetComponent<CUGUIButtonCharacter>();
		if(charButton != null && charButton.Data != null && !charButton.IsDead)
		{
			JCharacter charData = charButton.Data;

			if(charButton.IsSelected)
			{
				if(mListCharacterTeamA.Contains(charData._ID))
				{
					mListCharacterTeamA.Remove(charData._ID);
					// The slot row is redrawn only when the removed character belonged to the team
					// being shown; the board button is updated directly below.
					if(mCurTeam == ETeam.TeamA)
						mIsRefreshSelection = true;
				}
				else if(mListCharacterTeamB.Contains(charData._ID))
				{
					mListCharacterTeamB.Remove(charData._ID);
					if(mCurTeam == ETeam.TeamB)
						mIsRefreshSelection = true;
				}
				charButton.SetTeam(ETeam.None);
				charButton.SetSelected(false);
			}
			else
			{
				// check selection
				if((mCurTeam == ETeam.TeamB && mListCharacterTeamA.Contains(charButton.Data._ID)) || (mCurTeam == ETeam.TeamA && mListCharacterTeamB.Contains(charButton.Data._ID)))
					return;

				// check full
				if(_CheckFullTeam(mCurTeam))
				{
					CDialog1ButtonPopup dialogPopup = (CDialog1ButtonPopup) CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
					dialogPopup.SetContent(CLanguageManager.LoadKey("_ch_titleFullTeam"), CLanguageManager.LoadKey("_ch_contentFullTeam"), CLanguageManager.LoadKey("_main_btnClose"));
					return;
				}

				// check available and full character
				if(charData.IsHero())
				{
					if(_CheckFullHero())
					{
						// The popup reports the usable hero slot count. For example, with
						// mNumHeroTeamA = 3 the content key is formatted with 3.
						int maxSlot = mCurTeam == ETeam.TeamB ? mNumHeroTeamB : mNumHeroTeamA;
						CDialog1ButtonPopup dialogPopup = (CDialog1ButtonPopup) CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
						dialogPopup.SetContent(CLanguageManager.LoadKey("_ch_titleFullHero"), string.Format(CLanguageManager.LoadKey("_ch_contentFullHero"), maxSlot), CLanguageManager.LoadKey("_main_btnClose"));
						return;
					}
				}
				else if(charData.IsPet())
				{
					if(_CheckFullPet())
					{
						int maxSlot = mCurTeam == ETeam.TeamB ? mNumPetTeamB : mNumPetTeamA;
						CDialog1ButtonPopup dialogPopup = (CDialog1ButtonPopup) CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
						dialogPopup.SetContent(CLanguageManager.LoadKey("_ch_titleFullPet"), string.Format(CLanguageManager.LoadKey("_ch_contentFullPet"), maxSlot), CLanguageManager.LoadKey("_main_btnClose"));
						return;
					}
				}

				// Any team other than TeamB stores into team A, matching how SetTeam treats teams.
				if(mCurTeam == ETeam.TeamB)
					mListCharacterTeamB.Add(charData._ID);
				else
					mListCharacterTeamA.Add(charData._ID);
				// The button shows its team marker only when team display is on; otherwise it is
				// just marked selected.
				charButton.SetTeam(mIsShowTeam ? mCurTeam : ETeam.None);
				charButton.SetSelected(true);

				// Keeps the ID list in comparer order so the slot row fills in the same order the
				// board is sorted.
				_SortSelectedCharacters();

				mIsRefreshSelection = true;
			}
		}
	}

	/// <summary>
	/// Clicking a filled slot removes that character from the current team. The slot's component
	/// sits on the parent of the pressed object.
	/// </summary>
	public void OnClickSelection(PointerEventData arg0)
	{
		CUGUIButtonSelection item = arg0.pointerPress.transform.parent.gameObject.GetComponent<CUGUIButtonSelection>();
		if(item != null && item.Button.Data != null)
		{
			item.SetData(null);
			if(mCurTeam == ETeam.TeamB)
				mListCharacterTeamB.Remove(item.Button.Data._ID);
			else
				mListCharacterTeamA.Remove(item.Button.Data._ID);
			// Both views change: the slot row loses the character and the board button must no
			// longer look selected.
			mIsRefreshSelection = true;
			mIsRefreshBoard = true;
		}
	}

	//================================= Functions =================================
	public void SetShowCharTeam(bool isShow = false)
	{
		mIsShowTeam = isShow;
	}

	public void SetShowCharStatus(bool isShow = false)
	{
		mIsShowStatus = isShow;
	}

	#region TEAM AB
	/// <summary>
	/// With numButton 2, team A and B icons are shown or hidden independently. Any other count uses
	/// the combined icon when both teams are shown, labelled with the two localized short names
	/// joined by " + ". Otherwise it shows both separate icons.
	/// </summary>
	public void SetTeamIcon(int numButton = 2, bool isShowA = true, bool isShowB = false)
	{
		if(numButton == 2)
		{
			mButtonTeamA.gameObject.SetActive(isShowA);
			mButtonTeamB.gameObject.SetActive(isShowB);
			mButtonTeamAB.gameObject.SetActive(false);
		}
		else
		{
			if(isShowA && isShowB)
			{
				mButtonTeamA.gameObject.SetActive(false);
				mButtonTeamB.gameObject.SetActive(false);
				mButtonTeamAB.gameObject.SetActive(true);

				Text buttonText = CGameUtility.FindObject(mButtonTeamAB.gameObject, "Text").GetComponent<Text>();
				if(buttonText != null)
					buttonText.text = CLanguageManager.LoadKey("_main_txtShortTeamA") + " + " + CLanguageManager.LoadKey("_main_txtShortTeamB");
			}
			else
			{
				mButtonTeamA.gameObject.SetActive(true);
				mButtonTeamB.gameObject.SetActive(true);
				mButtonTeamAB.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Locks or unlocks team A and clears its highlight. Click handling and slot limits are set
	/// only when unlocking, so a locked team keeps its previous limits. The defaults show 3 hero, 2
	/// pet and 1 friend slot, with the friend slot locked.
	/// </summary>
	public void SetTeamA(bool isUnlock, int maxHero = 3, int numHero = 3, int maxPet = 2, int numPet = 2, int maxFriend = 1, int numFriend = 0)
    {
        mButtonTeamA.SetLock(!isUnlock);
		mButtonTeamA.SetActive(false);
		mButtonTeamA.OnButtonClick.RemoveAllListeners();
        if(isUnlock)
        {
			mButtonTeamA.OnButtonClick.AddListener(OnClickTeamA);

			mMaxHeroTeamA = maxHero;
			mMaxPetTeamA = maxPet;
			mMaxFriendTeamA = maxFriend;
			mNumHeroTeamA = numHero;
			mNumPetTeamA = numPet;
			mNumFriendTeamA = numFriend;
		}
    }

	/// <summary>
	/// Same as SetTeamA, for team B.
	/// </summary>
	public void SetTeamB(bool isUnlock, int maxHero = 3, int numHero = 3, int maxPet = 2, int numPet = 2, int maxFriend = 1, int numFriend = 0)
    {
        mButtonTeamB.SetLock(!isUnlock);
        mButtonTeamB.SetActive(false);
		mButtonTeamB.OnButtonClick.RemoveAllListeners();
		if(isUnlock)
        {
			mButtonTeamB.OnButtonClick.AddListener(OnClickTeamB);

			mMaxHeroTeamB = maxHero;
			mMaxPetTeamB = maxPet;
			mMaxFriendTeamB = maxFriend;
			mNumHeroTeamB = numHero;
			mNumPetTeamB = numPet;
			mNumFriendTeamB = numFriend;
		}
	}

	/// <summary>
	/// Moves to the other team if that team is unlocked and still empty. From TeamA it tries TeamB,
	/// and from any other team it tries TeamA. Returns true only when a switch happened.
	/// </summary>
	public bool SwitchToEmptyTeam()
	{
		if(mCurTeam == ETeam.TeamA)
		{
			if(!mButtonTeamB.IsLocked && CheckTeamEmpty(ETeam.TeamB))
			{
				SetTeam(ETeam.TeamB, true);
				return true;
			}
		}
		else
		{
			if(!mButtonTeamA.IsLocked && CheckTeamEmpty(ETeam.TeamA))
			{
				SetTeam(ETeam.TeamA, true);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Lays out the slot row for a team. Usable hero, pet and friend slots come first, then the
	/// locked remainder of each kind, and any leftover slots are hidden. Any team other than TeamB
	/// is treated as team A.
	/// </summary>
	public void SetTeam(ETeam team, bool isMandatory = false)
    {
        if(!isMandatory && mCurTeam == team)
            return;

        if(team == ETeam.TeamB)
        {
            // reorder selection
            mCurTeam = ETeam.TeamB;
			// The separate team highlights are only toggled while the combined A+B button is
			// hidden.
			if(!mButtonTeamAB.gameObject.activeSelf)
			{
				mButtonTeamA.SetActive(false);
				mButtonTeamB.SetActive(true);
			}

			int index = 0;
            // Example with SetTeamB defaults: indices 0 to 2 become unlocked 'h', 3 and 4 unlocked
            // 'p', 5 a locked 'f', and the rest are hidden. The row needs at least mMaxHero +
            // mMaxPet + mMaxFriend slot children, here 6.
            for(int i = 0; i < mNumHeroTeamB; i++)
            {
				mListButtonSelection[index].gameObject.SetActive(true);
                mListButtonSelection[index].SetType("h");
				mListButtonSelection[index].SetLocked(false);
                index++;
            }

            for(int i = 0; i < mNumPetTeamB; i++)
            {
				mListButtonSelection[index].gameObject.SetActive(true);
				mListButtonSelection[index].SetType("p");
				mListButtonSelection[index].SetLocked(false);
				index++;
            }

			for(int i = 0; i < mNumFriendTeamB; i++)
			{
				mListButtonSelection[index].gameObject.SetActive(true);
				mListButtonSelection[index].SetType("f");
				mListButtonSelection[index].SetLocked(false);
				index++;
			}

			for(int i = mNumHeroTeamB; i < mMaxHeroTeamB; i++)
            {
				mListButtonSelection[index].gameObject.SetActive(true);
				mListButtonSelection[index].SetType("h");
				mListButtonSelection[index].SetLocked(true);
                index++;
            }

            for(int i = mNumPetTeamB; i < mMaxPetTeamB; i++)
            {
				mListButtonSelection[index].gameObject.SetActive(true);
				mListButtonSelection[index].SetType("p");
				mListButtonSelection[index].SetLocked(true);
				index++;
            }

			for(int i = mNumFriendTeamB; i < mMaxFriendTeamB; i++)
			{
				mListButtonSelection[index].gameObject.SetActive(true);
				mListButtonSelection[index].SetType("f");
				mListButtonSelection[index].SetLocked(true);
				index++;
			}

			for(int i = index; i < mListButtonSelection.Count; i++)
			{
				mListButtonSelection[i].gameObject.SetActive(false);
			}
		}
        else
        {
            // reorder selection
            mCurTeam = ETeam.TeamA;
			if(!mButtonTeamAB.gameObject.activeSelf)
			{
				mButtonTeamA.SetActive(true);
				mButtonTeamB.SetActive(false);
			}

			int index = 0;
            for(int i = 0; i < mNumHeroTeamA; i++)
            {
				mListButtonSelection[index].gameObject.SetActive(true);
				mListButtonSelection[index].SetType("h");
				mListButtonSelection[index].SetLocked(false);
				index++;
            }

            for(int i = 0; i < mNumPetTeamA; i++)
            {
				mListButtonSelection[index].gameObject.SetActive(true);
				mListButtonSelection[index].SetType("p");
				mListButtonSelection[index].SetLocked(false);
				index++;
			}

			for(int i = 0; i < mNumFriendTeamA; i++)
			{
				mListButtonSelection[index].gameObject.SetActive(true);
				mListButtonSelection[index].SetType("f");
				mListButtonSelection[index].SetLocked(false);
				index++;
			}

			for(int i = mNumHeroTeamA; i < mMaxHeroTeamA; i++)
            {
				mListButtonSelection[index].gameObject.SetActive(true);
				mListButtonSelection[index].SetType("h");
				mListButtonSelection[index].SetLocked(true);
				index++;
            }

            for(int i = mNumPetTeamA; i < mMaxPetTeamA; i++)
            {
				mListButtonSelection[index].gameObject.SetActive(true);
				mListButtonSelection[index].SetType("p");
				mListButtonSelection[index].SetLocked(true);
				index++;
            }

			for(int i = mNumFriendTeamA; i < mMaxFriendTeamA; i++)
			{
				mListButtonSelection[index].gameObject.SetActive(true);
				mListButtonSelection[index].SetType("f");
				mListButtonSelection[index].SetLocked(true);
				index++;
			}

			for(int i = index; i < mListButtonSelection.Count; i++)
			{
				mListButtonSelection[i].gameObject.SetActive(false);
			}
		}
		// The slot contents are redrawn next frame against the new layout.
		mIsRefreshSelection = true;
    }
	#endregion

	#region TAB CHARACTER
	/// <summary>
	/// Rebuilds the board for a role tab. The tutorial hook runs even if the tab is unchanged.
	/// Unless forced, a repeat of the current tab stops there.
	/// </summary>
	public void SetTab(ETab tab, bool isMandatory = false)
    {
		// tutorial
		if(JUserProfile.Instance.IsTutorial())
			CTutorialManager.Instance.LoadTutorialMenu(this, string.Empty);

		if(!isMandatory && mCurTab == tab)
			return;
        
        mCurTab = tab;
        switch(mCurTab)
        {
        case ETab.All:
			_SetActiveTabEffect(0);
			mListFilterHero.Clear();
			mListFilterPet.Clear();
			if(mIsTabHero)
			{
				// The loop bound is captured in i once, so j walks the whole pool in its sorted
				// order.
				for(int i = mListAllHero.Count, j = 0; j < i; j++)
					mListFilterHero.Add(mListAllHero[j]);
			}
			else
			{
				for(int i = mListAllPet.Count, j = 0; j < i; j++)
					mListFilterPet.Add(mListAllPet[j]);
			}
			break;

		case ETab.Tanker:
			_SetActiveTabEffect(1);
			string tankerRole = "tanker";
			mListFilterHero.Clear();
			mListFilterPet.Clear();
			if(mIsTabHero)
			{
				for(int i = mListAllHero.Count, j = 0; j < i; j++)
				{
					// Role matching lower-cases the level data's role string. A role such as
					// "Tanker" or "TANKER" matches, but anything with extra spacing does not.
					if(mListAllHero[j].LevelData._characterRole.ToLower() == tankerRole)
						mListFilterHero.Add(mListAllHero[j]);
				}
			}
			else
			{
				for(int i = mListAllPet.Count, j = 0; j < i; j++)
				{
					if(mListAllPet[j].LevelData._characterRole.ToLower() == tankerRole)
						mListFilterPet.Add(mListAllPet[j]);
				}
			}
			break;

		case ETab.Supporter:
			_SetActiveTabEffect(2);
			string supporterRole = "supporter";
			mListFilterHero.Clear();
			mListFilterPet.Clear();
			if(mIsTabHero)
			{
				for(int i = mListAllHero.Count, j = 0; j < i; j++)
				{
					if(mListAllHero[j].LevelData._characterRole.ToLower() == supporterRole)
						mListFilterHero.Add(mListAllHero[j]);
				}
			}
			else
			{
				for(int i = mListAllPet.Count, j = 0; j < i; j++)
				{
					if(mListAllPet[j].LevelData._characterRole.ToLower() == supporterRole)
						mListFilterPet.Add(mListAllPet[j]);
				}
			}
			break;

		case ETab.Nuker:
			_SetActiveTabEffect(3);
			string nukerRole = "nuker";
			mListFilterHero.Clear();
			mListFilterPet.Clear();
			if(mIsTabHero)
			{
				for(int i = mListAllHero.Count, j = 0; j < i; j++)
				{
					if(mListAllHero[j].LevelData._characterRole.ToLower() == nukerRole)
						mListFilterHero.Add(mListAllHero[j]);
				}
			}
			else
			{
				for(int i = mListAllPet.Count, j = 0; j < i; j++)
				{
					if(mListAllPet[j].LevelData._characterRole.ToLower() == nukerRole)
						mListFilterPet.Add(mListAllPet[j]);
				}
			}
			break;

		case ETab.DamageDealer:
			_SetActiveTabEffect(4);
			string damageDealerRole = "damagedealer";
			mListFilterHero.Clear();
			mListFilterPet.Clear();
			if(mIsTabHero)
			{
				for(int i = mListAllHero.Count, j = 0; j < i; j++)
				{
					if(mListAllHero[j].LevelData._characterRole.ToLower() == damageDealerRole)
						mListFilterHero.Add(mListAllHero[j]);
				}
			}
			else
			{
				for(int i = mListAllPet.Count, j = 0; j < i; j++)
				{
					if(mListAllPet[j].LevelData._characterRole.ToLower() == damageDealerRole)
						mListFilterPet.Add(mListAllPet[j]);
				}
			}
			break;

		// The Friend tab clears both filters and adds nothing, so the board is left empty here.
		case ETab.Friend:
			_SetActiveTabEffect(5);
			mListFilterHero.Clear();
			mListFilterPet.Clear();
			break;
		}

		// draw character
		InitListButton(mListFilterHero.Count + mListFilterPet.Count);
		_SortFilteredCharacters(mListFilterHero, mListFilterPet);
		mIsRefreshBoard = true;
    }
	#endregion

	// check team
	public bool CheckTeamFull(ETeam team)
	{
		// check if team a or b locked
		if(team == ETeam.TeamA && mButtonTeamA.IsLocked || team == ETeam.TeamB && mButtonTeamB.IsLocked)
			return true;

		int selectedHero, neededHero, selectedPet, neededPet;
		_CountCharacter(ETeam.TeamA, out selectedHero, out neededHero, out selectedPet, out neededPet);

		int selectedHeroB, neededHeroB, selectedPetB, neededPetB;
		_CountCharacter(ETeam.TeamB, out selectedHeroB, out neededHeroB, out selectedPetB, out neededPetB);

		// check if available hero character lower than needed
		if(!_CheckFullHero() && _CheckAvailableHero(selectedHero + selectedHeroB, neededHero + neededHeroB))
			return false;

		if(!_CheckFullPet() && _CheckAvailablePet(selectedPet + selectedPetB, neededPet + neededPetB))
			return false;

		return true;
	}

	/// <summary>
	/// True only for an unlocked team with no selected IDs; a locked team is never reported as
	/// empty.
	/// </summary>
	public bool CheckTeamEmpty(ETeam team)
	{
		if(team == ETeam.TeamB)
			return !mButtonTeamB.IsLocked && mListCharacterTeamB.Count == 0;
		else
			return !mButtonTeamA.IsLocked && mListCharacterTeamA.Count == 0;
	}

	//================================= Function Helper =================================
	private void _RemoveInvalidSelectedCharacters()
	{
		List<string> delete = null;

		int amount = mListCharacterTeamA.Count;
		for(int i = 0; i < amount; i++)
		{
			if(JUserProfile.Instance.GetCharacter(mListCharacterTeamA[i]) == null)
			{
				if(delete == null)
					delete = new List<string>();
				delete.Add(mListCharacterTeamA[i]);
			}
		}
		if(delete != null)
		{
			amount = delete.Count;
			for(int i = 0; i < amount; i++)
				mListCharacterTeamA.Remove(delete[i]);
			delete.Clear();
		}

		amount = mListCharacterTeamB.Count;
		for(int i = 0; i < amount; i++)
		{
			if(JUserProfile.Instance.GetCharacter(mListCharacterTeamB[i]) == null)
			{
				if(delete == null)
					delete = new List<string>();
				delete.Add(mListCharacterTeamB[i]);
			}
		}
		if(delete != null)
		{
			amount = delete.Count;
			for(int i = 0; i < amount; i++)
				mListCharacterTeamB.Remove(delete[i]);
			delete.Clear();
		}
	}

	/// <summary>
	/// Reorders only the current team's IDs. Each ID is turned into its character info, sorted,
	/// reversed into descending order, and written back. Every ID must resolve through
	/// _GetCharacter.
	/// </summary>
	private void _SortSelectedCharacters()
	{
		if(mCurTeam == ETeam.TeamB)
		{
			mListTemp.Clear();
			for(int i = 0; i < mListCharacterTeamB.Count; i++)
				mListTemp.Add(_GetCharacter(mListCharacterTeamB[i]).Info);

			mListTemp.Sort(mComparerSelection);
			mListTemp.Reverse();

			mListCharacterTeamB.Clear();
			for(int i = 0; i < mListTemp.Count; i++)
				mListCharacterTeamB.Add(mListTemp[i]._ID);
		}
		else
		{
			mListTemp.Clear();
			for(int i = 0; i < mListCharacterTeamA.Count; i++)
				mListTemp.Add(_GetCharacter(mListCharacterTeamA[i]).Info);

			mListTemp.Sort(mComparerSelection);
			mListTemp.Reverse();

			mListCharacterTeamA.Clear();
			for(int i = 0; i < mListTemp.Count; i++)
				mListCharacterTeamA.Add(mListTemp[i]._ID);
		}
    }

	/// <summary>
	/// Fills the slot row from the current team's sorted IDs and shows the total power. Slot i
	/// takes ID i, and the remaining unlocked slots are retyped from the hero and pet counters.
	/// Example: with 3 hero and 2 pet slots and [h1, p1] selected, slot 0 gets h1, slot 1 gets p1,
	/// slots 2 and 3 become 'h', slot 4 becomes 'p', and locked slots are left as they are.
	/// </summary>
	private void _RefreshSelection()
	{
		int powerAll = 0;
		if(mCurTeam == ETeam.TeamB)
		{
			// The counters start at the usable slot counts and drop once for every selected
			// character of that kind. What is left decides the types of the empty slots.
			int heroCounter = mNumHeroTeamB;
			int petCounter = mNumPetTeamB;

			for(int i = 0; i < mListButtonSelection.Count; i++)
			{
				CUGUIButtonSelection item = mListButtonSelection[i];

				if(i < mListCharacterTeamB.Count)
				{
					JCharacter charData = _GetCharacter(mListCharacterTeamB[i]);

					if(charData != null)
					{
						item.SetData(charData);
						// Health and fury are shown only when status display is on and the
						// character has status data. Otherwise the bars are reset through the
						// argument-less calls.
						if(mIsShowStatus && charData.Status != null)
						{
							item.Button.SetHeath(charData.Status.HP);
							item.Button.SetFury(charData.Status.Fury);
						}
						else
						{
							item.Button.SetHeath();
							item.Button.SetFury();
						}

						if(charData.IsHero())
							heroCounter--;
						else if(charData.IsPet())
							petCounter--;

						powerAll += charData.Power;
					}
					else
					{
						item.SetData(null);
						if(!item.IsLocked)
						{
							if(heroCounter > 0)
							{
								item.SetType("h");
								heroCounter--;
							}
							else if(petCounter > 0)
							{
								item.SetType("p");
								petCounter--;
							}
						}
					}
				}
				else
				{
					item.SetData(null);
					if(!item.IsLocked)
					{
						if(heroCounter > 0)
						{
							item.SetType("h");
							heroCounter--;
						}
						else if(petCounter > 0)
						{
							item.SetType("p");
							petCounter--;
						}
					}
				}
			}
		}
		else
		{
			int heroCounter = mNumHeroTeamA;
			int petCounter = mNumPetTeamA;

			for(int i = 0; i < mListButtonSelection.Count; i++)
			{
				CUGUIButtonSelection item = mListButtonSelection[i];

				if(i < mListCharacterTeamA.Count)
				{
					JCharacter charData = _GetCharacter(mListCharacterTeamA[i]);

					if(charData != null)
					{
						item.SetData(charData);
						if(mIsShowStatus && charData.Status != null)
						{
							// In team A, a character at zero or negative HP is marked dead and its
							// bars are cleared instead of showing values.
							if(charData.Status.HP <= 0)
							{
								item.Button.SetDead(true);
								item.Button.SetHeath();
								item.Button.SetFury();
							}
							else
							{
								item.Button.SetDead(charData.Status.HP <= 0);
								item.Button.SetHeath(charData.Status.HP);
								item.Button.SetFury(charData.Status.Fury);
							}
						}
						else
						{
							item.Button.SetHeath();
							item.Button.SetFury();
						}

						if(charData.IsHero())
							heroCounter--;
						else if(charData.IsPet())
							petCounter--;

						powerAll += charData.Power;
					}
					else
					{
						item.SetData(null);
						if(!item.IsLocked)
						{
							if(heroCounter > 0)
							{
								item.SetType("h");
								heroCounter--;
							}
							else if(petCounter > 0)
							{
								item.SetType("p");
								petCounter--;
							}
						}
					}
				}
				else
				{
					item.SetData(null);
					if(!item.IsLocked)
					{
						if(heroCounter > 0)
						{
							item.SetType("h");
							heroCounter--;
						}
						else if(petCounter > 0)
						{
							item.SetType("p");
							petCounter--;
						}
					}
				}
			}
		}

		// The power shown is the sum of the current team's resolved characters only.
		Power.text = powerAll.ToString();
	}

	/// <summary>
	/// Looks up a loaded character by ID. An ID starting with 'h' is searched among heroes, and any
	/// other ID among pets. Returns null when nothing matches.
	/// </summary>
	private JCharacter _GetCharacter(string id)
	{
		if(id.StartsWith("h"))
		{
			for(int i = mListAllHero.Count, j = 0; j < i; j++)
			{
				if(mListAllHero[j]._ID == id)
					return mListAllHero[j];
			}
		}
		else
		{
			for(int i = mListAllPet.Count, j = 0; j < i; j++)
			{
				if(mListAllPet[j]._ID == id)
					return mListAllPet[j];
			}
		}
		return null;
	}

	/// <summary>
	/// Concatenates the filtered heroes and then the filtered pets into mListFilter, each in its
	/// pool's sorted order. It then resets the matching board buttons so _RefreshBoard starts from
	/// a clean state.
	/// </summary>
	private void _SortFilteredCharacters(List<JCharacter> heroes, List<JCharacter> pets)
	{
		mListFilter.Clear();
		for(int i = 0; i < heroes.Count; i++)
			mListFilter.Add(heroes[i]);
		for(int i = 0; i < pets.Count; i++)
			mListFilter.Add(pets[i]);

		for(int i = 0; i < mListFilter.Count; i++)
			mListButtonCharacter[i].Init();
	}

	/// <summary>
	/// Binds each filtered character to its board button and marks it selected with its team when
	/// it is in either team. Status bars follow the same rules as the slot row. Each button is then
	/// made visible.
	/// </summary>
	private void _RefreshBoard()
	{
		// draw character
		int i = 0;
		for(; i < mListFilter.Count; i++)
		{
			JCharacter charData = mListFilter[i];
			CUGUIButtonCharacter button = mListButtonCharacter[i];

			button.SetData(mListFilter[i]);
			if(mListCharacterTeamA.Contains(charData._ID))
			{
				button.SetTeam(mIsShowTeam ? ETeam.TeamA : ETeam.None);
				button.SetSelected(true);
			}
			else if(mListCharacterTeamB.Contains(charData._ID))
			{
				button.SetTeam(mIsShowTeam ? ETeam.TeamB : ETeam.None);
				button.SetSelected(true);
			}

			if(mIsShowStatus && charData.Status != null)
			{
				if(charData.Status.HP <= 0)
				{
					button.SetDead(true);
					button.SetHeath();
					button.SetFury();
				}
				else
				{
					button.SetDead(charData.Status.HP <= 0);
					button.SetHeath(charData.Status.HP);
					button.SetFury(charData.Status.Fury);
				}
			}
			else
			{
				button.SetHeath();
				button.SetFury();
			}
			button.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Highlights only the tab whose index matches, in the order All, Tanker, Supporter, Nuker,
	/// DamageDealer, Friend (0 to 5).
	/// </summary>
	private void _SetActiveTabEffect(int index)
	{
		mButtonTabAll.GetComponent<CUGUIButtonSpriteActive>().SetActive(index == 0);
		mButtonTabTanker.GetComponent<CUGUIButtonSpriteActive>().SetActive(index == 1);
		mButtonTabSupporter.GetComponent<CUGUIButtonSpriteActive>().SetActive(index == 2);
		mButtonTabNuker.GetComponent<CUGUIButtonSpriteActive>().SetActive(index == 3);
		mButtonTabDamageDealer.GetComponent<CUGUIButtonSpriteActive>().SetActive(index == 4);
		mButtonTabFriend.GetComponent<CUGUIButtonSpriteActive>().SetActive(index == 5);
	}

	/// <summary>
	/// Full means the ID count has reached the total of usable hero, pet and friend slots; locked
	/// slots do not count.
	/// </summary>
	private bool _CheckFullTeam(ETeam team)
	{
		if(team == ETeam.TeamB)
			return mListCharacterTeamB.Count >= mNumHeroTeamB + mNumPetTeamB + mNumFriendTeamB;
		else
			return mListCharacterTeamA.Count >= mNumHeroTeamA + mNumPetTeamA + mNumFriendTeamA;
	}

	/// <summary>
	/// Counts 'h' IDs in the current team against its usable hero slots and returns true as soon as
	/// they reach it. Example: with 2 hero slots and IDs [h1, p1, h2], the counter goes 2 → 1 → 0
	/// and the method returns true.
	/// </summary>
	private bool _CheckFullHero()
	{
		if(mCurTeam == ETeam.TeamB)
		{
			int counter = mNumHeroTeamB;
			for(int i = 0; i < mListCharacterTeamB.Count; i++)
			{
				if(mListCharacterTeamB[i][0] == 'h')
				{
					counter--;
					if(counter <= 0)
						return true;
				}
			}
		}
		else
		{
			int counter = mNumHeroTeamA;
			for(int i = 0; i < mListCharacterTeamA.Count; i++)
			{
				if(mListCharacterTeamA[i][0] == 'h')
				{
					counter--;
					if(counter <= 0)
						return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same as _CheckFullHero, counting 'p' IDs against the usable pet slots.
	/// </summary>
	private bool _CheckFullPet()
	{
		if(mCurTeam == ETeam.TeamB)
		{
			int counter = mNumPetTeamB;
			for(int i = 0; i < mListCharacterTeamB.Count; i++)
			{
				if(mListCharacterTeamB[i][0] == 'p')
				{
					counter--;
					if(counter <= 0)
						return true;
				}
			}
		}
		else
		{
			int counter = mNumPetTeamA;
			for(int i = 0; i < mListCharacterTeamA.Count; i++)
			{
				if(mListCharacterTeamA[i][0] == 'p')
				{
					counter--;
					if(counter <= 0)
						return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True when more heroes are needed than selected and the pool still has an unselected one.
	/// With status shown, only heroes above zero HP count. Example: selected 2, needed 3, and 4
	/// living heroes gives true once the third living hero is reached.
	/// </summary>
	private bool _CheckAvailableHero(int selectedHero, int neededHero)
	{
		if(neededHero > selectedHero)
		{
			int amountAll = mListAllHero.Count;
			if(mIsShowStatus)
			{
				int realAmount = 0;
				for(int i = 0; i < amountAll; i++)
				{
					if(mListAllHero[i].Status.HP > 0)
					{
						realAmount++;
						if(realAmount > selectedHero)
							return true;
					}
				}
			}
			else
			{
				if(amountAll > selectedHero)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same as _CheckAvailableHero, for the pet pool.
	/// </summary>
	private bool _CheckAvailablePet(int selectedPet, int neededPet)
	{
		if(neededPet > selectedPet)
		{
			int amountAll = mListAllPet.Count;
			if(mIsShowStatus)
			{
				int realAmount = 0;
				for(int i = 0; i < amountAll; i++)
				{
					if(mListAllPet[i].Status.HP > 0)
					{
						realAmount++;
						if(realAmount > selectedPet)
							return true;
					}
				}
			}
			else
			{
				if(amountAll > selectedPet)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts a team's selected IDs, with 'h' as a hero and anything else as a pet, and reports its
	/// usable hero and pet slots as needed counts. A locked team reports zero for all four.
	/// </summary>
	private void _CountCharacter(ETeam team, out int selectedHero, out int neededHero, out int selectedPet, out int neededPet)
	{
		selectedHero = 0;
		selectedPet = 0;

		if(team == ETeam.TeamB)
		{
			for(int i = 0; i < mListCharacterTeamB.Count; i++)
			{
				if(mListCharacterTeamB[i][0] == 'h')
					selectedHero++;
				else
					selectedPet++;
			}

			if(mButtonTeamB.IsLocked)
			{
				neededHero = 0;
				neededPet = 0;
				selectedHero = 0;
				selectedPet = 0;
			}
			else
			{
				neededHero = mNumHeroTeamB;
				neededPet = mNumPetTeamB;
			}
		}
		else
		{
			for(int i = 0; i < mListCharacterTeamA.Count; i++)
			{
				if(mListCharacterTeamA[i][0] == 'h')
					selectedHero++;
				else
					selectedPet++;
			}

			if(mButtonTeamA.IsLocked)
			{
				neededHero = 0;
				neededPet = 0;
				selectedHero = 0;
				selectedPet = 0;
			}
			else
			{
				neededHero = mNumHeroTeamA;
				neededPet = mNumPetTeamA;
			}
		}
	}
}
