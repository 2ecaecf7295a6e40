/*
 * Runs the guild lobby screen: it binds UI children under a root object, shows guild info with a
 * daily guild point bar and up to five milestone markers, and fills a scrolling list of member
 * cards. SetActive shows or hides the screen, attaching or stripping button listeners. Refresh
 * either reloads the guild and then queries member vcards, or queries the vcards directly. The
 * query callbacks set mCountDataFilled to 1, and OnUpdateUGUI then fills two or three rows per
 * frame until the list is done and the loading overlay is hidden. Each row's right button comes
 * from comparing today's wish histories of the local user and that member.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CGuildLobbyPanel{

	#region Member
	CGuildPanel mParentPanel;
	GameObject mRoot;
	CUGUIScrollView mBoard;
	Text mName;
	Text mMember;
	Text mNotice;
	Image mGuildPointFill;
	RectTransform[] mGuildPointTargets;
	GameObject[] mGuildPointReachTargets;
	Text mGuildPoint;
	CUGUIButton mRefresh;
	CUGUIButton mChangeAvatar;
	CUGUIButton mChangeNotice;
	CUGUIButton mGuildPointDescription;
	/// <summary>
	/// Filled as an out parameter by QueryUserVCards; its ids are looked up, in order, in the
	/// response dictionary.
	/// </summary>
	string[] mMemberIDs;
	int[] mGuildPointMilestones;
	/// <summary>
	/// Cards to display. It is cleared before each query and handed to QueryUserVCards, so it may
	/// already hold entries when a query fails.
	/// </summary>
	List<JUserVCard> mListVCard = new List<JUserVCard>();
	List<JUserVCard> mListNewVCard = new List<JUserVCard>();
	/// <summary>
	/// Row components reused by index across refreshes. The list grows but never shrinks; rows
	/// beyond the current card count are deactivated instead.
	/// </summary>
	List<CUGUIGuildMember> mListGuildMember = new List<CUGUIGuildMember>();
	/// <summary>
	/// Full scale of the point bar in UI units; OnInit replaces this default with the Box width.
	/// </summary>
	private float mFillBoxSize = 720f;
	/// <summary>
	/// 0 means no fill is in progress; otherwise it is one more than the index of the next row to
	/// fill.
	/// </summary>
	private int mCountDataFilled;
	#endregion

	#region Init
	public CGuildLobbyPanel(CGuildPanel parentPanel, GameObject root){
		mParentPanel = parentPanel;
		mRoot = root;
	}
	
	public CGuildPanel ParentPanel{
		get{ return mParentPanel; }
	}

	/// <summary>
	/// Must run before the first SetActive or OnVisible, since every field used there is bound
	/// here. Exactly five Target_i markers are looked up, so _LoadInfo can place at most five point
	/// targets.
	/// </summary>
	public void OnInit(){
		mBoard = CGameUtility.FindObjectChild(mRoot, "Scroll").GetComponent<CUGUIScrollView>();
		GameObject info = CGameUtility.FindObjectChild(mRoot, "Info");
		mName = CGameUtility.FindObjectChild(info, "Name").GetComponent<Text>();
		mMember = CGameUtility.FindObjectChild(info, "Member").GetComponent<Text>();
		mNotice = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(info, "NoticeBox"), "Text").GetComponent<Text>();

		mChangeAvatar = CGameUtility.FindObjectChild(info, "Avatar").GetComponent<CUGUIButton>();
		mChangeNotice = CGameUtility.FindObjectChild(info, "Notice").GetComponent<CUGUIButton>();
		mRefresh = CGameUtility.FindObjectChild(info, "Refresh").GetComponent<CUGUIButton>();
		GameObject guildPoint = CGameUtility.FindObjectChild(info, "GuildPoint");
		mGuildPoint = CGameUtility.FindObjectChild(guildPoint, "Point").GetComponent<Text>();
		mGuildPointDescription = CGameUtility.FindObjectChild(guildPoint, "imgGuildPoint").GetComponent<CUGUIButton>();
		GameObject box = CGameUtility.FindObjectChild(guildPoint, "Box");
		// Milestone x positions are scaled against this width so they line up with the fill image.
		mFillBoxSize = box.GetComponent<RectTransform>().rect.width;
		mGuildPointFill = CGameUtility.FindObject(guildPoint, "Fill").GetComponent<Image>();
		mGuildPointTargets = new RectTransform[5];
		mGuildPointReachTargets = new GameObject[mGuildPointTargets.Length];
		for(int i = 0; i < mGuildPointTargets.Length; ++i)
		{
			mGuildPointTargets[i] = CGameUtility.FindObject(guildPoint, "Target_" + i).GetComponent<RectTransform>();
			mGuildPointReachTargets[i] = CGameUtility.FindObject(mGuildPointTargets[i].gameObject, "On");
		}
		mIsIgnoreRefresh = false;
	}
	
	/// <summary>
	/// Listeners are added on every show, so OnInvisible must strip them between shows or each
	/// click would fire its handler more than once.
	/// </summary>
	public void OnVisible(){
		mGuildPointDescription.OnButtonClick.AddListener(OnClickGuildPoint);
		mChangeNotice.OnButtonClick.AddListener(OnClickChangeNotice);
		mChangeAvatar.OnButtonClick.AddListener(OnClickChangeAvatar);
		mRefresh.OnButtonClick.AddListener(OnClickRefresh);
		
		_LoadInfo();
		// When guild data is stale, up to five locally known member cards are shown at once while
		// the full reload runs. Otherwise the members are requeried unless SetIgnoreRefresh(true)
		// asked to skip it.
		if(JGuildManager.IsNeedUpdate()){
			_LoadMemberWithOldData(5);
			Refresh(true);
		}else if(!mIsIgnoreRefresh){
			Refresh(false);
		}
		// The ignore flag covers only one show.
		mIsIgnoreRefresh = false;
	}

	public void OnInvisible(){
		mGuildPointDescription.OnButtonClick.RemoveAllListeners();
		mChangeNotice.OnButtonClick.RemoveAllListeners();
		mChangeAvatar.OnButtonClick.RemoveAllListeners();
		mRefresh.OnButtonClick.RemoveAllListeners();
	}
	
	/// <summary>
	/// Example with 10 cards: the counter starts at 1 and fills 3 rows (0–2) to reach 4, then 3
	/// more to reach 7. Since 10-7 is at most 3, it fills 2 rows to reach 9, then row 9 plus one
	/// skipped index to reach 11. As 11 exceeds 10, the list is finalized. With zero cards, the
	/// first frame skips both indices and finalizes at once, hiding every row.
	/// </summary>
	public void OnUpdateUGUI(){
		if(mCountDataFilled > 0){
			int countListVCard = mListVCard.Count;
			int countToFill = countListVCard - mCountDataFilled <= 3 ? 2 : 3;
			for(int i = 0; i < countToFill; ++i){
				int index = mCountDataFilled - 1;
				if(index < countListVCard){
					// A pooled row is created only when there are more cards than existing rows.
					if(index >= mListGuildMember.Count){//create new Entry.
						GameObject newObj = CPoolerManager.Instance.UseUGUI("GuildMember");
						mBoard.AddItem(newObj);
						mListGuildMember.Add(newObj.GetComponent<CUGUIGuildMember>());
					}
					CUGUIGuildMember member = mListGuildMember[index];
					member.Init();
					member.SetData(mListVCard[index]);
					// Rows are reused, so old handlers are removed before adding new ones to keep
					// clicks from stacking.
					member.ButtonBody.OnButtonClick.RemoveAllListeners();
					member.ButtonBody.OnButtonClick.AddListener(OnClickSetMember);
					member.ButtonLeft.OnButtonClick.RemoveAllListeners();
					member.ButtonLeft.gameObject.SetActive(false);
					_RefreshMember(member);
				}
				mCountDataFilled++;
			}
			
			// Finishing hides rows left over from a longer earlier list, re-lays out the scroll
			// view, scrolls to the top and hides the loading overlay.
			if(mCountDataFilled > countListVCard){
				mCountDataFilled = 0;
				for(int i = countListVCard; i < mListGuildMember.Count; ++i)
				{
					mListGuildMember[i].gameObject.SetActive(false);
				}
				mBoard.Reposition(true);
				mBoard.MoveToStartInstance();
				CUGUIManager.Instance.HideLoading();
			}
		}
	}
	#endregion

	#region Event Call Back
	private void OnClickGuildPoint(PointerEventData arg0){
		CUGUIManager.Instance.ShowPopup("GuildPointPopup", string.Empty);
	}

	private void OnClickChangeNotice(PointerEventData arg0){
		CUGUIManager.Instance.ShowPopup("GuildNoticePopup", string.Empty);
	}

	private void OnClickChangeAvatar(PointerEventData arg0){
		CChangeAvatarPopup popup = (CChangeAvatarPopup) CUGUIManager.Instance.ShowPopup("ChangeAvatarPopup", string.Empty);
		popup.SetType(CChangeAvatarPopup.EType.Guild);
	}

	/// <summary>
	/// During the tutorial the tutorial menu is loaded as well; in every case guild data is fully
	/// reloaded.
	/// </summary>
	private void OnClickRefresh(PointerEventData arg0){
		if(JUserProfile.Instance.IsTutorial()){
			CTutorialManager.Instance.LoadTutorialMenu(mParentPanel);
		}
		Refresh(true);
	}

 	private void OnClickSetMember(PointerEventData arg0){
		// Expects the card component on the pressed object itself; presses on anything else are
		// ignored.
		CUGUIGuildMember board = arg0.pointerPress.GetComponent<CUGUIGuildMember>();
		if(board != null && board.VCardData != null){
			CGuildMemberDetailPopup popup = (CGuildMemberDetailPopup)CUGUIManager.Instance.ShowPopup("GuildMemberDetailPopup", string.Empty);
			popup.SetData(this, board.VCardData);
		}
	}
	
	private void OnClickWish(PointerEventData arg0){
		// The wish button is a child of the card, so the card is read from its parent.
		CUGUIGuildMember guildMemberBody = arg0.pointerPress.transform.parent.gameObject.GetComponent<CUGUIGuildMember>();
		if(guildMemberBody != null && guildMemberBody.GuildMemberData != null){
			CGuildPackWishReplyPopup popup = (CGuildPackWishReplyPopup)CUGUIManager.Instance.ShowPopup("GuildPackWishReplyPopup", string.Empty);
			popup.SetInfo("wish", guildMemberBody.GuildMemberData._ID);
		}
	}
	
	/// <summary>
	/// The partner reward is looked up by the level at which the user was wished today. If no wish
	/// info matches, the popup shows an empty JReward, and confirming it calls the server through
	/// _OnGuildReceiveWish.
	/// </summary>
	private void OnClickReceive(PointerEventData arg0){
		JReward reward = new JReward();
		JGuildInfo.WishInfo wishInfo = CDataManager.Instance.GuildInfo.GetWishInfo(JUserProfile.Instance.Guild.MyInfo.GetTodayHistory().WasWishedByLevel);
		if(wishInfo != null){
			reward.Gold = wishInfo.PartnerRewardGold;
			reward.Diamond = wishInfo.PartnerRewardDiamond;
		}
		CRewardPopup popupObject = (CRewardPopup) CUGUIManager.Instance.ShowPopup("RewardPopup", string.Empty);
		popupObject.SetDescription("_g_txtReceiveReward");
		popupObject.SetReward(reward);
		popupObject.SetButton("N_BTT_yellow_a", "_main_btnConfirm", true);
		popupObject.SetAction(_OnClickReceiveConfirm);
	}
	
	private void OnClickReply(PointerEventData arg0){
		CGuildPackWishReplyPopup popup = (CGuildPackWishReplyPopup)CUGUIManager.Instance.ShowPopup("GuildPackWishReplyPopup", string.Empty);
		popup.SetInfo("reply", string.Empty);
	}

	private void _OnClickReceiveConfirm(){
		_OnGuildReceiveWish();
	}
	#endregion
	
	#region Guild Callback
	/// <summary>
	/// First step of the full reload chain: GetGuild, then _OnGuildLoadComplete, then
	/// _OnQuerryMembers, then _OnQuerryMemberComplete. A loading popup opens only if none is
	/// already shown.
	/// </summary>
	private void _OnGuildLoad(){
		if(!CUGUIManager.Instance.IsShowLoading())
			CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		JServerManager.Instance.GuildManager.GetGuild(_OnGuildLoadComplete);
	}
	
	private void _OnQuerryMembers(){
		if(!CUGUIManager.Instance.IsShowLoading())
			CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		mListVCard.Clear();
		JServerManager.Instance.VcardManager.QueryUserVCards(JUserProfile.Instance.Guild.GetMemberIDs(), mListVCard, out mMemberIDs, _OnQuerryMemberComplete);
	}

	private void _OnGuildReceiveWish(){
		CUGUIManager.Instance.ShowLoading();
		JServerManager.Instance.GuildManager.RecieveWish(_OnGuildReceiveWishComplete);
	}
	#endregion
	
	#region CallBack
	/// <summary>
	/// A null response just hides loading. A server error also leaves the lobby through the
	/// parent's back action.
	/// </summary>
	private void _OnGuildLoadComplete(JClientV2.JResponse response){
		if(response == null){
			CUGUIManager.Instance.HideLoading();
			return;
		}
		
		if(response.Error > 0){
			CUGUIManager.Instance.HideLoading();
			mParentPanel.OnClickBack(null);
			return;
		}
		_OnQuerryMembers();
	}
	
	private void _OnQuerryMemberComplete(JClientV2.JResponse response){
		// On failure, cards that were already placed in mListVCard are still rendered; with none,
		// loading is hidden here, because OnUpdateUGUI will not run a fill.
		if(response == null || response.Error > 0 ){
			if(mListVCard.Count > 0){
				mCountDataFilled = 1;
			}else{
				CUGUIManager.Instance.HideLoading();
			}
			_LoadInfo();
			return;
		}
		Dictionary<string, object> dictionary = response.DecodeDataAsDic();

		// A card is built only for an id that is non-null and present with non-null data. The new
		// cards are cached and appended, then the fill is started.
		if(dictionary != null && mMemberIDs != null){
			mListNewVCard.Clear();
			for (int i = 0; i < mMemberIDs.Length; i++) {
				string id = mMemberIDs[i];
				if (id == null)
					continue;
				if (!dictionary.ContainsKey (id))
					continue;
				if(dictionary [id] == null)
					continue;
				mListNewVCard.Add (new JUserVCard (id, (Dictionary<string, object>)dictionary [id]));
			}
			JServerManager.Instance.VcardManager.CacheUserVCards(mListNewVCard);
			mListVCard.AddRange(mListNewVCard);
			mCountDataFilled = 1;
		}
		_LoadInfo();
	}

	/// <summary>
	/// All popups are closed first. A failure triggers a full guild reload; a success requeries
	/// members and opens the reply popup.
	/// </summary>
	private void _OnGuildReceiveWishComplete(JClientV2.JResponse response){
		CUGUIManager.Instance.HideAllPopup();
		CUGUIManager.Instance.HideLoading();
		if(response == null || response.Error > 0){
			Refresh(true);
		}else{
			Refresh(false);
			CGuildPackWishReplyPopup popup = (CGuildPackWishReplyPopup)CUGUIManager.Instance.ShowPopup("GuildPackWishReplyPopup", string.Empty);
			popup.SetInfo("reply", string.Empty);
		}
	}
	#endregion
	
	#region Public Callback
	public void SetActive(bool isActive){
		if(isActive){
			OnVisible();
		}else if (mRoot.activeSelf){
			OnInvisible();
		}
		mRoot.SetActive(isActive);
	}
	
	public bool IsActive(){
		return mRoot.activeSelf;
	}

	private bool mIsIgnoreRefresh;
	public void SetIgnoreRefresh(bool isIgnore){
		mIsIgnoreRefresh = isIgnore;
	}

	/// <summary>
	/// A full reload also flags the history panel to refresh.
	/// </summary>
	public void Refresh(bool isReloadGuildData = false){
		if(isReloadGuildData){
			mParentPanel.HistoryPanel.SetRefresh(true);
			_OnGuildLoad();
		}else{
			_OnQuerryMembers();
		}
	}
	
	/// <summary>
	/// Updates only the notice text from the profile, leaving the rest of the info untouched.
	/// </summary>
	public void RedreshNotice(){
		mNotice.text = JUserProfile.Instance.Guild.Notice;
	}
	#endregion
	
	#region Load
	/// <summary>
	/// The avatar button is enabled only for the "admin" role. Example for the point bar: MaxMember
	/// 30 and MemberMaxPointPerDay 100 give a maximum of 3000. 1500 points today gives a fill of
	/// 0.5, and a 600 target on a 720-wide box is placed at x = 600/3000*720 = 144. Its "On" child
	/// shows once today's points reach 600.
	/// </summary>
	private void _LoadInfo(){
		mName.text = JUserProfile.Instance.Guild.Name;
		mChangeAvatar.SetEnable(JUserProfile.Instance.Guild.MyInfo.Role == "admin");
		mChangeAvatar.SetImage(JUserProfile.Instance.Guild.AvatarInfo.Image);
		mMember.text = CLanguageManager.LoadKey("_g_txtMember")+": "+JUserProfile.Instance.Guild.CountMember + "/" + CDataManager.Instance.GuildInfo.Base.MaxMember;

		mNotice.text = JUserProfile.Instance.Guild.Notice;

		int maxMemberPoint = CDataManager.Instance.GuildInfo.Base.MaxMember * CDataManager.Instance.GuildInfo.Base.MemberMaxPointPerDay;
		int[] pointTargets = CDataManager.Instance.GuildInfo.GetGuildPointTargets();
		mGuildPoint.text = JUserProfile.Instance.Guild.GuildPointToday + "/" + maxMemberPoint;
		mGuildPointFill.fillAmount = (float)JUserProfile.Instance.Guild.GuildPointToday / (float)maxMemberPoint;
		Vector3 pointTargetPosition = Vector3.zero;
		for (int i = 0; i < pointTargets.Length; i++) {
			pointTargetPosition.x = ((float)pointTargets[i] / (float)maxMemberPoint) * mFillBoxSize;
			mGuildPointTargets[i].anchoredPosition3D = pointTargetPosition;
			mGuildPointTargets[i].gameObject.SetActive(true);
			mGuildPointReachTargets[i].SetActive(JUserProfile.Instance.Guild.GuildPointToday >= pointTargets[i]);
		}
		// Markers without a matching target are hidden.
		for (int i = pointTargets.Length; i < mGuildPointTargets.Length; i++) {
			mGuildPointTargets[i].gameObject.SetActive(false);
		}
		mChangeNotice.gameObject.SetActive(JUserProfile.Instance.Guild.MyInfo.Role == "admin" 
		                                   || JUserProfile.Instance.Guild.MyInfo.Role == "senior");
	}
	
	/// <summary>
	/// Quantity is capped at the member count, and only vcards already known locally are fetched,
	/// with no server call. Both side buttons are hidden. The rows join mListGuildMember, so a
	/// later fill reuses them by index.
	/// </summary>
	private void _LoadMemberWithOldData(int quantity){
		if(quantity > JUserProfile.Instance.Guild.ListMember.Count)
			quantity = JUserProfile.Instance.Guild.ListMember.Count;
		List<JUserVCard> listVCard = new List<JUserVCard>();
		if(JUserProfile.Instance.Guild._ID != string.Empty){
			List<string> list_IDs = new List<string>();
			for(int i = 0; i < quantity; ++i)
				list_IDs.Add(JUserProfile.Instance.Guild.ListMember[i]._ID);
			
			JServerManager.Instance.VcardManager.GetExistedUserVCards(list_IDs.ToArray(), listVCard);
		}
		
		// The count becomes the number of cards actually returned. The loop stops at the first
		// null card, leaving any later ones unshown.
		quantity = listVCard.Count;
		for(int i = 0; i < quantity; ++i){
			if(listVCard[i] == null)
				return;
			GameObject newObj = CPoolerManager.Instance.UseUGUI("GuildMember");
			CUGUIGuildMember board = newObj.GetComponent<CUGUIGuildMember>();
			if(board == null){
				board = newObj.AddComponent<CUGUIGuildMember>();
			}
			board.Init();
			board.ButtonLeft.gameObject.SetActive(false);
			board.ButtonRight.gameObject.SetActive(false);
			board.SetData(listVCard[i]);
			board.Refresh();
			mBoard.AddItem(newObj);
			mListGuildMember.Add(board);
		}
	}
	
	/// <summary>
	/// Chooses the right-hand button from today's histories. With no own history, or on the user's
	/// own row, the button is hidden. If the member wished the user, it offers Receive, then Reply
	/// while replies remain; otherwise it shows a disabled Reply. If the member has no history or
	/// no one wished them, it offers Wish while the user has wishes left and has not yet wished. It
	/// shows a disabled Wish if the user already wished this member, and hides the button
	/// otherwise. The order of these checks matters.
	/// </summary>
	private void _RefreshMember(CUGUIGuildMember member){
		member.ButtonRight.OnButtonClick.RemoveAllListeners();
		
		JGuild.MemberInfo thisGuildMember = JUserProfile.Instance.Guild.MyInfo;
		JGuild.MemberInfo anotherGuildMember = member.GuildMemberData;
		if(anotherGuildMember != null){
			bool isShow = true;
			bool isEnable = true;
			bool isReceived = false;
			JGuild.MemberHistory thisHistory = thisGuildMember.GetTodayHistory();
			JGuild.MemberHistory anotherHistory = anotherGuildMember.GetTodayHistory();
			if(thisHistory == null){
				isShow = false;
				isEnable = false;
			}else if(anotherGuildMember.IsMe()){
				isShow = false;
				isEnable = false;
			}else if(anotherHistory == null){
				if(thisHistory.WishUserID == string.Empty && JUserProfile.Instance.GuildWish > 0){
					member.SetButtonRightName(CLanguageManager.LoadKey("_g_btnWish"));
					member.ButtonRight.OnButtonClick.AddListener(OnClickWish);
				}else if(thisHistory.WishUserID != string.Empty && thisHistory.WishUserID == anotherGuildMember._ID){
					member.SetButtonRightName(CLanguageManager.LoadKey("_g_btnWish"));
					isEnable = false;
				}else{//have wish different user
					isShow = false;
				}
			}else if(anotherHistory.WasWishedByUserID == string.Empty && anotherHistory.WishUserID == string.Empty){
				if(thisHistory.WishUserID == string.Empty && JUserProfile.Instance.GuildWish > 0){
					member.SetButtonRightName(CLanguageManager.LoadKey("_g_btnWish"));
					member.ButtonRight.OnButtonClick.AddListener(OnClickWish);
				}else if(thisHistory.WishUserID != string.Empty && thisHistory.WishUserID == anotherGuildMember._ID){
					member.SetButtonRightName(CLanguageManager.LoadKey("_g_btnWish"));
					isEnable = false;
				}else{//have wish different user
					isShow = false;
				}
			}else if(anotherHistory.WishUserID != string.Empty && anotherHistory.WishUserID == thisGuildMember._ID){
				if(!thisHistory.IsReceived){
					member.SetButtonRightName(CLanguageManager.LoadKey("_g_btnReceive"));
					member.ButtonRight.OnButtonClick.AddListener(OnClickReceive);
					isReceived = true;
				}else if(!thisHistory.IsReplied && JUserProfile.Instance.GuildReply > 0){
					member.SetButtonRightName(CLanguageManager.LoadKey("_g_btnReply"));
					member.ButtonRight.OnButtonClick.AddListener(OnClickReply);
					isReceived = true;
				}else if(thisHistory.IsReplied && thisHistory.WasWishedByUserID == anotherGuildMember._ID){
					member.SetButtonRightName(CLanguageManager.LoadKey("_g_btnReply"));
					isEnable = false;
				}else{
					member.SetButtonRightName(CLanguageManager.LoadKey("_g_btnReply"));
					isEnable = false;
				}
			}else if(anotherHistory.WasWishedByUserID == string.Empty){
				if(thisHistory.WishUserID == string.Empty && JUserProfile.Instance.GuildWish > 0){
					member.SetButtonRightName(CLanguageManager.LoadKey("_g_btnWish"));
					member.ButtonRight.OnButtonClick.AddListener(OnClickWish);
				}else if(thisHistory.WishUserID != string.Empty && thisHistory.WishUserID == anotherGuildMember._ID){
					member.SetButtonRightName(CLanguageManager.LoadKey("_g_btnWish"));
					isEnable = false;
				}else{//have wish different user
					isShow = false;
				}
			}else if(thisHistory.WishUserID == anotherGuildMember._ID && JUserProfile.Instance.GuildWish == 0){
				member.SetButtonRightName(CLanguageManager.LoadKey("_g_btnWish"));
				isEnable = false;
			}else{//sender is not wish this user, or your wish out of turn.
				isShow = false;
			}
			
			member.SetButtonRightEnable(isEnable, isReceived);
			member.ButtonRight.gameObject.SetActive(isShow);
			member.Refresh();
		}
	}
	#endregion
}
