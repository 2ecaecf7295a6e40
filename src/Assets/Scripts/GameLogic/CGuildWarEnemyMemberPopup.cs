/*
 * Shows a popup with one enemy guild member's name, avatar, star rank, power and defense map, and
 * lets the player start a fight against them. SetData must be called before the popup is entered,
 * since OnEnter and _LoadInfo read the member and card data it stores. If the member has no
 * defense info yet, the popup first fills in what it has, with power shown as "???", and then
 * requests the defender data from the server. When the reply arrives it reloads the view. Each
 * defense node button opens a popup for that node, named after the button's GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

using PointerEventData = UnityEngine.EventSystems.PointerEventData;
using System.Collections.Generic;
using System;

public class CGuildWarEnemyMemberPopup : CUGUIBase {
	public CGuildWarEnemyMemberPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state) {
		
	}

	// MonoBehavior functions
	public override void OnInit() {
		base.OnInit();
		// Reuses the popup object if it is already under the popup panel; otherwise it is created
		// and then looked up again.
		ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupGuildWarEnemyMember");
		if (ParentPanel == null) {
			OnCreate("PopupGuildWarEnemyMember");
			ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupGuildWarEnemyMember");
		}
		mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();
		GameObject info = CGameUtility.FindObjectChild(ParentPanel, "Info");
		mName = CGameUtility.FindObjectChild(info, "Name").GetComponent<Text>();
		mStar = CGameUtility.FindObjectChild(info, "Rank").GetComponent<Text>();
		mPower = CGameUtility.FindObjectChild(info, "Power").GetComponent<Text>();
		mExit = CGameUtility.FindObjectChild(info, "Exit").GetComponent<CUGUIButton>();
		mFight = CGameUtility.FindObjectChild(info, "Fight").GetComponent<CUGUIButton>();
		mAvatar = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(info, "Avatar"), "Avatar").GetComponent<Image>();

		GameObject levels = CGameUtility.FindObjectChild(info, "Levels");
		mDefenseMaps = new GameObject[levels.transform.childCount];
		for (int i = 0; i < mDefenseMaps.Length; i++) {
			// Each map child is found by its name, "1", "2" and so on, so entry i holds defense
			// level i + 1.
			mDefenseMaps[i] = CGameUtility.FindObjectChild(levels, (i + 1).ToString());
			mDefenseMaps[i].SetActive(false);
		}
	}

	// Will get called when transit to this UI state
	public override void OnEnter() {
		ParentPanel.SetActive(true);
		mDim.OnButtonClick.AddListener(OnClickClose);
		mExit.OnButtonClick.AddListener(OnClickClose);
		mFight.OnButtonClick.AddListener(OnClickFight);
		// Info is filled at once in both branches so the name and avatar show while the defender
		// data loads.
		if (mMemberData.AssaultInfo == null) {
			_LoadInfo();
			_OnGuildWarLoadDefender();
		}
		else {
			_LoadInfo();
		}
	}

	// Will get called when transit away from this UI state
	public override void OnExit() {
		mDim.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();
		mFight.OnButtonClick.RemoveAllListeners();	
	}

	// Will get called by MonoBehavior.Update()
	public override void OnUpdateUGUI(float deltaTime) {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// Escape closes the popup only outside the tutorial.
			if (!JUserProfile.Instance.IsTutorial()) {
				OnClickClose(null);
			}
		}
	}

	private void OnClickClose(PointerEventData arg0) {
		State = CUGUIManager.UGUIState.OnExit;
	}

	private void OnClickViewDefenseTeam(PointerEventData arg0) {
		if (mMemberData.AssaultInfo != null) {
			CAssaultEnemyNodePopup popup = (CAssaultEnemyNodePopup)CUGUIManager.Instance.ShowPopupOnTop("AssaultEnemyNodePopup");
			// The clicked button's GameObject name tells the node popup which node to show.
			popup.LoadDataBeforeStart(mMemberData.AssaultInfo, arg0.pointerPress.gameObject.name);
		}
	}

	private void OnClickFight(PointerEventData arg0) {
		// With no tickets left, a confirmation dialog is shown first; otherwise the attack
		// selection panel opens directly.
		if (JUserProfile.Instance.GuildWar.MyInfo.Ticket <= 0) {
			CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup");
			popup.SetContent(CLanguageManager.LoadKey("_g_titleGWAttackWithoutFreeTurns"), CLanguageManager.LoadKey("_g_contentGWAttackWithoutFreeTurns"), CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
			popup.SetAction(null, _OnClickFightYes);
		}
		else {
			_OnClickFightYes();
		}
	}

	private void _OnClickFightYes() {
		CUGUIManager.Instance.ShowPanelOfScene("GuildWarAttackForceSelection2DPanel", true);
	}

	private void _OnGuildWarLoadDefender() {
		if (!CUGUIManager.Instance.IsShowLoading()) {
			CUGUIManager.Instance.ShowPopup("LoadingPopup");
		}
		JServerManager.Instance.GuildManager.GuildWarBattleDefenderInfo(mMemberData.Index, _OnGuildWarLoadDefenderComplete);
	}

	private void _OnGuildWarLoadDefenderComplete(JClientV2.JResponse response) {
		// Update profile information
		if (response == null || response.Error > 0) {
			CUGUIManager.Instance.HideLoading();
			OnClickClose(null);
		}
		else {
			Dictionary<string, object> dicResponse = response.DecodeDataAsDic();
			if (dicResponse.ContainsKey("profile")) {
				Dictionary<string, object> dicProfile = (Dictionary<string, object>)dicResponse["profile"];
				if (dicProfile.ContainsKey("m_Data")) {
					Dictionary<string, object> dicData = (Dictionary<string, object>)dicProfile["m_Data"];
					if(dicData.ContainsKey("GWDefenderInfo")) {
						mMemberData.SetAssaultInfo((Dictionary<string, object>)dicData["GWDefenderInfo"]);
					}
				}
			}
			// Reloads the view even if the reply held no defender info, which leaves the power as
			// "???".
			_LoadInfo();
			CUGUIManager.Instance.HideLoading();
		}
	}

	public void SetData(JGuildWar.EnemyMemberInfo memberData, JUserVCard vcardData) {
		// The chosen member is also stored in the profile so code outside this popup can read the
		// current target.
		JUserProfile.Instance.GuildWar.TargetEnemyMember = memberData;
		mMemberData = memberData;
		mVCardData = vcardData;
	}
	
	private void _LoadInfo() {
		if (mVCardData != null) {
			mName.text = mVCardData.Name;
			mAvatar.sprite = mVCardData.AvatarInfo.Image;
		}
		if (mMemberData != null) {
			mStar.text = mMemberData.Star.ToString();
			mPower.text = mMemberData.AssaultInfo != null ? mMemberData.AssaultInfo.GetNodeHighestPower(true).ToString() : "???";

			if (mMemberData.AssaultInfo != null) {
				for (int i = 0; i < mDefenseMaps.Length; i++) {
					mDefenseMaps[i].SetActive(false);
				}
				// Defense levels start at 1, so level 2 shows the map named "2" at index 1.
				GameObject current = mDefenseMaps[mMemberData.AssaultInfo.Assault.DefenseLevel - 1];
				current.SetActive(true);
				// Node buttons are cached and rebuilt only when the count differs from the defense
				// node list or the cached buttons belong to another map.
				if (mDefenseNodes == null || mDefenseNodes.Length != mMemberData.AssaultInfo.Assault.ListDefenseNode.Count
					|| (mDefenseNodes.Length > 0 && !mDefenseNodes[0].transform.IsChildOf(current.transform))) {
					GameObject nodes = CGameUtility.FindObject(current, "Nodes");
					mDefenseNodes = new CUGUIButton[nodes.transform.childCount];
					for (int i = 0; i < mDefenseNodes.Length; i++) {
						mDefenseNodes[i] = nodes.transform.GetChild(i).GetComponent<CUGUIButton>();
						// Listeners are cleared before adding so a rebuilt button never holds two
						// click handlers.
						mDefenseNodes[i].OnButtonClick.RemoveAllListeners();
						mDefenseNodes[i].OnButtonClick.AddListener(OnClickViewDefenseTeam);
					}
				}
			}
		}
	}

	private JGuildWar.EnemyMemberInfo mMemberData;
	private JUserVCard mVCardData;

	private Text mName;
	private Text mStar;
	private Text mPower;
	private Image mAvatar;
	private CUGUIButton mDim;
	private CUGUIButton mExit;
	private CUGUIButton mFight;
	private GameObject[] mDefenseMaps;
	private CUGUIButton[] mDefenseNodes;
}
