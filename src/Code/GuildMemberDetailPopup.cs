/*
 * Shows one guild member's details in a popup and offers role actions on that member. OnInit looks
 * up the popup's widgets once. SetData fills them from the member's vcard and the local guild
 * record, then picks up to three action buttons from the viewer's role and the target's role. Each
 * action button opens a yes/no dialog whose yes callback shows a loading popup and sends a role
 * change, kick or leave request. The matching completion handler hides the loading popup, calls
 * RemoveUserVCards for the target and then closes the popup, refreshes the lobby panel or shows an
 * error dialog. SetData must run after OnInit, and it stores the lobby panel that the completion
 * handlers later use.
 */
using JCore;
using JClientV2;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
public class CGuildMemberDetailPopup : CUGUIBase
{
	/// <summary>
	/// Member being shown. When null, the action handlers open no dialog and SetData closes the
	/// popup. The confirm callbacks read its _ID when they run, not when the dialog opened.
	/// </summary>
	private JUserVCard mData;
	private Text mName;
	private Text mRole;
	private Text mLastOnline;
	private Text mGuildPointToday;
	private Text mGuildPoint3Days;
	private Text mWish;
	private Text mReply;
	/// <summary>
	/// Label of the button at the same index in mButtons.
	/// </summary>
	private Text[] mButtonTexts;
	private CUGUIButton mDim;
	private CUGUIButton mExit;
	/// <summary>
	/// Three action buttons found under Bot as children named "1", "2" and "3". SetData rewires
	/// them on every call.
	/// </summary>
	private CUGUIButton[] mButtons;
	/// <summary>
	/// Stored by SetData. The completion handlers refresh it or call OutGuild on its ParentPanel.
	/// </summary>
	private CGuildLobbyPanel mLobbyPanel;
	public CGuildMemberDetailPopup(int id, string name,	CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}
	public override void OnInit()
	{
		base.OnInit();
		// Reuses the popup object if it already exists under PopupPanel. Otherwise OnCreate builds
		// it and it is looked up again.
		ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupGuildMemberDetail");
		if(ParentPanel == null)
		{
			OnCreate("PopupGuildMemberDetail");
			ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupGuildMemberDetail");			
		}
		mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();
		GameObject go = CGameUtility.FindObjectChild(ParentPanel, "BG");
		mExit = CGameUtility.FindObjectChild(go, "Exit").GetComponent<CUGUIButton>();		
		
		GameObject top = CGameUtility.FindObjectChild(go, "Top");
		mName = CGameUtility.FindObjectChild(top, "Name").GetComponent<Text>();
		mRole = CGameUtility.FindObjectChild(top, "Role").GetComponent<Text>();

		GameObject mid = CGameUtility.FindObjectChild(go, "Mid");
		mLastOnline = CGameUtility.FindObjectChild(mid, "LastTime").GetComponent<Text>();
		mGuildPointToday = CGameUtility.FindObjectChild(mid, "Point").GetComponent<Text>();
		mGuildPoint3Days = CGameUtility.FindObjectChild(mid, "3DaysPoint").GetComponent<Text>();
		mWish = CGameUtility.FindObjectChild(mid, "WishTo").GetComponent<Text>();
		mReply = CGameUtility.FindObjectChild(mid, "ReplyTo").GetComponent<Text>();
				
		GameObject bot = CGameUtility.FindObjectChild(go, "Bot");
		mButtons = new CUGUIButton[3];
		mButtonTexts = new Text[mButtons.Length];
		for(int i = 0; i < mButtons.Length; i++)
		{
			// Children are named by 1-based index, so i = 0 finds "1" and i = 2 finds "3".
			mButtons[i] = CGameUtility.FindObjectChild(bot, (i+1).ToString()).GetComponent<CUGUIButton>();
			mButtonTexts[i] = CGameUtility.FindObjectChild(mButtons[i].gameObject, "Text").GetComponent<Text>();
		}
	}
	public override void OnEnter()
	{		
		ParentPanel.SetActive(true);
		// Only the dim and exit controls are wired here; the action buttons get their listeners in
		// SetData.
		mDim.OnButtonClick.AddListener(OnClickClose);
		mExit.OnButtonClick.AddListener(OnClickClose);
	}
	public override void OnExit()
	{
		// Clears every listener, including those SetData added to the action buttons, so listeners
		// do not stack when the popup is shown again.
		mDim.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();
		for(int i = 0; i < mButtons.Length; i++)
		{
			mButtons[i].OnButtonClick.RemoveAllListeners();	
		}
	}
	public override void OnUpdateUGUI(float deltaTime)
	{
		// Escape closes the popup, except while the tutorial runs.
		if(Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
		{
			OnClickClose(null);
		}
	}
	private void OnClickClose(PointerEventData arg0)
	{
		// Closing only sets State to OnExit. Any code after the call in the caller still runs, as
		// in the completion handlers.
		State = CUGUIManager.UGUIState.OnExit;
	}
	private void OnClickAdmin(PointerEventData arg0)
	{
		if(mData != null)
		{
			// The dialog's first button (No) has no action; the second (Yes) runs the confirm
			// callback.
			CDialog2ButtonsPopup dialog2 = CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup", string.Empty) as CDialog2ButtonsPopup;	
			dialog2.SetContent(CLanguageManager.LoadKey("_g_titlePromotionConfirm"), CLanguageManager.LoadKey("_g_contentPromotionConfirm"), CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
			dialog2.SetAction(null, _OnClickConfirmAdmin);
		}
	}
	private void OnClickSenior(PointerEventData arg0)
	{
		// Senior promotion is refused locally when the guild already has MaxSenior or more
		// seniors. This check comes before the mData test, so the limit dialog shows even with no
		// member set.
		if(JUserProfile.Instance.Guild.CountSenior >= CDataManager.Instance.GuildInfo.Base.MaxSenior)
		{
			CDialog1ButtonPopup dialog1 = CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;	
			dialog1.SetContent(CLanguageManager.LoadKey("_g_titleLimitSeniorError"), CLanguageManager.LoadKey("_g_contentLimitSeniorError"), CLanguageManager.LoadKey("_main_btnClose"));
			return;
		}
		if(mData != null)
		{			
			CDialog2ButtonsPopup dialog2 = CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup", string.Empty) as CDialog2ButtonsPopup;	
			dialog2.SetContent(CLanguageManager.LoadKey("_g_titlePromotionConfirm"), CLanguageManager.LoadKey("_g_contentPromotionConfirm"), CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
			dialog2.SetAction(null, _OnClickConfirmSenior);
		}
	}
	private void OnClickJunior(PointerEventData arg0)
	{
		if(mData != null)
		{
			CDialog2ButtonsPopup dialog2 = CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup", string.Empty) as CDialog2ButtonsPopup;	
			dialog2.SetContent(CLanguageManager.LoadKey("_g_titleDemotionConfirm"), CLanguageManager.LoadKey("_g_contentDemotionConfirm"), CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
			dialog2.SetAction(null, _OnClickConfirmJunior);
		}
	}
	private void OnClickKick(PointerEventData arg0)
	{
		if(mData != null)
		{
			CDialog2ButtonsPopup dialog2 = CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup", string.Empty) as CDialog2ButtonsPopup;	
			dialog2.SetContent(CLanguageManager.LoadKey("_g_titleKickConfirm"), CLanguageManager.LoadKey("_g_contentKickConfirm"), CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
			dialog2.SetAction(null, _OnClickConfirmKick);
		}
	}
	public void OnClickLeave(PointerEventData arg0)
	{
		// A leader may leave only as the last member, which gets the last-member confirmation.
		// With more members the leader only sees an info dialog and no request is sent. Any other
		// role gets the plain leave confirmation.
		if(JUserProfile.Instance.Guild.MyInfo.Role == "admin")
		{
			if(JUserProfile.Instance.Guild.CountMember == 1)
			{
				CDialog2ButtonsPopup dialog2 = CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup", string.Empty) as CDialog2ButtonsPopup;	
				dialog2.SetContent(CLanguageManager.LoadKey("_g_titleLastMemberLeaveConfirm"), CLanguageManager.LoadKey("_g_contentLastMemberLeaveConfirm"), CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
				dialog2.SetAction(null, _OnClickConfirmLeave);
			}
			else
			{
				CDialog1ButtonPopup dialog1 = CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;	
				dialog1.SetContent(CLanguageManager.LoadKey("_g_titleLeaderCantLeave"), CLanguageManager.LoadKey("_g_contentLeaderCantLeave"), CLanguageManager.LoadKey("_main_btnClose"));
			}			
		}		
		else
		{
			CDialog2ButtonsPopup dialog2 = CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup", string.Empty) as CDialog2ButtonsPopup;	
			dialog2.SetContent(CLanguageManager.LoadKey("_g_titleLeaveConfirm"), CLanguageManager.LoadKey("_g_contentLeaveConfirm"), CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
			dialog2.SetAction(null, _OnClickConfirmLeave);	
		}
	}
	/// <summary>
	/// Confirm callbacks run later from the dialog and use whatever member SetData stored last.
	/// </summary>
	private void _OnClickConfirmAdmin()
	{
		_OnGuildSetRole(mData._ID, "admin");
	}
	private void _OnClickConfirmSenior()
	{
		_OnGuildSetRole(mData._ID, "senior");
	}
	private void _OnClickConfirmJunior()
	{
		_OnGuildSetRole(mData._ID, "junior");
	}
	private void _OnClickConfirmKick()
	{
		_OnGuildKick(mData._ID);
	}
	private void _OnClickConfirmLeave()
	{
		 _OnGuildLeave();
	}
	/// <summary>
	/// The loading popup is shown before the request; each completion handler hides it first, even
	/// for a null response.
	/// </summary>
	private void _OnGuildSetRole(string id, string role)
	{
		CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		JServerManager.Instance.GuildManager.SetRoleGuild(id, role, _OnGuildSetRoleComplete);
	}
	private void _OnGuildKick(string id)
	{
		CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);		
		JServerManager.Instance.GuildManager.KickGuild(id, _OnGuildKickComplete);
	}	
	private void _OnGuildLeave()
	{
		CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);		
		JServerManager.Instance.GuildManager.LeaveGuild(_OnGuildLeaveComplete);
	}	
	/// <summary>
	/// A null response leaves the popup open with nothing else done. Error 404 closes the popup and
	/// calls OutGuild; 408 refreshes the lobby with true and shows a permission dialog; 0 closes
	/// and refreshes with false. Any other code only removes the vcard.
	/// </summary>
	private void _OnGuildSetRoleComplete(JResponse response)
	{
		CUGUIManager.Instance.HideLoading();
		if(response == null)
			return;
		if(mData != null)
		{
			JServerManager.Instance.VcardManager.RemoveUserVCards(mData._ID);
		}
		if(response.Error == 404)
		{
			OnClickClose(null);
			mLobbyPanel.ParentPanel.OutGuild();
		}
		else if(response.Error == 408)
		{
			mLobbyPanel.Refresh(true);	
			CDialog1ButtonPopup dialog1 = CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;	
			dialog1.SetContent(CLanguageManager.LoadKey("_g_titlePermissionDeny"), CLanguageManager.LoadKey("_g_contentPermissionDeny"), CLanguageManager.LoadKey("Close"));
		}
		else if(response.Error == 0)
		{
			OnClickClose(null);
			mLobbyPanel.Refresh(false);	
		}
	}
	/// <summary>
	/// Same branches and order as the role-change handler, applied to kick results.
	/// </summary>
	private void _OnGuildKickComplete(JResponse response)
	{
		CUGUIManager.Instance.HideLoading();
		if(response == null)
			return;
		if(mData != null)
		{
			JServerManager.Instance.VcardManager.RemoveUserVCards(mData._ID);
		}
		if(response.Error == 404)
		{
			OnClickClose(null);
			mLobbyPanel.ParentPanel.OutGuild();
		}
		else if(response.Error == 408)
		{
			mLobbyPanel.Refresh(true);	
			CDialog1ButtonPopup dialog1 = CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;	
			dialog1.SetContent(CLanguageManager.LoadKey("_g_titlePermissionDeny"), CLanguageManager.LoadKey("_g_contentPermissionDeny"), CLanguageManager.LoadKey("Close"));
		}
		else if(response.Error == 0)
		{
			OnClickClose(null);
			mLobbyPanel.Refresh(false);	
		}
	}
	/// <summary>
	/// Unlike the other two handlers, 409 refreshes with true and shows the leader-cannot-leave
	/// dialog, and any other positive code shows a generic leave error. Zero or a negative code
	/// closes the popup and calls OutGuild, as 404 does.
	/// </summary>
	private void _OnGuildLeaveComplete(JResponse response)
	{
		CUGUIManager.Instance.HideLoading();
		if(response == null)
			return;
		if(mData != null)
		{
			JServerManager.Instance.VcardManager.RemoveUserVCards(mData._ID);
		}
		if(response.Error == 404)
		{
			OnClickClose(null);
			mLobbyPanel.ParentPanel.OutGuild();
		}		
		else if(response.Error == 409)
		{
			mLobbyPanel.Refresh(true);
			CDialog1ButtonPopup dialog1 = CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;	
			dialog1.SetContent(CLanguageManager.LoadKey("_g_titleLeaderCantLeave"), CLanguageManager.LoadKey("_g_contentLeaderCantLeave"), CLanguageManager.LoadKey("Close"));
		}
		else if(response.Error > 0)
		{
			CDialog1ButtonPopup dialog1 = CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;	
			dialog1.SetContent(CLanguageManager.LoadKey("_g_titleLeaveError"), CLanguageManager.LoadKey("_g_contentLeaveError"), CLanguageManager.LoadKey("Close"));
		}
		else
		{
			OnClickClose(null);
			mLobbyPanel.ParentPanel.OutGuild();
		}	
	}
	/// <summary>
	/// Fills the popup for one member and wires its buttons. A null vcard, or a member missing from
	/// the local guild, closes the popup instead and leaves the old texts in place.
	/// </summary>
	public void SetData(CGuildLobbyPanel lobbyPanel, JUserVCard data)
	{
		mLobbyPanel = lobbyPanel;
		mData = data;
		if(mData == null)
		{
			OnClickClose(null);
			return;
		}		
		
		JGuild.MemberInfo memberInfo = JUserProfile.Instance.Guild.GetMember(mData._ID);
		if(memberInfo == null)
		{
			OnClickClose(null);
			return;
		}

		mName.text = mData.Name;
		mRole.text = memberInfo.GetRoleName();
		
		DateTime lastOnline = JSystem.FromMillisecondsSinceUnixEpoch(memberInfo.LastActiveTime);
		// Counts calendar days rather than 24-hour spans. For example, last active at 23:50 with
		// the server time at 00:10 the next day gives 1. Only a difference of 0 shows a time of
		// day.
		int diff=(JTimeManager.GetServerTimeNowAsDateTime().Date - lastOnline.Date).Days;
		if(diff == 0)
		{
			// Same day shows the last-active time converted to local time in H:mm format, for
			// example 9:05.
			mLastOnline.text = string.Format(CLanguageManager.LoadKey("_g_txtOnlineToday"), lastOnline.ToLocalTime().ToString("H:mm"));
		}
		else
		{
			mLastOnline.text = string.Format(CLanguageManager.LoadKey("_g_txtOnlineLastDays"), diff);
		}
		
		JGuild.MemberHistory memberHistory = memberInfo.GetTodayHistory();
		// Today's points over the daily cap, with 0 when today has no history; for example 120 of
		// a 500 cap shows "120/500".
		mGuildPointToday.text = (memberHistory == null ? 0 : memberHistory.GuildPoint) + "/" + CDataManager.Instance.GuildInfo.Base.MemberMaxPointPerDay;
		JGuild.MemberHistory pastAllHistory;
		int totalpast3day = 0;
		if(memberInfo != null)
		{
			// Sums GuildPoint for GetHistory(1) through GetHistory(3) and skips missing entries;
			// for example 40, none and 25 give 65.
			for(int i = 1; i <= 3; i++)
			{
				pastAllHistory = memberInfo.GetHistory(i);
				if(pastAllHistory != null)
				{
					totalpast3day += pastAllHistory.GuildPoint;
				}
			}
		}
		mGuildPoint3Days.text = totalpast3day.ToString();
		
		if(memberHistory != null)
		{
			// Three cases: a wish target by name with its wish level, where an uncached vcard
			// shows "???"; the other-guild note when GuildWish is 0 and ActiveTime is after
			// MillisecondsSinceBeginDayInUTC(0); otherwise the not-yet text.
			if(memberHistory.WishUserID != string.Empty)
			{
				JUserVCard vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(memberHistory.WishUserID);
				string levelDesc = CLanguageManager.LoadKey(CDataManager.Instance.GuildInfo.GetWishInfo(memberHistory.WishLevel).Name);
				mWish.text = (vcard != null ? vcard.Name : "???") + " (" + levelDesc + ")";
			}
			else if(memberHistory.GuildWish == 0 && JSystem.FromMillisecondsSinceUnixEpoch(memberHistory.ActiveTime) > JSystem.MillisecondsSinceBeginDayInUTC(0))
			{
				mWish.text = CLanguageManager.LoadKey("_g_txtWishReplyInOtherGuild");
			}
			else
			{
				mWish.text = CLanguageManager.LoadKey("_g_txtNotYet");
			}
		}
		else
		{
			mWish.text = CLanguageManager.LoadKey("_g_txtNotYet");
		}
		
		if(memberHistory != null)
		{
			// Reply text follows the same three cases, keyed on IsReplied, WasWishedByUserID and
			// GuildReply.
			if(memberHistory.IsReplied)
			{
				JUserVCard vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(memberHistory.WasWishedByUserID);
				string levelDesc = CLanguageManager.LoadKey(CDataManager.Instance.GuildInfo.GetReplyInfo(memberHistory.WasWishedByLevel).Name);
				mReply.text = (vcard != null ? vcard.Name : "???") + " (" + levelDesc + ")";
			}
			else if(memberHistory.GuildReply == 0 && JSystem.FromMillisecondsSinceUnixEpoch(memberHistory.ActiveTime) > JSystem.MillisecondsSinceBeginDayInUTC(0))
			{
				mReply.text =  CLanguageManager.LoadKey("_g_txtWishReplyInOtherGuild");
			}
			else
			{
				mReply.text = CLanguageManager.LoadKey("_g_txtNotYet");
			}
		}
		else
		{
			mReply.text = CLanguageManager.LoadKey("_g_txtNotYet");
		}		
		
		// Resets all three buttons to hidden, unwired and grey, so only the branches below decide
		// what appears.
		for(int i = 0; i < mButtons.Length; i++)
		{
			mButtons[i].SetActive(false);
			mButtons[i].OnButtonClick.RemoveAllListeners();
			mButtons[i].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
		}
		// When viewing yourself, only Leave is offered.
		if(mData._ID == JAccount.Instance.AccountID)
		{
			mButtonTexts[0].text = CLanguageManager.LoadKey("_g_btnLeave");
			mButtons[0].OnButtonClick.AddListener(OnClickLeave);
			mButtons[0].SetActive(true);
			mButtons[0].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
		}		
		else
		{
			JGuild.MemberInfo targetInfo = JUserProfile.Instance.Guild.GetMember(mData._ID);
			if(targetInfo != null)
			{
				// Copies the role from the guild record onto the vcard before branching on
				// GuildRole.
				mData.ManualUpdateGuildRole(targetInfo.Role);
			}
			// Admin viewing a junior gets Admin, Senior and Kick. Senior viewing a junior gets
			// Kick. Admin viewing a senior gets Admin, Junior and Kick. Any other pair, including
			// an admin target, gets only Close.
			if(mData.GuildRole == "junior")
			{
				if(JUserProfile.Instance.Guild.MyInfo.Role == "admin")
				{
					mButtonTexts[0].text = CLanguageManager.LoadKey("_g_txtAdmin");
					mButtons[0].OnButtonClick.AddListener(OnClickAdmin);
					mButtons[0].SetActive(true);
					mButtons[0].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
					mButtonTexts[1].text = CLanguageManager.LoadKey("_g_txtSenior");
					mButtons[1].OnButtonClick.AddListener(OnClickSenior);
					mButtons[1].SetActive(true);
					mButtons[1].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
					mButtonTexts[2].text = CLanguageManager.LoadKey("_g_btnKick");
					mButtons[2].OnButtonClick.AddListener(OnClickKick);
					mButtons[2].SetActive(true);
					mButtons[2].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
				}
				else if(JUserProfile.Instance.Guild.MyInfo.Role == "senior")
				{
					mButtonTexts[0].text = CLanguageManager.LoadKey("_g_btnKick");
					mButtons[0].OnButtonClick.AddListener(OnClickKick);
					mButtons[0].SetActive(true);
					mButtons[0].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
				}
				else
				{
					mButtonTexts[0].text = CLanguageManager.LoadKey("_main_btnClose");
					mButtons[0].OnButtonClick.AddListener(OnClickClose);
					mButtons[0].SetActive(true);
					mButtons[0].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
				}
			}
			else if(mData.GuildRole == "senior")
			{
				if(JUserProfile.Instance.Guild.MyInfo.Role == "admin")
				{
					mButtonTexts[0].text = CLanguageManager.LoadKey("_g_txtAdmin");
					mButtons[0].OnButtonClick.AddListener(OnClickAdmin);
					mButtons[0].SetActive(true);
					mButtons[0].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
					mButtonTexts[1].text = CLanguageManager.LoadKey("_g_txtJunior");
					mButtons[1].OnButtonClick.AddListener(OnClickJunior);
					mButtons[1].SetActive(true);
					mButtons[1].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
					mButtonTexts[2].text = CLanguageManager.LoadKey("_g_btnKick");
					mButtons[2].OnButtonClick.AddListener(OnClickKick);
					mButtons[2].SetActive(true);
					mButtons[2].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
				}
				else
				{
					mButtonTexts[0].text = CLanguageManager.LoadKey("_main_btnClose");
					mButtons[0].OnButtonClick.AddListener(OnClickClose);
					mButtons[0].SetActive(true);
					mButtons[0].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
				}
			}
			else
			{
				mButtonTexts[0].text = CLanguageManager.LoadKey("_main_btnClose");
				mButtons[0].OnButtonClick.AddListener(OnClickClose);
				mButtons[0].SetActive(true);
				mButtons[0].SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
			}
		}
	}
}
