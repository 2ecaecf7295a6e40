/*
 * Shows the inventory items whose tag matches the current guild mission's target. The player taps
 * or holds on them to pick units, up to the mission's remaining turns, and the picks are sent as a
 * donation. OnEnter filters the items and resets the counters, and OnUpdateUGUI then builds the
 * item views a few at a time. The button handlers raise mCurQuantity through _Select, and
 * _OnGuildDonate collects the per-item counts for the server. _Select and _LoadQuantity share
 * mCurQuantity, mTotalQuantity and mTaskInfo, and _LoadQuantity redraws the count and coin text
 * after each change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using JClientV2;

public class CGuildDonatePopup : CUGUIBase
{
	private CUGUIScrollView mBoard;
	private Text mGuildCoin;
	private Text mQuantity;
	private Image mType;
	
	private CUGUIButton mDim;
	private CUGUIButton mClose;

	private CUGUIButton mConfirm;
	private JGuildTaskInfo mTaskInfo;
	private JVIPInfo mNextVIPInfo;
	
	/// <summary>
	/// mIndex counts the item views built so far and mTarget is how many to build; OnUpdateUGUI
	/// keeps building while mIndex is below mTarget.
	/// </summary>
	private int mIndex;
	private int mTarget;
	private int mCurQuantity;
	/// <summary>
	/// Caps how many units can be picked: the mission's Turn minus its current progress, e.g. Turn
	/// 20 and progress 14 give 6.
	/// </summary>
	private int mTotalQuantity;
	/// <summary>
	/// Counts down hold events after a press before holding starts to repeat selections.
	/// </summary>
	private int mHoldDelay;
	/// <summary>
	/// Makes the confirm button get enabled only on the first successful pick.
	/// </summary>
	private bool mIsSelected;

	private Sprite mButtonEnable;
	private Sprite mButtonDisable;
	
	private List<CUGUIGuildItemDonate> mListItemDonate = new List<CUGUIGuildItemDonate>();
	private List<JItem> mListSelectedItem = new List<JItem>();

	public CGuildDonatePopup (int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}
	
	public override void OnInit ()
	{
		base.OnInit();
		
		// Reuses the panel if it already sits under PopupPanel, otherwise creates it by name and
		// looks it up again.
		ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupGuildDonate");
		if (ParentPanel == null)
		{
			OnCreate("PopupGuildDonate");
			ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupGuildDonate");
		}
		
		mBoard = CGameUtility.FindObject(ParentPanel, "Scroll").GetComponent<CUGUIScrollView>();
		mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();
		mClose = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();
		
		GameObject bottom = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(ParentPanel, "Board"), "Bot");
		mGuildCoin = CGameUtility.FindObjectChild(bottom, "GuildCoin").GetComponent<Text>();
		mQuantity = CGameUtility.FindObjectChild(bottom, "Quantity").GetComponent<Text>();
		mType = CGameUtility.FindObjectChild(mQuantity.gameObject, "Type").GetComponent<Image>();
		mConfirm = CGameUtility.FindObjectChild(bottom, "Confirm").GetComponent<CUGUIButton>();

		mButtonEnable = CUGUIAssetManager.LoadAtlas_General("N_BTT_yellow_a");
		mButtonDisable = CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a");
	}

	public override void OnEnter ()
	{
		ParentPanel.SetActive(true);
		mDim.OnButtonClick.AddListener(OnClickClose);
		mClose.OnButtonClick.AddListener(OnClickClose);
		
		mConfirm.OnButtonClick.AddListener(OnClickDonate);
		mConfirm.SetEnable(false);
		mConfirm.SetImage(mButtonDisable);

		// Both lists are cleared on each entry because OnExit returned the item views to the pool.
		mListSelectedItem.Clear();
		mListItemDonate.Clear();
		
		mTaskInfo = JUserProfile.Instance.Guild.CurrentMission;
		// _LoadQuantity checks this for null to choose between the plain coin text and the one
		// that suggests the next VIP tier.
		mNextVIPInfo = CDataManager.Instance.GetVIPHasGuildCoinBonusGreater(JUserProfile.Instance.VIP.Info.GuildCoinBonus);

		List<JItem> items = JUserProfile.Instance.ListItem;
		for (int i = 0, cnt = items.Count; i < cnt; i++)
		{
			// Only items with info, a positive quantity and a tag equal to the mission target are
			// offered.
			if (items[i].Info != null && items[i].Quantity > 0 && items[i].Info.Tag == mTaskInfo.Target)
			{
				mListSelectedItem.Add(items[i]);
			}
		}
		
		mIndex = 0;
		mTarget = mListSelectedItem.Count;
		mCurQuantity = 0;
		mTotalQuantity = JUserProfile.Instance.Guild.CurrentMission.Turn - JUserProfile.Instance.Guild.CurrentMissionProgress;
		mIsSelected = false;
		
		_LoadQuantity();

		if (CUGUIManager.Instance.IsShowLoading())
		{
			CUGUIManager.Instance.ShowLoading();
		}
	}
	
	public override void OnExit ()
	{
		mDim.OnButtonClick.RemoveAllListeners();
		mClose.OnButtonClick.RemoveAllListeners();
		mConfirm.OnButtonClick.RemoveAllListeners();
		
		for (int i = mListItemDonate.Count, j = 0; j < i; j++)
		{
			mListItemDonate[j].Button.OnButtonClick.RemoveAllListeners();
			mListItemDonate[j].Button.OnButtonPress.RemoveAllListeners();
			mListItemDonate[j].Button.OnButtonHold.RemoveAllListeners();
			CPoolerManager.Instance.ReturnUGUI(mListItemDonate[j].gameObject);
		}
		mBoard.RemoveAllItem();
	}
	
	public override void OnUpdateUGUI (float deltaTime)
	{
		// Builds at most five pooled item views per update so long lists are spread over several
		// frames; when no item matched, this block never runs, so HideLoading is not called from
		// here.
		if (mIndex < mTarget)
		{
			for (int i = 0; i < 5; i++)
			{
				if (mIndex < mTarget)
				{
					GameObject obj = CPoolerManager.Instance.UseUGUI("InventoryItem");
					CUGUIGuildItemDonate item = obj.GetComponent<CUGUIGuildItemDonate>();
					if (item == null)
					{
						item = obj.AddComponent<CUGUIGuildItemDonate>();
					}

					item.Init();
					item.SetData(mListSelectedItem[mIndex]);
					item.Button.OnButtonClick.AddListener(OnClickSelect);
					item.Button.OnButtonPress.AddListener(OnPressSelect);
					item.Button.OnButtonHold.AddListener(OnHoldSelect);

					mListItemDonate.Add(item);
					mBoard.AddItem(obj);
					mIndex ++;
				}
			}

			// Once the last view is added, the scroll view is laid out, moved to its start and the
			// loading overlay is hidden.
			if (mIndex >= mTarget)
			{
				mBoard.Reposition(true);
				mBoard.MoveToStartInstance();
				CUGUIManager.Instance.HideLoading();
			}
		}
	}

	public void OnClickClose(PointerEventData arg0)
	{
		State = CUGUIManager.UGUIState.OnExit;
	}
	
	public void OnClickSelect(PointerEventData arg0)
	{
		_Select(arg0);
	}

	public void OnPressSelect(PointerEventData arg0)
	{
		mHoldDelay = 30;
	}

	/// <summary>
	/// After a press sets mHoldDelay to 30, the first 30 hold events only count it down to zero; it
	/// then stays at zero, which is even, so each further hold event selects one more unit.
	/// </summary>
	public void OnHoldSelect(PointerEventData arg0)
	{
		if (mHoldDelay > 0)
		{
			mHoldDelay--;
		}
		else if (mHoldDelay % 2 == 0)
		{
			_Select(arg0);
		}
	}

	public void OnClickDonate(PointerEventData arg0)
	{
		if (mCurQuantity > 0)
		{
			_OnGuildDonate();
		}
	}

	private void _OnGuildDonate()
	{
		CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);

		Dictionary<string, object> items = new Dictionary<string, object>();
		// mIndex already equals the built view count, so setting mTarget to that count stops
		// OnUpdateUGUI from building more while the request is pending.
		mTarget = mListItemDonate.Count;

		CUGUIGuildItemDonate item;
		for (int i = 0; i < mTarget; i++)
		{
			item = mListItemDonate[i];
			// Only views with data and a positive picked count go into the request, keyed by the
			// item's _ID.
			if (item != null && item.Data != null && item.SelectedQuantity > 0)
			{
				items[item.Data._ID] = item.SelectedQuantity;
			}
		}
		
		JServerManager.Instance.GuildManager.GuildDonateItem(JUserProfile.Instance.Guild.CurrentMission.ID, items, _OnGuildDonateComplete);
	}
	
	private void _OnGuildDonateComplete(JResponse response)
	{
		CUGUIManager.Instance.HideLoading();

		// A null response or a non-zero Error skips the refresh and the reward, but the popup
		// still closes below.
		if (response != null && response.Error == 0)
		{
			CGuildPanel panel = (CGuildPanel)CUGUIManager.Instance.GetPanel("GuildPanel");
			if (panel != null)
			{
				panel.MissionPanel.Refresh();
			}

			// A reward popup is shown only when the reply carries profile, then m_Data, then
			// RewardInfo.
			Dictionary<string, object> result = response.DecodeDataAsDic();
			if (result.ContainsKey("profile"))
			{
				result = (Dictionary<string, object>)result["profile"];
				if (result.ContainsKey("m_Data"))
				{
					result = (Dictionary<string, object>)result["m_Data"];
					if (result.ContainsKey("RewardInfo"))
					{
						CRewardPopup popup = (CRewardPopup)CUGUIManager.Instance.ShowPopup("RewardPopup", string.Empty);
						popup.SetReward((Dictionary<string, object>)result["RewardInfo"]);
					}
				}
			}
		}

		OnClickClose(null);
	}
	
	public void SetTypeIcon (Sprite sprite)
	{
		mType.sprite = sprite;
	}

	private void _Select(PointerEventData arg0)
	{
		// The pressed object comes from the pointer event, so the same handler serves every item
		// view.
		CUGUIGuildItemDonate item = arg0.pointerPress.gameObject.GetComponent<CUGUIGuildItemDonate>();
		// Picks stop once mCurQuantity reaches mTotalQuantity; item.Select decides per item
		// whether another unit can be taken.
		if (item != null && item.Data != null && mCurQuantity < mTotalQuantity)
		{
			if (item.Select())
			{
				mCurQuantity++;
				_LoadQuantity();

				if (!mIsSelected)
				{
					mIsSelected = true;
					mConfirm.SetEnable(true);
					mConfirm.SetImage(mButtonEnable);
				}
			}
		}
	}

	private void _LoadQuantity()
	{
		mQuantity.text = mCurQuantity + "/" + mTotalQuantity;
		// Coin is picked units times the mission's per-donation coin, e.g. 4 units at 25 show 100.
		int coin = mCurQuantity * mTaskInfo.GuildCoinForDonate;
		
		// When a higher VIP tier exists, its tier and bonus are added to the text as a hint.
		if (mNextVIPInfo != null)
		{
			mGuildCoin.text = string.Format(CLanguageManager.LoadKey("_g_txtGuildCoinWithVIPBonusAndSuggest"), coin, JUserProfile.Instance.VIP.Info.GuildCoinBonus, mNextVIPInfo._VIP, mNextVIPInfo.GuildCoinBonus);
		}
		else
		{
			mGuildCoin.text = string.Format(CLanguageManager.LoadKey("_g_txtGuildCoinWithVIPBonus"), coin, JUserProfile.Instance.VIP.Info.GuildCoinBonus);
		}
	}
}
