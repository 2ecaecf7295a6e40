/*
 * Shows the crusade package list under three tabs (today, weekly, event) and keeps the selected
 * tab, the package rows and the current-pack highlight in step. OnInit looks up the buttons, the
 * tab highlight objects and the scroll board once, and empties the row list. OnEnter starts the
 * music, pushes the panel on the flow, wires the button listeners and builds pooled rows for any
 * package info that has no row yet; OnVisible then forces the today tab. _LoadTab refills the
 * board from mListPackage, OnUpdateUGUI makes enabled rows flash now and then, and OnExit removes
 * the listeners OnEnter added.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class CCrusadePackagePanel : CUGUIBase
{
	/// <summary>
	/// One row per entry of CDataManager.Instance.ListCrusadePackageInfo, in the same order; row i
	/// wraps info i, which OnEnter relies on when it only appends rows for the missing tail.
	/// </summary>
	private List<CUGUICrusadePackage> mListPackage = new List<CUGUICrusadePackage>();
	//UI
	private CUGUIScrollView mBoard;
	private CUGUIButton mBack;
	private CUGUIButton mTabToday;
	private CUGUIButton mTabWeekly;
	private CUGUIButton mTabEvent;

	/// <summary>
	/// Each tab's "Active" child also records which tab is selected: _LoadTab checks its activeSelf
	/// to skip reloading the tab already shown.
	/// </summary>
	private GameObject mTabTodayEffect;
	private GameObject mTabWeeklyEffect;
	private GameObject mTabEventEffect;

	private CUGUICrusadePackage mCurrentPlayingPackage;

	/// <summary>
	/// Counts frames since OnEnter reset it to zero, and drives the flash timer in OnUpdateUGUI.
	/// </summary>
	private int mCountFrame = 0;

	public CCrusadePackagePanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName)
	{
	}

	public override void OnInit()
	{
		base.OnInit();
		// The panel root is looked up under the scene's Canvas by the prefab name, so the prefab
		// is expected to be placed there before OnInit runs.
		ParentPanel = GameObject.Find("Canvas").FindObjectChild(PrefabName);
		GameObject hudRoot = HUDPanel;
		GameObject userInfo = ParentPanel.FindObjectChild("LeftBar");

		mBack = hudRoot.FindObject("HUDBack").GetComponent<CUGUIButton>();

		GameObject tabs = userInfo.FindObjectChild("Tabs");
		mTabToday = tabs.FindObjectChild("Today").GetComponent<CUGUIButton>();
		mTabWeekly = tabs.FindObjectChild("Weekly").GetComponent<CUGUIButton>();
		mTabEvent = tabs.FindObjectChild("Event").GetComponent<CUGUIButton>();
		mTabTodayEffect = mTabToday.gameObject.FindObjectChild("Active");
		mTabWeeklyEffect = mTabWeekly.gameObject.FindObjectChild("Active");
		mTabEventEffect = mTabEvent.gameObject.FindObjectChild("Active");

		mBoard = ParentPanel.FindObject("Scroll").GetComponent<CUGUIScrollView>();
		// Starting empty lets the first OnEnter build a row for every package info.
		mListPackage.Clear();
	}

	public override void OnEnter()
	{
		CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CRUSADE_A, 1.0f, 0.0f
			, false, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CRUSADE_B);
		CAudioManager.Instance.PlayNextMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CRUSADE_B, 0.0f, 1.0f
			, true, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_SELECT_CHARACTER_CRUSADE_A);

		ParentPanel.SetActive(true);
		CUGUIManager.Instance.PushFlow(this);

		CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, false, false, false, true, false, false, true, true);
		CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);

		CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");

		mBack.OnButtonClick.AddListener(OnClickBack);
		mTabToday.OnButtonClick.AddListener(OnClickTabToday);
		mTabWeekly.OnButtonClick.AddListener(OnClickTabWeekly);
		mTabEvent.OnButtonClick.AddListener(OnClickTabEvent);

		int totalPack = CDataManager.Instance.ListCrusadePackageInfo.Count;
		int componentedPack = mListPackage.Count;

		// Builds rows only for package infos that have none yet: with 6 infos and 4 existing rows,
		// i runs over 4 and 5 and takes two pooled "CrusadePack" objects, so re-entering the panel
		// reuses earlier rows.
		for (int i = componentedPack; i < totalPack; i++)
		{
			GameObject gameObject = CPoolerManager.Instance.UseUGUI("CrusadePack");
			mListPackage.Add(gameObject.GetComponent<CUGUICrusadePackage>());
			mListPackage[i].SetInfo(CDataManager.Instance.ListCrusadePackageInfo[i]);
		}

		mCurrentPlayingPackage = null;
		mCountFrame = 0;
	}

	public override bool OnVisible()
	{
		// isMandatory makes the today tab rebuild even if its highlight is still on from the last
		// visit.
		_LoadTab("today", true);
		return true;
	}

	public override void OnExit()
	{
		mBack.OnButtonClick.RemoveAllListeners();
		mTabToday.OnButtonClick.RemoveAllListeners();
		mTabWeekly.OnButtonClick.RemoveAllListeners();
		mTabEvent.OnButtonClick.RemoveAllListeners();
	}

	public override bool OnInvisible()
	{
		// Hides each row's "Effect" child, where one exists, as the panel is hidden; the next
		// _LoadTab call sets the effects again through SetEffect.
		int length = mListPackage.Count;
		for (int i = 0; i < length; i++)
		{
			GameObject effect = mListPackage[i].gameObject.FindObject("Effect");
			if (effect != null)
			{
				effect.SetActive(false);
			}
		}
		return true;
	}

	public override void OnUpdateUGUI(float deltaTime)
	{
		mCountFrame++;
		// True on frames 40, 85, 130 and so on: once every 45 frames, first 40 frames after
		// OnEnter.
		if (mCountFrame % 45 == 40)
		{
			for (int i = 0; i < mListPackage.Count; i++)
			{
				if (mListPackage[i].IsEnable)
				{
					mListPackage[i].Flash();
				}
			}
		}
	}
	#region Call back event

	private void OnClickBack(PointerEventData arg0)
	{
		// Takes the previous panel name from the flow; if it is the crusade map it asks once more
		// to skip it, and if the map comes back again the main menu is shown instead.
		string lastPanel = CUGUIManager.Instance.GetPopFlow();
		if (lastPanel == "CrusadeMapPanel")
		{
			lastPanel = CUGUIManager.Instance.GetPopFlow();
		}
		if (lastPanel == "CrusadeMapPanel")
		{
			lastPanel = "MainMenuPanel";
		}

		CUGUIManager.Instance.ShowPanelOfScene(lastPanel);
	}

	private void OnClickTabToday(PointerEventData arg0)
	{
		_LoadTab("today");
	}

	private void OnClickTabWeekly(PointerEventData arg0)
	{
		_LoadTab("weekly");
	}

	private void OnClickTabEvent(PointerEventData arg0)
	{
		_LoadTab("event");
	}
	#endregion

	private void _LoadTab(string tab = "today", bool isMandatory = false)
	{
		// Any tab name that begins with "event" becomes "event", so it matches the event case and
		// the Type filter below.
		if (tab.StartsWith("event"))
		{
			tab = "event";
		}

		switch (tab)
		{
			case "today":
				// Clicking the tab that is already highlighted does nothing unless isMandatory is
				// set; otherwise the board is cleared and refilled.
				if (isMandatory || mTabTodayEffect.activeSelf != true)
				{
					//day. Load, process
					mBoard.RemoveAllItem();
					{
						CUGUICrusadePackage item;
						int length = mListPackage.Count;
						for (int i = 0; i < length; i++)
						{
							item = mListPackage[i];
							// Today lists every package the server config reports as available,
							// whatever its Type, and shows all of them enabled.
							if (JServerConfig.Instance.CheckCrusadePackAvailble(item.Info._Pack) == true)
							{
								Animator animator = item.gameObject.GetComponent<Animator>();
								item.Init(animator);
								item.Refresh();
								item.SetEnable(true);
								item.gameObject.SetActive(true);
								mBoard.AddItem(item.gameObject);
							}
						}
					}
					// Layout and scroll position are reset only after all items are added.
					mBoard.Reposition();
					mBoard.MoveToStartInstance();
					//Effect
					mTabTodayEffect.SetActive(true);
					mTabWeeklyEffect.SetActive(false);
					mTabEventEffect.SetActive(false);
				}
				break;
			case "weekly":
				if (isMandatory || mTabWeeklyEffect.activeSelf != true)
				{
					mBoard.RemoveAllItem();
					{
						CUGUICrusadePackage item;
						int length = mListPackage.Count;
						for (int i = 0; i < length; i++)
						{
							item = mListPackage[i];
							// Weekly and event list every package of that Type; availability only
							// decides whether the row is enabled, so unavailable packs still
							// appear.
							if (item != null && item.Info.Type == tab)
							{
								Animator animator = item.gameObject.GetComponent<Animator>();
								item.Init(animator);
								item.Refresh();
								item.SetEnable(JServerConfig.Instance.CheckCrusadePackAvailble(item.Info._Pack));
								item.gameObject.SetActive(true);
								mBoard.AddItem(item.gameObject);
							}
						}
					}
					mBoard.Reposition();
					mBoard.MoveToStartInstance();
					//Effect
					mTabTodayEffect.SetActive(false);
					mTabWeeklyEffect.SetActive(true);
					mTabEventEffect.SetActive(false);
				}
				break;
			case "event":
				if (isMandatory || mTabEventEffect.activeSelf != true)
				{
					mBoard.RemoveAllItem();
					{
						CUGUICrusadePackage item;
						int length = mListPackage.Count;
						for (int i = 0; i < length; i++)
						{
							item = mListPackage[i];
							if (item != null && item.Info.Type == tab)
							{
								Animator animator = item.gameObject.GetComponent<Animator>();
								item.Init(animator);
								item.Refresh();
								item.SetEnable(JServerConfig.Instance.CheckCrusadePackAvailble(item.Info._Pack));
								item.gameObject.SetActive(true);
								mBoard.AddItem(item.gameObject);
							}
						}
					}
					mBoard.Reposition();
					mBoard.MoveToStartInstance();
					//Effect
					mTabTodayEffect.SetActive(false);
					mTabWeeklyEffect.SetActive(false);
					mTabEventEffect.SetActive(true);
				}
				break;
		}

		// Level IDs hold the pack number in their hundreds: CurrentLevelID 305 gives pack 3, so
		// only rows whose _Pack is 3 get the effect. This runs on every call, even when the tab
		// reload was skipped.
		int currentPack = JUserProfile.Instance.Crusade.CurrentLevelID / 100;
		for (int i = 0; i < mListPackage.Count; i++)
		{
			mListPackage[i].SetEffect(mListPackage[i].Info._Pack == currentPack);
		}
	}
}
