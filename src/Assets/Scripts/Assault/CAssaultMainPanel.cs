/*
 * Drives the arena main screen. It shows the player's league, rank, defense power, ticket count
 * and defense map, lists matched opponents, and counts down the ticket cooldown. The owning
 * CAssaultPanel builds it, calls OnInit to cache UI references, then toggles it with SetActive,
 * which rebinds buttons and can also send server actions. Every server round trip ends in
 * _OnAssaultMatchingComplete. That method walks the response dictionary, stores league data on
 * JUserProfile, refreshes the user and enemy views, then compares against CUserCache to show
 * league-end or beaten popups. mWaitingTime is shared between the per-frame cooldown poll and the
 * enemy-info click gate.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using JCore;
using JClientV2;
using MOBA;

/// <summary>
/// Has no base type, so the cooldown display advances only when the owner calls OnUpdateUGUI with
/// the frame time.
/// </summary>
public class CAssaultMainPanel
{
	private CAssaultPanel mParentPanel;
	private GameObject mRoot;
    private Text mLeague;
    private Text mRank;
    private Text mPower;
    private Text mTicket;
    private Text mTicketInButton;
    private Image mLeagueIcon;
	private CUGUIButton mClearCooldown;
	private CUGUIButton mUpgrade;
	private CUGUIButton mRefresh;
	private GameObject[] mDefenseMaps;
	private CUGUIButtonBasic[] mDefenseNodes;
	private CUGUIButtonAssaultEnemy[] mEnemies;
	
	private bool mIsInit;
	/// <summary>
	/// Seconds accumulated toward the next cooldown poll; -1 means no cooldown is running. Any
	/// value of 0 or more also blocks opening enemy info in OnClickViewEnemyInfo.
	/// </summary>
	private float mWaitingTime = -1;
    /// <summary>
    /// Mirrors whether the clear-cooldown button is shown, so SetActive on it is called only when
    /// that state flips.
    /// </summary>
    private bool mIsActiveClearCooldown;

	/// <summary>
	/// Parsed opponents from the last matching response; may hold more entries than there are enemy
	/// buttons.
	/// </summary>
	private List<JAssaultEnemyInfo> mListEnemyInfo = new List<JAssaultEnemyInfo>();
	
	public CAssaultMainPanel(CAssaultPanel parentPanel, GameObject root)
	{
		mParentPanel = parentPanel;
		mRoot = root;
	}
	
	public void OnInit()
	{
		GameObject user = CGameUtility.FindObjectChild(mRoot, "User");
		GameObject userInfo = CGameUtility.FindObjectChild(user, "Info");
        mRank = CGameUtility.FindObjectChild(userInfo, "Rank").GetComponent<Text>();
        mPower = CGameUtility.FindObjectChild(userInfo, "Power").GetComponent<Text>();
        mTicket = CGameUtility.FindObjectChild(userInfo, "Ticket").GetComponent<Text>();
        mLeague = CGameUtility.FindObjectChild(userInfo, "League").GetComponent<Text>();
        mLeagueIcon = CGameUtility.FindObjectChild(userInfo, "LeagueIcon").GetComponent<Image>();
        mClearCooldown = CGameUtility.FindObjectChild(userInfo, "ClearCooldown").GetComponent<CUGUIButton>();
        mTicketInButton = CGameUtility.FindObjectChild(mClearCooldown.gameObject, "Amount").GetComponent<Text>();
		
		GameObject levels = CGameUtility.FindObjectChild(user, "Levels");
		// Maps are looked up by child names "1" to n, where n is the child count, so index i holds
		// the map for defense level i + 1; all start hidden.
		mDefenseMaps = new GameObject[levels.transform.childCount];
		for(int i = 0; i < mDefenseMaps.Length; ++i)
		{
			mDefenseMaps[i] = CGameUtility.FindObjectChild(levels, (i + 1).ToString());
			mDefenseMaps[i].SetActive(false);
		}
		
		mUpgrade = CGameUtility.FindObjectChild(user, "Upgrade").GetComponent<CUGUIButton>();
		
		GameObject enemy = CGameUtility.FindObjectChild(mRoot, "Enemy");
		GameObject enemies = CGameUtility.FindObjectChild(enemy, "Enemies");
		// Enemy slots are named "0" to n-1, unlike the one-based defense maps, and each stays
		// hidden until _LoadEnemyInfo fills it.
		mEnemies = new CUGUIButtonAssaultEnemy[enemies.transform.childCount];
		for(int i = 0; i < mEnemies.Length; ++i)
		{
			mEnemies[i] = CGameUtility.FindObjectChild(enemies, i.ToString()).GetComponent<CUGUIButtonAssaultEnemy>();
			mEnemies[i].gameObject.SetActive(false);
			mEnemies[i].Init();
		}
		
		mRefresh = CGameUtility.FindObjectChild(enemy, "Refresh").GetComponent<CUGUIButton>();
	}
	
	public void OnVisible()
	{
		// Clearing listeners before each AddListener keeps repeated OnVisible calls from stacking
		// duplicate handlers.
		mUpgrade.OnButtonClick.RemoveAllListeners();
		mUpgrade.OnButtonClick.AddListener(OnClickUpgrade);
		
		mRefresh.OnButtonClick.RemoveAllListeners();
		mRefresh.OnButtonClick.AddListener(OnClickRefresh);
        mClearCooldown.OnButtonClick.RemoveAllListeners();
        mClearCooldown.OnButtonClick.AddListener(OnClickTicketButton);
		
		//Tab
		mParentPanel.SetActiveTab(true);
		
        // User info is drawn from cached profile data first; only when SetActive passed isInit
        // does _OnAssaultInit also fetch fresh data from the server.
        _LoadUserInfo();
		if(mIsInit)
		{
			_OnAssaultInit();
		}
	}
	
	public void OnInvisible()
	{
		mUpgrade.OnButtonClick.RemoveAllListeners();
		mRefresh.OnButtonClick.RemoveAllListeners();
	    mClearCooldown.OnButtonClick.RemoveAllListeners();
	}
	
	public void OnUpdateUGUI(float dt)
	{
		// Runs only while a ticket cooldown is pending, polling once per accumulated second.
		// Starting at 1 with dt 0.016, the value reaches 1.016, drops to 0.016, and the remaining
		// time is read at once.
		if(mWaitingTime >= 0)
		{
			mWaitingTime += dt;
			if(mWaitingTime >= 1)
			{
				mWaitingTime -= 1;
                long timeLeft = JUserProfile.Instance.CurrencyBlock.GetRemainingTimeMs("ArenaTicket");
                // While time remains, the button shows the countdown and ticket count. Once it
                // reaches zero, the button hides, polling stops at -1 and the plain ticket count
                // returns.
                if (timeLeft > 0)
                {
                    if (!mIsActiveClearCooldown)
                    {
                        mIsActiveClearCooldown = true;
                        mClearCooldown.gameObject.SetActive(mIsActiveClearCooldown);
                    }
                    mTicketInButton.text = "(" + JTextHelper.FormatDisplayTime(System.TimeSpan.FromMilliseconds(timeLeft), true) + ") " + JUserProfile.Instance.AssaultTicket;
                }
                else
                {
                    if (mIsActiveClearCooldown)
                    {
                        mIsActiveClearCooldown = false;
                        mClearCooldown.gameObject.SetActive(mIsActiveClearCooldown);
                    }
                    mWaitingTime = -1;
				    mTicket.text = JUserProfile.Instance.AssaultTicket.ToString();
                }
			}
		}
	}
	
	//----------------------------------------------------------------------
	
	public void OnClickUpgrade(PointerEventData arg0)
	{
		mParentPanel.MainPanel.SetActive(false);
		mParentPanel.UpgradePanel.SetActive(true);
		
		mParentPanel.EnemyInfoPanel.SetActive(false);
		mParentPanel.BattleFieldPanel.SetActive(false);
	}
	
	public void OnClickRefresh(PointerEventData arg0)
	{
		// Only a rank number above 3 re-rolls opponents; ranks 0 to 3 make the click do nothing.
		if(JUserProfile.Instance.Assault.Rank > 3)
		{
			_OnAssaultMatching();
		}
	}

    private void OnClickTicketButton(PointerEventData arg0)
    {
        // Asks the server to reset the "ArenaTicket" currency block and shows a loading popup,
        // which OnResetCurrencyBlockComplete hides.
        var onlineAction = new JOnlineAction();
        onlineAction.Action = EOnlineAction.ResetCurrencyBlock;
        onlineAction.Data["name"] = "ArenaTicket";
        JAccount.Instance.AddOnlineAction(onlineAction);
        JAccount.Instance.FlushAction(OnResetCurrencyBlockComplete);

        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
    }

    private void OnResetCurrencyBlockComplete(bool res)
    {
        // Hides the loading popup in every case; only a failed flush shows the generic
        // server-error dialog.
        CUGUIManager.Instance.HideLoading();

        if (!res)
        {
            string content = JAccount.Instance.LastFlushActionResponse.ErrorMessage;
            CDialog0ButtonPopup p = CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup") as CDialog0ButtonPopup;
            p.SetContent(CLanguageManager.LoadKey("_main_txtErrorServer"));
        }
    }

	public void OnClickViewEnemyInfo(PointerEventData arg0)
	{
		// A running cooldown (mWaitingTime at or above 0) blocks viewing opponents and explains
		// the wait instead.
		if(mWaitingTime >= 0)
		{
			CDialog1ButtonPopup p = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup") as CDialog1ButtonPopup;
			p.SetContent(CLanguageManager.LoadKey("_a2_titleWaitingTime"), 
						 CLanguageManager.LoadKey("_a2_contentWaitingTime"), 
		    		     CLanguageManager.LoadKey("Close"));
		}
		else
		{
			// The pressed object's CUGUIButtonAssaultEnemy carries the opponent data set by
			// _LoadEnemyInfo; a button without info is ignored.
			CUGUIButtonAssaultEnemy button = arg0.pointerPress.gameObject.GetComponent<CUGUIButtonAssaultEnemy>();
			
			if(button != null && button.Info != null)
			{
				mParentPanel.EnemyInfoPanel.SetInfo(button.Info);
				mParentPanel.EnemyInfoPanel.SetActive(true);
			}
		}
	}
	
	private void OnClickViewDefenseTeam(PointerEventData arg0)
	{
		CAssaultMyNodePopup p = CUGUIManager.Instance.ShowPopupOnTop("AssaultMyNodePopup") as CAssaultMyNodePopup;
		// The node button's GameObject name is passed to LoadData as the node key.
		p.LoadData(arg0.pointerPress.gameObject.name);
	}

	//----------------------------------------------------------------------

	private void _OnAssaultInit()
	{
		// Queues arena init and opponent search into one flush, in that order, so both results
		// return in a single response handled by _OnAssaultMatchingComplete.
		JLog.Log(JLogLevel.FunctionCall, "_OnAssaultInit");
		
		CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		
		var initAction = new JOnlineAction();
		initAction.Action = EOnlineAction.NewArenaInit;
		JAccount.Instance.AddOnlineAction(initAction);
		
		var findAction = new JOnlineAction();
		findAction.Action = EOnlineAction.NewArenaFindOpponents;
		JAccount.Instance.AddOnlineAction(findAction);
		
		JAccount.Instance.FlushAction(_OnAssaultMatchingComplete);
	}
	
	private void _OnAssaultMatching()
	{
		JLog.Log(JLogLevel.FunctionCall, "_OnAssaultMatching");
		
		CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		
		var action = new JOnlineAction();
		action.Action = EOnlineAction.NewArenaFindOpponents;
		JAccount.Instance.AddOnlineAction(action);
		
		JAccount.Instance.FlushAction(_OnAssaultMatchingComplete);
	}

	private void _OnAssaultMatchingComplete(bool isSuccessful)
	{
		// Each failure stage hides the loading popup before returning, so the screen is not left
		// blocked. The data sits under profile, then m_Data, then _MatchingArenaV2, and a missing
		// level ends processing silently.
		JLog.Log(JLogLevel.FunctionCall, "_OnAssaultMatchingComplete");
		
		if(isSuccessful == false)
		{
			CUGUIManager.Instance.HideLoading();
			CDialog0ButtonPopup errorPopup = CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup") as CDialog0ButtonPopup;
			errorPopup.SetContent(CLanguageManager.LoadKey("_main_txtErrorServer"));
			return;
		}
		
		JResponse response = JAccount.Instance.LastFlushActionResponse;
		if(response == null)
		{
			CUGUIManager.Instance.HideLoading();
			return;
		}
		
		if(response.IsSuccess() == false)
		{
			CUGUIManager.Instance.HideLoading();
			CDialog1ButtonPopup p = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup") as CDialog1ButtonPopup;
			p.SetContent("Error", response.ErrorMessage, "Ok");
			return;
		}
		
		var dic = response.DecodeDataAsDic();
		if(dic == null || dic.ContainsKey("profile") == false)
		{
			CUGUIManager.Instance.HideLoading();
			return;
		}
		
		dic = dic["profile"] as Dictionary<string, object>;
		if(dic == null || dic.ContainsKey("m_Data") == false)
		{
			CUGUIManager.Instance.HideLoading();
			return;
		}
		
		dic = dic["m_Data"] as Dictionary<string, object>;
		if(dic == null || dic.ContainsKey("_MatchingArenaV2") == false)
		{
			CUGUIManager.Instance.HideLoading();
			return;
		}

		dic = dic["_MatchingArenaV2"] as Dictionary<string, object>;
        if (dic.ContainsKey("myLeague"))
        {
            // Only the text before the first '@' is parsed as the league ID.
            JUserProfile.Instance.Assault.SetLeagueID(int.Parse(dic["myLeague"].ToString().Split('@')[0]));

            mLeague.text = CLanguageManager.LoadKey(JUserProfile.Instance.Assault.LeagueInfo.Name);
            mLeagueIcon.sprite = JUserProfile.Instance.Assault.LeagueInfo.Image;
        }

        if (dic.ContainsKey("endTime"))
        {
            JUserProfile.Instance.Assault.SetLeagueDeadline(long.Parse(dic["endTime"].ToString()));
        }

        // The enemy list lives under "data"; without it, neither the user nor the enemy view is
        // refreshed.
        List<object> enemyInfo = dic["data"] as List<object>;
        if (enemyInfo == null)
        {
            CUGUIManager.Instance.HideLoading();
            return;
        }

        _LoadUserInfo();
        _LoadEnemyInfo(enemyInfo);

        CUGUIManager.Instance.HideLoading();

        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(mParentPanel);
        }

        //Check CooldownTime
        if (_CheckInvalidTime())
        {
            CDialog1ButtonPopup p = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup") as CDialog1ButtonPopup;
            p.SetContent(CLanguageManager.LoadKey("_a2_titleInvalidTime"),
                         CLanguageManager.LoadKey("_a2_contentInvalidTime"),
                         CLanguageManager.LoadKey("_main_btnClose"));

            // After the dialog, the panel also backs out through the parent's OnClickBack.
            mParentPanel.OnClickBack(null);
        }
        else if (!_CheckLeagueChange())
        {
            // The beaten check runs only when no league change was found, since _CheckLeagueChange
            // already rewrites the cache and shows its own popup. Either path leaves the cache
            // holding the current league and rank.
            _CheckBeaten();
        }
	}
	
	//----------------------------------------------------------------------
	
	public void SetActive(bool isActive, bool isInit = false)
    {
		// mIsInit is stored before OnVisible so the visible path knows whether to contact the
		// server. OnInvisible runs only if the root was actually shown.
		mIsInit = isInit;
		
		if(isActive)
		{
			OnVisible();
		}
		else if(mRoot.activeSelf)
		{
			OnInvisible();
		}
		
		mRoot.SetActive(isActive);
	}
	
	public bool IsActive()
	{
		return mRoot.activeSelf;
	}
	
	private bool _CheckInvalidTime()
	{
		return false;
    }

	private void _LoadUserInfo()
	{
		// Unranked players (Rank 0 or less) see league 1's name and icon, "???" placeholders and
		// the first defense map, and no cooldown timer is started for them.
		if(JUserProfile.Instance.Assault.Rank <= 0)
		{
			JAssaultLeagueInfo leagueInfo = CDataManager.Instance.GetAssaultLeagueInfo(1);
            if(leagueInfo != null)
            {
                mLeague.text = CLanguageManager.LoadKey(leagueInfo.Name);
                mLeagueIcon.sprite = leagueInfo.Image;
                mLeagueIcon.gameObject.SetActive(true);
            }
            else
            {
                mLeague.text = "???";
                mLeagueIcon.gameObject.SetActive(false);
            }
			mRank.text = "???";
			mPower.text = "???";
			mTicket.text = "???";
			mDefenseMaps[0].SetActive(true);
		}
		else
		{
            if (JUserProfile.Instance.Assault.LeagueID > 0)
            {
                mLeague.text = CLanguageManager.LoadKey(JUserProfile.Instance.Assault.LeagueInfo.Name);
                mLeagueIcon.sprite = JUserProfile.Instance.Assault.LeagueInfo.Image;
                mLeagueIcon.gameObject.SetActive(true);
            }
			mRank.text = JUserProfile.Instance.Assault.Rank.ToString();
			mPower.text = JUserProfile.Instance.Assault.GetTeamDefenseHighestPower(true).ToString();
			mTicket.text = JUserProfile.Instance.AssaultTicket.ToString();
			
			// Starting at 1 rather than 0 makes the next OnUpdateUGUI poll immediately instead of
			// a second later.
			mWaitingTime = JUserProfile.Instance.CurrencyBlock.IsCurrencyAvailable("ArenaTicket") ? -1 : 1;
			
			for(int i = 0; i < mDefenseMaps.Length; ++i)
			{
				mDefenseMaps[i].SetActive(false);
			}
			
			// DefenseLevel is one-based: level 2 selects mDefenseMaps[1], the child named "2".
			GameObject mDefenseMap = mDefenseMaps[JUserProfile.Instance.Assault.DefenseLevel - 1];
			GameObject nodes = CGameUtility.FindObject(mDefenseMap, "Nodes");
			// Node buttons are rebuilt when none are cached, the count differs, or the first
			// cached node belongs to another map's Nodes, as after a defense level change.
			if(mDefenseNodes == null || mDefenseNodes.Length != nodes.transform.childCount
			   || (mDefenseNodes.Length > 0 && mDefenseNodes[0].transform.parent != nodes.transform))
			{	
				mDefenseNodes = new CUGUIButtonBasic[nodes.transform.childCount];
				for(int i = 0; i < mDefenseNodes.Length; ++i)
				{
					mDefenseNodes[i] = nodes.transform.GetChild(i).GetComponent<CUGUIButtonBasic>();
					// Removing before adding keeps a reused button from receiving the handler
					// twice.
					mDefenseNodes[i].OnButtonClick.RemoveListener(OnClickViewDefenseTeam);
					mDefenseNodes[i].OnButtonClick.AddListener(OnClickViewDefenseTeam);
				}
			}
			mDefenseMap.SetActive(true);
		}

        // Reapplies the clear-cooldown visibility last, for both the ranked and unranked branches.
        mClearCooldown.gameObject.SetActive(mIsActiveClearCooldown);
	}
	
	private void _LoadEnemyInfo(List<object> listData)
	{
		// Entries beyond the number of enemy buttons are kept but not shown. With 3 entries and 5
		// buttons, buttons 3 and 4 are hidden.
		mListEnemyInfo.Clear();
		
		for(int i = 0; i < listData.Count; ++i)
		{
			mListEnemyInfo.Add(new JAssaultEnemyInfo((Dictionary<string, object>)listData[i]));
		}
		
		for(int i = 0; i < mEnemies.Length; ++i)
		{
			if(i < mListEnemyInfo.Count)
			{
				mEnemies[i].gameObject.SetActive(true);
				mEnemies[i].SetInfo(mListEnemyInfo[i]);
				mEnemies[i].OnButtonClick.RemoveAllListeners();
				mEnemies[i].OnButtonClick.AddListener(OnClickViewEnemyInfo);
			}
			else
			{
				mEnemies[i].gameObject.SetActive(false);
			}
		}
	}

	private void _CheckBeaten()
	{
        // Cached league and rank come from the previous visit. In the same league, a larger rank
        // number than cached opens the beaten popup: cached 5 and now 8 passes 8 and 5. The cache
        // is then rewritten whatever the outcome.
        if (CUserCache.GetAssaultRank(JAccount.Instance.AccountID, "leagueID") == JUserProfile.Instance.Assault.LeagueID.ToString())
        {
            int oldRank = int.Parse(CUserCache.GetAssaultRank(JAccount.Instance.AccountID, "rank"));
		    if(oldRank < JUserProfile.Instance.Assault.Rank)
		    {
                CAssaultBeatenPopup p = CUGUIManager.Instance.ShowPopupOnTop("AssaultBeatenPopup") as CAssaultBeatenPopup;
                p.SetInfo(JUserProfile.Instance.Assault.LeagueID, JUserProfile.Instance.Assault.Rank, oldRank);
		    }
        }

        CUserCache.SetAssaultRank(JAccount.Instance.AccountID, JUserProfile.Instance.Assault.LeagueID, JUserProfile.Instance.Assault.Rank, JUserProfile.Instance.Assault.LeagueEndTime);
    }

    private bool _CheckLeagueChange()
    {
        // An empty cached league ID means nothing has been stored yet, so no change is reported.
        string leagueID = CUserCache.GetAssaultRank(JAccount.Instance.AccountID, "leagueID");
        if (leagueID != string.Empty)
        {
            bool isLeagueChange = false;
            if (int.Parse(leagueID) != JUserProfile.Instance.Assault.LeagueID)
            {
                isLeagueChange = true;
            }
            else
            {
                long cacheEndTime;
                // Within the same league, a change is also reported when the cached end time has
                // passed while the profile's league end is still ahead.
                if(long.TryParse(CUserCache.GetAssaultRank(JAccount.Instance.AccountID, "endTime"), out cacheEndTime))
                {
                    if(cacheEndTime > 0
                        && JTimeManager.GetServerTimeNow() > cacheEndTime
                        && JUserProfile.Instance.Assault.LeagueEndTime > JTimeManager.GetServerTimeNow())
                    {
                        isLeagueChange = true;
                    }
                }
            }

            if (isLeagueChange)
            {
                // The popup gets the old league, new league and current rank. The cache is then
                // updated, so the next check compares against the new values.
                CAssaultEndLeaguePopup p = CUGUIManager.Instance.ShowPopupOnTop("AssaultEndLeaguePopup") as CAssaultEndLeaguePopup;
                p.SetInfo(int.Parse(leagueID), JUserProfile.Instance.Assault.LeagueID, JUserProfile.Instance.Assault.Rank);
                
                CUserCache.SetAssaultRank(JAccount.Instance.AccountID, JUserProfile.Instance.Assault.LeagueID, JUserProfile.Instance.Assault.Rank, JUserProfile.Instance.Assault.LeagueEndTime);
                return true;
            }
        }
        return false;
    }
}
