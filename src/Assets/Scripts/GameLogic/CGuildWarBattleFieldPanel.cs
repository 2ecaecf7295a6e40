/*
 * Runs the guild-war battlefield view, which shows the defender's map for its level, three item
 * counts and a per-second countdown to the match deadline. The owning panel calls the constructor,
 * then OnInit once to find the child widgets, then SetActive to show or hide the view, and
 * OnUpdateUGUI every frame while it is shown. Showing the view reads match data from the profile
 * to pick the map, time and item icons. When the countdown reaches zero or the player confirms a
 * retreat, an abandon request is sent, and its reply switches the parent panel to the war report
 * tab.
 */
using UnityEngine;
using UnityEngine.UI;

using EventSystem = UnityEngine.EventSystems.EventSystem;
using PointerEventData = UnityEngine.EventSystems.PointerEventData;
using JCore;
using System.Collections.Generic;

public class CGuildWarBattleFieldPanel {
	private CGuildWarPanel mParentPanel = null;
	private GameObject mRoot = null;
	private Image mPhoenixDownIcon = null;
	private Image mHealthPotionIcon = null;
	private Image mFuryPotionIcon = null;
	private Text mPhoenixDown = null;
	private Text mHealthPotion = null;
	private Text mFuryPotion = null;
	private Text mTime = null;
	private CUGUIButton mItem = null;
	private CUGUIButton mRetreat = null;
	/// <summary>
	/// One-second countdown that is re-armed each time it finishes, so mExistedTime drops by one
	/// per second.
	/// </summary>
	private JTimer mTimer = new JTimer();
	private int mExistedTime = 99;

	/// <summary>
	/// One map per child of "Levels", in child order; only the entry at mMapIndex is shown.
	/// </summary>
	private CUGUIAssaultMap[] mMaps = null;
	private int mMapIndex = 0;

	public CGuildWarBattleFieldPanel(CGuildWarPanel parentPanel, GameObject root) {
		mParentPanel = parentPanel;
		mRoot = root;
	}

	/// <summary>
	/// Must run before OnVisible or SetActive(true), since both use the widgets found here.
	/// </summary>
	public void OnInit() {
		GameObject time = CGameUtility.FindObjectChild(mRoot, "Time");
		GameObject items = CGameUtility.FindObjectChild(mRoot, "Items");
		GameObject child;
		mTime = CGameUtility.FindObjectChild(time, "Text").GetComponent<Text>();
		mRetreat = CGameUtility.FindObjectChild(time, "Retreat").GetComponent<CUGUIButton>();

		mItem = items.GetComponent<CUGUIButton>();
		child = CGameUtility.FindObjectChild(items, "PhoenixDown");
		mPhoenixDownIcon = child.GetComponent<Image>();
		mPhoenixDown = CGameUtility.FindObjectChild(child, "Number").GetComponent<Text>();

		child = CGameUtility.FindObjectChild(items, "HealthPotion");
		mHealthPotionIcon = child.GetComponent<Image>();
		mHealthPotion = CGameUtility.FindObjectChild(child, "Number").GetComponent<Text>();

		child = CGameUtility.FindObjectChild(items, "FuryPotion");
		mFuryPotionIcon = child.GetComponent<Image>();
		mFuryPotion = CGameUtility.FindObjectChild(child, "Number").GetComponent<Text>();

		// levels
		GameObject levels = CGameUtility.FindObjectChild(mRoot, "Levels");
		mMaps = new CUGUIAssaultMap[levels.transform.childCount];
		for (int i = 0; i < mMaps.Length; i++) {
			mMaps[i] = levels.transform.GetChild(i).GetComponent<CUGUIAssaultMap>();
		}
	}

	/// <summary>
	/// Listeners added here are removed with RemoveAllListeners in OnInvisible, so each show and
	/// hide pair leaves none behind.
	/// </summary>
	public void OnVisible() {
		mItem.OnButtonClick.AddListener(OnClickItem);
		mRetreat.OnButtonClick.AddListener(OnClickRetreat);
		_LoadTime();
		_LoadItems();
		_LoadMap();
		CUGUIManager.Instance.HideLoading();
	}

	public void OnInvisible() {
		mItem.OnButtonClick.RemoveAllListeners();
		mRetreat.OnButtonClick.RemoveAllListeners();
		// The bounds check covers a defender level with no matching map, where _LoadMap hides
		// every map and no entry needs its objects returned.
		if (mMaps != null && mMapIndex >= 0 && mMapIndex < mMaps.Length && mMaps[mMapIndex] != null) {
			mMaps[mMapIndex].ReturnObjects();
		}
	}

	public void OnUpdateUGUI(float dt) {
		mTimer.Update(dt);
		if (mTimer.IsJustDone()) {
			// The timer is re-armed for one second before the refresh, so the countdown keeps
			// ticking even after it reaches zero.
			mExistedTime--;
			mTimer.SetCountDown(1);
			_RefreshTime();
		}
	}

	private void OnClickItem(PointerEventData arg0) {
		CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup");
		popup.SetContent(CLanguageManager.LoadKey("_a2_desHowToUseItem"));
	}

	private void OnClickRetreat(PointerEventData arg0) {
		CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup");
		popup.SetContent(CLanguageManager.LoadKey("_a2_titleRetreatConfirm"), 
						  CLanguageManager.LoadKey("_a2_contentRetreatConfirm"), 
						  CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
		// The first action is left null, and the second, given in the same position as the Yes
		// label, sends the abandon request.
		popup.SetAction(null, _OnClickConfirmRetreat);
	}

	private void _OnClickConfirmRetreat() {
		_OnGuildWarRetreatCampaign();
	}

	private void _OnGuildWarLoadCampaign() {
		JLog.Log(EDebug.Guild, "_OnGuildWarLoadCampaign");
		if(!CUGUIManager.Instance.IsShowLoading()) {
            CUGUIManager.Instance.ShowPopup("LoadingPopup");
		}
		JServerManager.Instance.GuildManager.GuildWarMatchInfo(_OnGuildWarLoadCampaignComplete);
	}

	private void _OnGuildWarCampaignTimeOut() {
		JLog.Log(EDebug.Guild, "_OnGuildWarCampaignTimeOut");
		if(!CUGUIManager.Instance.IsShowLoading()) {
            CUGUIManager.Instance.ShowPopup("LoadingPopup");
		}
		_OnGuildWarCampaignTimeOutComplete(null);
	}

	private void _OnGuildWarRetreatCampaign() {
		JLog.Log(EDebug.Guild, "_OnGuildWarRetreatCampaign");
		if(!CUGUIManager.Instance.IsShowLoading()) {
            CUGUIManager.Instance.ShowPopup("LoadingPopup");
		}
		JServerManager.Instance.GuildManager.GuildWarMatchAbandon(_OnGuildWarRetreatCampaignComplete);
	}

	private void _OnGuildWarLoadCampaignComplete(JClientV2.JResponse response) {
		JLog.Log(EDebug.Guild, "_OnGuildWarLoadCampaignComplete");
		if(response == null) {
			CUGUIManager.Instance.HideLoading();
			JLog.Log(EDebug.Guild, "_OnGuildWarLoadCampaignComplete Failed");
			return;
		}
		Dictionary<string, object> dicResponse = response.DecodeDataAsDic();
        // A status of false is handled as a lost match, which shows the defeat dialog and moves to
        // the war report tab.
        if (dicResponse.ContainsKey("status") && !bool.Parse(dicResponse["status"].ToString())) {
            CUGUIManager.Instance.HideLoading();
            _OnGuildWarCampaignTimeOut();
            return;
        }
		else {
			// The decoded match is stored before the map, time and item views reload, because they
			// read from the profile.
			JUserProfile.Instance.AssaultMatch.LoadJSON(dicResponse);

			// Load campaign
            _LoadMap();

			// Load Time
			_LoadTime();

			// Load Item
			_LoadItems();

			CUGUIManager.Instance.HideLoading();
		}
	}

	private void _OnGuildWarCampaignTimeOutComplete(JClientV2.JResponse response) {
		JLog.Log(EDebug.Guild, "_OnGuildWarCampaignTimeOutComplete");
		CUGUIManager.Instance.HideLoading();

		mParentPanel.SetTab(CGuildWarPanel.ETab.WarReport, false);
		CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
		popup.SetContent(CLanguageManager.LoadKey("_a2_titleDefeat"), CLanguageManager.LoadKey("_a2_contentDefeat"), CLanguageManager.LoadKey("_main_btnClose"));
	}

	private void _OnGuildWarRetreatCampaignComplete(JClientV2.JResponse response) {
		JLog.Log(EDebug.Guild, "_OnGuildWarRetreatCampaignComplete");
		// The profile is updated only when the reply has data; hiding the loading popup and
		// switching tabs still happen when the reply is null.
		if(response != null) {
			// Update profile information
			Dictionary<string, object> dicResponse = response.DecodeDataAsDic();
			if (dicResponse != null && dicResponse.ContainsKey("profile")) {
				Dictionary<string, object> dicProfile = (Dictionary<string, object>)dicResponse["profile"];
				if (dicProfile.ContainsKey("m_Data")) {
					Dictionary<string, object> dicData = (Dictionary<string, object>)dicProfile["m_Data"];
					if(dicData.ContainsKey("GWBattle")) {
						JUserProfile.Instance.GuildWar.LoadJSON((Dictionary<string, object>)dicData["GWBattle"]);
					}
					// Called with null whenever m_Data is present, even if it holds no GWBattle
					// entry.
					JUserProfile.Instance.GuildWar.LoadMatch(null);
				}
			}
		}
		CUGUIManager.Instance.HideLoading();
		CUGUIManager.Instance.HideAllPopup();
		mParentPanel.SetTab(CGuildWarPanel.ETab.WarReport, false);
	}

	public void SetActive(bool isActive) {
		if (isActive) {
			OnVisible();
		}
		else if (mRoot.activeSelf) {
			OnInvisible();
		}
		mRoot.SetActive(isActive);
	}

	public bool IsActive() {
		return mRoot.activeSelf;
	}

	private void _LoadMap() {
		// Levels start at 1, so level 1 selects index 0; a level beyond the map count leaves every
		// map hidden.
		mMapIndex = JUserProfile.Instance.GuildWar.MatchData.Defender.Level - 1;
        for (int i = 0; i < mMaps.Length; i++) {
			if (i == mMapIndex) {
				mMaps[i].Init();
				mMaps[i].Refresh(JUserProfile.Instance.GuildWar.MatchData, true);
				mMaps[i].gameObject.SetActive(true);
			}
			else {
				mMaps[i].gameObject.SetActive(false);
			}
		}
    }

	private void _LoadTime() {
		// The cast happens before the division, so a gap of 90500 gives 90 whole seconds.
		mExistedTime = (int)(JUserProfile.Instance.GuildWar.MatchData.Deadline - JTimeManager.GetServerTimeNow()) / 1000;
		mTimer.SetCountDown(1);
	}

	private void _RefreshTime() {
		// At zero or below the retreat request is sent instead of updating the label.
		if (mExistedTime <= 0) {
			_OnGuildWarRetreatCampaign();
		}
		else {
			mTime.text = CGameUtility.ConvertTime(mExistedTime) + " " + CLanguageManager.LoadKey("_a2_txtToRetreat");
		}
	}

	private void _LoadItems() {
		// The phoenix-down icon always uses level 1, while the two potion icons use the levels in
		// the match data.
		mPhoenixDownIcon.sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.AssaultInfo.GetPhoenixDownInfo(1).Avatar);
		mHealthPotionIcon.sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.AssaultInfo.GetHealthPotionInfo(JUserProfile.Instance.GuildWar.MatchData.HealthPotionLevel).Avatar);
		mFuryPotionIcon.sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.AssaultInfo.GetFuryPotionInfo(JUserProfile.Instance.GuildWar.MatchData.FuryPotionLevel).Avatar);
		RefreshItems();
	}

	/// <summary>
	/// Updates only the three counts, so it can be called on its own without reloading the icons.
	/// </summary>
	public void RefreshItems() {
		mPhoenixDown.text = JUserProfile.Instance.AssaultMatch.PhoenixDown.ToString();
		mHealthPotion.text = JUserProfile.Instance.AssaultMatch.HealthPotion.ToString();
		mFuryPotion.text = JUserProfile.Instance.AssaultMatch.FuryPotion.ToString();
	}
}
