/*
 * Drives a guild war tab that shows either a registration view or a war report view under one root
 * object. OnVisible picks the view from the profile's war IDs, state and end time. The report path
 * may fetch battle info from the server, then queries member vcards, and only after that sets both
 * member counters to 1. OnUpdateUGUI then fills the own-guild board a few rows per frame, then the
 * enemy board, trims leftover pooled rows, and once both boards are done runs a countdown to the
 * war's end. OnInit looks up every UI reference the other methods use, so it has to run before
 * them.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using JCore;
using JClientV2;

public class CGuildWarReportPanel{
	/// <summary>
	/// Wraps a "Star" text found under the given object and moves the text's parent along a bar in
	/// proportion to a target; for example, length 1460, target 3 and total 10 give x = 3 / 10 *
	/// 1460 = 438.
	/// </summary>
	public class Checkpoint
	{
		Text mStar;

		public Checkpoint(GameObject obj)
		{
			mStar = CGameUtility.FindObject(obj, "Star").GetComponent<Text>();
		}

		public void SetTarget(int length, int target, int total)
		{
			mStar.text = target.ToString();

			Vector3 pos = Vector3.zero;
			pos.x = (float)(target) / (float)total * length;

			mStar.gameObject.transform.parent.localPosition = pos;
		}
	}

	CGuildWarPanel mParentPanel;
	GameObject mRoot;

	GameObject mRegistration;
	GameObject mWarReport;

	Text mCostGuildPoint;
	Text mCurrentGuildPoint;

	Text mMyGuild;
	Text mEnemyGuild;

	Text mTime;

	Text[] mCheckpoints;
	Image[] mCheckpointStars;
	Image mFill;

	CUGUIScrollView mMyBoard;
	CUGUIScrollView mEnemyBoard;

	CUGUIButton mRegister;
	CUGUIButton mRetreat;

	//--

	List<CUGUIGuildWarMyMember> mListMyMember = new List<CUGUIGuildWarMyMember>();
	List<CUGUIGuildWarEnemyMember> mListEnemyMember = new List<CUGUIGuildWarEnemyMember>();

	List<JUserVCard> mListVCard = new List<JUserVCard>();
	/// <summary>
	/// Set through the out parameter of QueryUserVCards and read in _OnQuerryMemberComplete, which
	/// builds one vcard for each of these IDs that appears in the response body.
	/// </summary>
	string[] mNewVCardIDs;

	//--

	int mCountMyMemberLoaded;
	/// <summary>
	/// For both counters, 0 means that board is idle, 1 starts incremental loading in OnUpdateUGUI,
	/// and the value minus one is the index of the next row to fill.
	/// </summary>
	int mCountEnemyMemberLoaded;

	//--

	 float mFillBoxSize = 1460f;
	 /// <summary>
	 /// Both sizes are replaced in OnInit by measured rect widths and then used by _LoadProgress to
	 /// place checkpoint markers along the fill bar.
	 /// </summary>
	 float mCheckPointSize = 100f;

	/// <summary>
	/// Paces the time-to-retreat text. _LoadProgress sets a zero countdown, and OnUpdateUGUI resets
	/// it to one second after each refresh.
	/// </summary>
	JTimer mTimer = new JTimer();

	int mVCardIndex;

	//--

	public CGuildWarReportPanel(CGuildWarPanel parentPanel, GameObject root)
	{
		mParentPanel = parentPanel;
		mRoot = root;
	}

	public CGuildWarPanel ParentPanel{
		get{ return mParentPanel; }
	}

	//	Executed automatically when initialize
	public void OnInit()
	{
		//	Setup Registration Panel
		mRegistration = CGameUtility.FindObjectChild(mRoot, "Registration");

		mCostGuildPoint = CGameUtility.FindObjectChild(mRegistration, "Cost").GetComponent<Text>();
		mCurrentGuildPoint = CGameUtility.FindObjectChild(mRegistration, "Amount").GetComponent<Text>();

		mRegister = CGameUtility.FindObjectChild(mRegistration, "Register").GetComponent<CUGUIButton>();

		//	Setup WarReport Panel
		mWarReport = CGameUtility.FindObjectChild(mRoot, "WarReport");

		mMyGuild = CGameUtility.FindObjectChild(mWarReport, "Team").GetComponent<Text>();
		mEnemyGuild = CGameUtility.FindObjectChild(mWarReport, "Enemy").GetComponent<Text>();

		mMyBoard = CGameUtility.FindObjectChild(mWarReport, "ScrollTeam").GetComponent<CUGUIScrollView>();
		mEnemyBoard = CGameUtility.FindObjectChild(mWarReport, "ScrollEnemy").GetComponent<CUGUIScrollView>();

		GameObject infoPanel = CGameUtility.FindObjectChild(mWarReport, "Info");
		mRetreat = CGameUtility.FindObjectChild(infoPanel, "Retreat").GetComponent<CUGUIButton>();

		GameObject starBar = CGameUtility.FindObjectChild(infoPanel, "StarBar");

		mTime = CGameUtility.FindObjectChild(starBar, "Time").GetComponent<Text>();

		mFill = CGameUtility.FindObjectChild(starBar, "Fill").GetComponent<Image>();

		// The width of the fill image is the full bar length that checkpoint positions are scaled
		// to.
		mFillBoxSize = mFill.gameObject.transform.gameObject.GetComponent<RectTransform>().rect.width;

		// There are exactly five checkpoint slots, found as children "Target_0" to "Target_4" of
		// the fill, and each stays hidden until _LoadProgress places it.
		mCheckpoints = new Text[5];
		mCheckpointStars = new Image[5];

		for(int i=0; i<mCheckpoints.Length; i++)
		{
			GameObject chkpntObj = CGameUtility.FindObjectChild(mFill.gameObject, "Target_"+i);

			chkpntObj.SetActive(false);

			mCheckpoints[i] = CGameUtility.FindObjectChild(chkpntObj, "Star").GetComponent<Text>();

			mCheckpointStars[i] = CGameUtility.FindObjectChild(mCheckpoints[i].gameObject, "Icon").GetComponent<Image>();
		}

		if(mCheckpoints[0] != null)
		{
			mCheckPointSize = mCheckpoints[0].transform.gameObject.GetComponent<RectTransform>().rect.width;
		}
	}

	//	Executed automatically when visible
	public void OnVisible()
	{
		// The report view is chosen when a war is already loaded, or when the guild's war record
		// has an ID, is not "idle" and its end time is still ahead of server time; otherwise
		// registration is shown.
		if(JUserProfile.Instance.GuildWar._ID != string.Empty || 
			(JUserProfile.Instance.Guild.War._ID != string.Empty && JUserProfile.Instance.Guild.War.State != "idle" && JTimeManager.GetServerTimeNow() < JUserProfile.Instance.Guild.War.EndTime)
		)
		{
			_LoadWarReportScene();
		}
		else
		{
			_LoadRegistrationScene();
		}
	}

	//	Executed automatically when invisible
	public void OnInvisible()
	{

	}

	//	Executed automatically on Update UGUI()
	//	Should be update local UGUI which need time action
	public void OnUpdateUGUI(float dt)
	{
		// Only one branch runs per frame. Both counters are set to 1 together, so the enemy board
		// starts loading only after the own board finishes and resets its counter to 0; the
		// countdown runs only once both are 0.
		if(mCountMyMemberLoaded > 0)
		{
			int count = JUserProfile.Instance.GuildWar.ListMyMember.Count;
			int mod = 4;
			// Rows per frame: 4 normally, 2 near the end. Example with count 10: counter 1 loads
			// rows 0-3, leaving the counter at 5; then 10-5=5 loads rows 4-7, leaving 9; then
			// 10-9=1 gives 2 steps, loading row 8 and then a step past the end, leaving 11.
			if(count - mCountMyMemberLoaded <= 4)
			{
				mod = 2;
			}

			JGuildWar.MyMemberInfo memberInfo = null;

			JUserVCard vcard = null;

			for(int i=0; i<mod; i++)
			{
				int index = mCountMyMemberLoaded - 1;
				// Steps past the last row fill nothing but still advance the counter, which pushes
				// it above count and triggers the cleanup below.
				if(index < count)
				{
					// Existing rows are reused by index, and a new pooled row is taken and added
					// to the board only when the list is shorter than the index.
					if(index >= mListMyMember.Count)
					{
						GameObject instance = CPoolerManager.Instance.UseUGUI("GuildWarMyMember");
						mMyBoard.AddItem(instance);

						mListMyMember.Add(instance.GetComponent<CUGUIGuildWarMyMember>());
					}

					CUGUIGuildWarMyMember board = mListMyMember[index];

					board.Init();

					memberInfo = JUserProfile.Instance.GuildWar.ListMyMember[index];
					if(memberInfo != null)
					{
						vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(memberInfo._ID);
					}

					board.SetData(memberInfo, vcard);

					board.Refresh();

					//--

					board.BG.OnButtonClick.RemoveAllListeners();
					// Clearing listeners first keeps a reused pooled row from firing the report
					// handler more than once per click.
					board.BG.OnButtonClick.AddListener(new UnityEngine.Events.UnityAction<UnityEngine.EventSystems.PointerEventData>(OnClickGuildPersonalReport));
				}

				mCountMyMemberLoaded++;
			}		

			// Rows left over from a longer earlier list are returned to the pool and removed from
			// the board; for example, 12 rows with a new count of 10 drop rows 10 and 11.
			if(mCountMyMemberLoaded > count)
			{
				mCountMyMemberLoaded = 0;

				for(int i=count; i<mListMyMember.Count; i++)
				{
					CPoolerManager.Instance.ReturnUGUI(mListMyMember[i].gameObject);
					mMyBoard.RemoveItem(mListMyMember[i].gameObject);
				}
				mListMyMember.RemoveRange(count, mListMyMember.Count - count);

				mMyBoard.Reposition(true);
				mMyBoard.MoveToStartInstance();
			}
		}
		else if(mCountEnemyMemberLoaded > 0)
		{
			int count = JUserProfile.Instance.GuildWar.ListEnemyMember.Count;
			int mod = 4;
			if(count - mCountEnemyMemberLoaded <= 4)
			{
				mod = 2;
			}

			JGuildWar.EnemyMemberInfo memberInfo = null;

			JUserVCard vcard = null;

			for(int i=0; i<mod; i++)
			{
				int index = mCountEnemyMemberLoaded - 1;
				if(index < count)
				{
					if(index >= mListEnemyMember.Count)
					{
						GameObject instance = CPoolerManager.Instance.UseUGUI("GuildWarEnemyMember");
						mEnemyBoard.AddItem(instance);

						mListEnemyMember.Add(instance.GetComponent<CUGUIGuildWarEnemyMember>());
					}

					CUGUIGuildWarEnemyMember board = mListEnemyMember[index];

					board.Init();

					memberInfo = JUserProfile.Instance.GuildWar.ListEnemyMember[index];
					if(memberInfo != null)
					{
						vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(memberInfo._ID);
					}

					board.SetData(memberInfo, vcard);

					board.Refresh();

					//--

					board.BG.OnButtonClick.RemoveAllListeners();
					board.BG.OnButtonClick.AddListener(new UnityEngine.Events.UnityAction<UnityEngine.EventSystems.PointerEventData>(OnClickGuildPersonalReport));

					board.Fight.OnButtonClick.RemoveAllListeners();
					// The Fight button of each enemy row opens the attack popup through
					// OnClickGuildWarAttack.
					board.Fight.OnButtonClick.AddListener(new UnityEngine.Events.UnityAction<UnityEngine.EventSystems.PointerEventData>(OnClickGuildWarAttack));
				}

				mCountEnemyMemberLoaded++;
			}

			if(mCountEnemyMemberLoaded > count)
			{
				mCountEnemyMemberLoaded = 0;

				for(int i=count; i<mListEnemyMember.Count; i++)
				{
					CPoolerManager.Instance.ReturnUGUI(mListEnemyMember[i].gameObject);
					mEnemyBoard.RemoveItem(mListEnemyMember[i].gameObject);
				}
				mListEnemyMember.RemoveRange(count, mListEnemyMember.Count - count);

				mEnemyBoard.Reposition(true);
				mEnemyBoard.MoveToStartInstance();

				// The loading popup stays up across both boards and is hidden only here, after
				// which a notice is shown if the player has no entry in this war.
				CUGUIManager.Instance.HideLoading();

				if(JUserProfile.Instance.GuildWar.MyInfo == null)
				{
					CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
					popup.SetContent(CLanguageManager.LoadKey("_g_titleGWNotParticipateIn"), CLanguageManager.LoadKey("_g_contentGWNotParticipateIn"), CLanguageManager.LoadKey("Close"));
				}
			}
		}
		else	//	Progress and time
		{
			// The countdown runs only while a war is loaded.
			if(JUserProfile.Instance.GuildWar._ID != string.Empty)
			{
				mTimer.Update(dt);

				if(mTimer.IsJustDone())
				{
					// The difference is divided by 1000 to get seconds, so server times are in
					// milliseconds; for example, 90500 ms left becomes 90 seconds.
					int seconds = (int)((JUserProfile.Instance.GuildWar.EndTime - JTimeManager.GetServerTimeNow()) / 1000);
					// When time is up, local war and match data are cleared and the parent panel
					// goes back, the same steps as a completed retreat.
					if(seconds <= 0)
					{
						JUserProfile.Instance.GuildWar.LoadMatch(null);
						JUserProfile.Instance.GuildWar.Clear();

						mParentPanel.OnClickBack(null);
					}
					else
					{
						mTime.text = CGameUtility.ConvertTime(seconds) + " " + CLanguageManager.LoadKey("_a2_txtToRetreat");

						mTimer.SetCountDown(1f);
					}
				}
			}
		}
	}

	//	Getter
	//	Registration part
	void OnClickGuildWarRegister(PointerEventData arg0)
	{
		_OnGuildWarRegister();
	}
	//	WarReport part
	void OnClickGuildWarRetreat(PointerEventData arg0)
	{
		CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup");
		popup.SetContent(CLanguageManager.LoadKey("_g_titleGWRetreatConfirm"), CLanguageManager.LoadKey("_g_contentGWRetreatConfirm"), CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
		// No closes the dialog without an action, and Yes continues to _OnClickRetreatYes.
		popup.SetAction(null, _OnClickRetreatYes);
	}

	void OnClickGuildPersonalReport(PointerEventData arg0)
	{
		// Both boards share this handler, so it looks for the row component on the parent of the
		// pressed object, tries the own-member type first and then the enemy type. A popup opens
		// only when the member data and vcard are present and the member has at least one match.
		CUGUIGuildWarMyMember myMember = arg0.pointerPress.transform.parent.gameObject.GetComponent<CUGUIGuildWarMyMember>();
		if(myMember != null && myMember.MemberData != null && myMember.VCardData != null)
		{
			if(JUserProfile.Instance.GuildWar.GetMyMemberMatchs(myMember.MemberData.Index).Count > 0)
			{
				CGuildWarPersonalReportPopup popup = (CGuildWarPersonalReportPopup)CUGUIManager.Instance.ShowPopup("GuildWarPersonalReportPopup");
				popup.SetData(myMember.MemberData, myMember.VCardData);
			}
		}
		else
		{
			CUGUIGuildWarEnemyMember enemyMember = arg0.pointerPress.transform.parent.gameObject.GetComponent<CUGUIGuildWarEnemyMember>();
			if(enemyMember != null && enemyMember.MemberData != null && enemyMember.VCardData != null && JUserProfile.Instance.GuildWar.GetEnemyMemberMatchs(enemyMember.MemberData.Index).Count > 0)
			{
				CGuildWarPersonalReportPopup popup = (CGuildWarPersonalReportPopup)CUGUIManager.Instance.ShowPopup("GuildWarPersonalReportPopup");
				popup.SetData(enemyMember.MemberData, enemyMember.VCardData);
			}
		}
	}

	void OnClickGuildWarAttack(PointerEventData arg0)
	{
		// The popup opens even if the vcard is null, which is unlike the personal report.
		CUGUIGuildWarEnemyMember enemyMember = arg0.pointerPress.transform.parent.gameObject.GetComponent<CUGUIGuildWarEnemyMember>();
		if(enemyMember != null && enemyMember.MemberData != null)
		{
			CGuildWarEnemyMemberPopup popup = (CGuildWarEnemyMemberPopup)CUGUIManager.Instance.ShowPopup("GuildWarEnemyMemberPopup");
			popup.SetData(enemyMember.MemberData, enemyMember.VCardData);
		}
	}

	void _OnClickRetreatYes()
	{
		// If any enemy member's Status is not "idle", a second confirmation is shown before
		// retreating; with no such member, or an empty list, the retreat is sent at once.
		int count = JUserProfile.Instance.GuildWar.ListEnemyMember.Count;
		for(int i=0; i<count; i++)
		{
			if(JUserProfile.Instance.GuildWar.ListEnemyMember[i].Status != "idle")
			{
				CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup");
				popup.SetContent(CLanguageManager.LoadKey("_g_titleGWExistedMatchConfirm"), CLanguageManager.LoadKey("_g_contentGWExistedMatchConfirm"), CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
				popup.SetAction(null, _OnGuildWarRetreat);
				return;
			}
		}

		_OnGuildWarRetreat();
	}

	//	Setter
	//	Registration part
	void _OnGuildWarRegister()
	{
		// Each request path shows the loading popup only if none is already shown.
		if(!CUGUIManager.Instance.IsShowLoading()){
			CUGUIManager.Instance.ShowPopup("LoadingPopup");
		}

		// The result is handled in _OnGuildWarRegisterComplete.
		JServerManager.Instance.GuildManager.GuildWarStart("564ecb158d0eeb3558ec2242", _OnGuildWarRegisterComplete);
	}
	//	WarReport part
	void _OnGuildWarRetreat()
	{
		if(!CUGUIManager.Instance.IsShowLoading()){
			CUGUIManager.Instance.ShowPopup("LoadingPopup");
		}

		JServerManager.Instance.GuildManager.GuildWarEnd(_OnGuildWarRetreatComplete);
	}

	void _OnGuildWarLoad()
	{
		if(!CUGUIManager.Instance.IsShowLoading()){
			CUGUIManager.Instance.ShowPopup("LoadingPopup");
		}
			
		//	GuildWarBattleInfo
		JServerManager.Instance.GuildManager.GuildWarBattleInfo(_OnGuildWarLoadComplete);
	}

	void _OnQuerryMembers()
	{
		if(!CUGUIManager.Instance.IsShowLoading()){
			CUGUIManager.Instance.ShowPopup("LoadingPopup");
		}

		mListVCard.Clear();

		// It passes the IDs of every war member. The completion callback uses mNewVCardIDs and
		// mListVCard to build the vcards and start board loading.
		JServerManager.Instance.VcardManager.QueryUserVCards(JUserProfile.Instance.GuildWar.GetAllMemberIDs(), mListVCard, out mNewVCardIDs, _OnQuerryMemberComplete);
	}

	void _OnGuildWarRegisterComplete(JResponse response)
	{
		CUGUIManager.Instance.HideLoading();

		// On failure only the loading popup is hidden, and the register button keeps its current
		// state.
		if(response == null || response.Error > 0)
		{
			return;
		}

		CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup");
		popup.SetContent(CLanguageManager.LoadKey("_g_titleGWRegisterSuccessful"), CLanguageManager.LoadKey("_g_contentGWRegisterSuccessful"), CLanguageManager.LoadKey("_main_btnClose"));

		// After a successful registration the button is greyed, disabled and loses its listener,
		// so further clicks do nothing.
		mRegister.gameObject.GetComponent<Image>().material = CUGUIAssetManager.Get2DGray();
		mRegister.SetEnable(false);
		mRegister.OnButtonClick.RemoveAllListeners();
	}

	void _OnGuildWarRetreatComplete(JResponse response)
	{
		CUGUIManager.Instance.HideLoading();

		if(response == null || response.Error > 0)
		{
			return;
		}

		JUserProfile.Instance.GuildWar.LoadMatch(null);
		JUserProfile.Instance.GuildWar.Clear();

		mParentPanel.OnClickBack(null);
	}

	void _OnGuildWarLoadComplete(JResponse response)
	{
		// Data sits at profile → m_Data → GWBattle and GWMatchData, and each level is optional. A
		// missing key leaves that part of the local war data unchanged.
		if(response != null && response.Error <= 0 )
		{
			Dictionary<string, object> body = response.DecodeDataAsDic();

			if(body.ContainsKey("profile"))
			{
				Dictionary<string, object> profile = (Dictionary<string, object>)body["profile"];

				if(profile.ContainsKey("m_Data"))
				{
					Dictionary<string, object> data = (Dictionary<string, object>)profile["m_Data"];

					if(data.ContainsKey("GWBattle"))
					{
						JUserProfile.Instance.GuildWar.LoadJSON((Dictionary<string, object>)data["GWBattle"]);
					}

					if(data.ContainsKey("GWMatchData"))
					{
						JUserProfile.Instance.GuildWar.LoadMatch((Dictionary<string, object>)data["GWMatchData"]);
					}
				}
			}

			// An unexpired match deadline switches the parent to the BattleField tab instead of
			// loading the report. An expired or missing match goes on to the member query.
			if(JUserProfile.Instance.GuildWar.MatchData != null)
			{
				if(JTimeManager.GetServerTimeNow() < JUserProfile.Instance.GuildWar.MatchData.Deadline)
				{
					CUGUIManager.Instance.HideLoading();
					mParentPanel.SetTab(CGuildWarPanel.ETab.BattleField, false);
				}
				else
				{
					_OnQuerryMembers();
				}
			}
			else
			{
				_OnQuerryMembers();
			}
		}
		else
		{
			// A failed battle-info request clears the local war and falls back to the registration
			// view.
			CUGUIManager.Instance.HideLoading();

			JUserProfile.Instance.GuildWar.Clear();

			_LoadRegistrationScene();
		}
	}

	void _OnQuerryMemberComplete(JResponse response)
	{
		if(response != null && response.Error <= 0)
		{
			Dictionary<string, object> body = response.DecodeDataAsDic();

			if(body != null)
			{
				// Vcards are rebuilt and board loading starts only when mNewVCardIDs is non-null.
				// IDs missing from the body or with null info are skipped, and base info and
				// progress are refreshed either way.
				if(mNewVCardIDs != null)
				{
					mListVCard.Clear();

					foreach(string id in mNewVCardIDs)
					{
						if(id != null && body.ContainsKey(id))
						{
							Dictionary<string, object> info = (Dictionary<string, object>)body[id];

							if(info != null)
							{
								mListVCard.Add(new JUserVCard(id, info));
							}
						}
					}

					JServerManager.Instance.VcardManager.CacheUserVCards(mListVCard);

					mCountMyMemberLoaded = 1;
					mCountEnemyMemberLoaded = 1;
					mVCardIndex = 0;
				}
			}
		}
		else
		{
			// On failure, loading still starts if mListVCard holds entries. Otherwise only the
			// loading popup is hidden and the boards stay unfilled.
			if(mListVCard.Count > 0)
			{
				mCountMyMemberLoaded = 1;
				mCountEnemyMemberLoaded = 1;
				mVCardIndex = 0;

				_LoadProgress();
			}
			else
			{
				CUGUIManager.Instance.HideLoading();
			}
			return;
		}

		_LoadBaseInfo();
		_LoadProgress();
	}



	//	Getter & Setter
	public void SetActive(bool isActive)
   	{
	   	// OnVisible runs before the root is activated, and OnInvisible runs only if the root was
	   	// active.
	   	if(isActive){

			OnVisible();
		}else{

			if(mRoot.activeSelf){

				OnInvisible();	
			}
		}

		mRoot.SetActive(isActive);
   	}

	public bool IsActive()
   	{
		return mRoot.activeSelf;
   	}

	/// <summary>
	/// The report is reloaded only while this panel is visible.
	/// </summary>
	public void GuildWarStarted()
	{
		if(IsActive())
		{
			_LoadWarReportScene();
		}
	}

	void _LoadRegistrationScene()
	{
		mRegistration.SetActive(true);
		mWarReport.SetActive(false);

		mCostGuildPoint.text = CLanguageManager.LoadKey("_g_txtGWCostPoint");
		mCurrentGuildPoint.text = CLanguageManager.LoadKey("_g_txtGWCurrentPoint");

		// The localized texts are used as string.Format templates for the registration cost and
		// the guild's current points.
		mCostGuildPoint.text = string.Format(mCostGuildPoint.text, CDataManager.Instance.GuildInfo.War.RegisterGuildPoint);
		mCurrentGuildPoint.text = string.Format(mCurrentGuildPoint.text, JUserProfile.Instance.Guild.GuildPoint);

		// Registration is enabled only for a non-"junior" role with enough guild points; for
		// example, cost 500 and 499 points leave the button greyed.
		if(JUserProfile.Instance.Guild.MyInfo.Role != "junior" && JUserProfile.Instance.Guild.GuildPoint >= CDataManager.Instance.GuildInfo.War.RegisterGuildPoint)
    	{
			Image image = mRegister.gameObject.GetComponent<Image>();
			image.material = null;

			mRegister.SetEnable(true);

			//--

			mRegister.OnButtonClick.RemoveAllListeners();
			mRegister.OnButtonClick.AddListener(new UnityEngine.Events.UnityAction<UnityEngine.EventSystems.PointerEventData>(OnClickGuildWarRegister));
		}
		else
		{
			Image image = mRegister.gameObject.GetComponent<Image>();
			image.material = CUGUIAssetManager.Get2DGray();

			mRegister.SetEnable(false);

			//--

			mRegister.OnButtonClick.RemoveAllListeners();
		}
	}

	void _LoadWarReportScene()
	{
		mRegistration.SetActive(false);
		mWarReport.SetActive(true);

		// A "junior" gets a disabled grey retreat button, and its listeners are not changed in
		// this branch.
		if(JUserProfile.Instance.Guild.MyInfo.Role == "junior")
    	{
			mRetreat.SetEnable(false);
			mRetreat.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
    	}
		else
		{
			mRetreat.SetEnable(true);
			mRetreat.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));

			//--

			mRetreat.OnButtonClick.RemoveAllListeners();
			mRetreat.OnButtonClick.AddListener(new UnityEngine.Events.UnityAction<UnityEngine.EventSystems.PointerEventData>(OnClickGuildWarRetreat));
		}

		// Battle info is fetched when no war is loaded or the loaded war differs from the guild's
		// war record. Otherwise the loaded data is shown right away and only the members are
		// queried again.
		if(JUserProfile.Instance.GuildWar._ID == string.Empty || JUserProfile.Instance.GuildWar._ID != JUserProfile.Instance.Guild.War._ID)
		{
			_OnGuildWarLoad();
		}
		else
		{
			_LoadBaseInfo();
			_LoadProgress();

			_OnQuerryMembers();
		}
	}

	void _LoadBaseInfo()
	{
		
		mMyGuild.text = JUserProfile.Instance.GuildWar.MyGuildName;
		mEnemyGuild.text = JUserProfile.Instance.GuildWar.EnemyGuildName;
	}

	void _LoadProgress()
	{
		// Total is a float so the checkpoint and fill ratios below use float division.
		float total = JUserProfile.Instance.GuildWar.TotalStar;
		int current = JUserProfile.Instance.GuildWar.CurrentStar;

		if(JUserProfile.Instance.GuildWar.Checkpoints != null)
		{
			int count = JUserProfile.Instance.GuildWar.Checkpoints.Length;
			// At most five checkpoints are shown, and any beyond the available slots are ignored.
			if(count > mCheckpoints.Length)
			{
				count = mCheckpoints.Length;
			}

			Vector3 pos = Vector3.zero;
			for(int i=0; i<count; i++)
			{
				// The marker is scaled to 99% of the bar and shifted left by half its width; for
				// example, checkpoint 3, total 10, width 1460 and marker 100 give 3/10*1460=438,
				// *0.99=433.62, −50=383.62.
				pos.x = ((float)(JUserProfile.Instance.GuildWar.Checkpoints[i]) / total * mFillBoxSize) * 0.99f - (mCheckPointSize * 0.5f);

				mCheckpoints[i].text = JUserProfile.Instance.GuildWar.Checkpoints[i].ToString();
				mCheckpoints[i].transform.parent.gameObject.GetComponent<RectTransform>().anchoredPosition3D = pos;
				mCheckpoints[i].transform.parent.gameObject.SetActive(true);

				// A checkpoint's star is grey while the current star count is below it and in
				// color once it is reached.
				if(current < JUserProfile.Instance.GuildWar.Checkpoints[i])
				{
					mCheckpointStars[i].material = CUGUIAssetManager.Get2DGray();
				}
				else
				{
					mCheckpointStars[i].material = null;
				}
			}

			// Slots past the number of checkpoints in use are hidden.
			for(int i=count; i<mCheckpoints.Length; i++)
			{
				mCheckpoints[i].transform.parent.gameObject.SetActive(false);
			}
		}
		else
		{
			for(int i=0; i<mCheckpoints.Length; i++)
			{
				mCheckpoints[i].transform.parent.gameObject.SetActive(false);
			}
		}

		// Fill is current over total, forced to 0 when total is 0; for example, 4 of 10 stars
		// gives 0.4.
		mFill.fillAmount = total == 0 ? 0 : (float)(JUserProfile.Instance.GuildWar.CurrentStar)/total;

		// A zero countdown lets the timer branch of OnUpdateUGUI refresh the time text at its next
		// check instead of after a full second.
		mTimer.SetCountDown(0f);
	}
}
