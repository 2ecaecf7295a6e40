/*
 * Shows a three-tab leaderboard popup (account level, guild, guild war) and builds its rows over
 * several frames. SetTab either requests a fresh page from the server when the tab's cached data
 * is older than its refresh window, or reuses the cached leaderboard; either path ends by setting
 * mCountRecordLoaded to -1. OnUpdateUGUI polls that counter: at -1 it queries vcards for the
 * listed IDs, and once a vcard callback sets it to 1 it fills a few pooled rows per frame until
 * the list is done. A loading popup stays up from the first request until the last row is placed
 * or a request fails. OnInit must run before OnEnter, which wires the buttons that OnExit unwires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// CLeaderboardPopup.
/// </summary>
public class CLeaderboardPopup : CUGUIBase
{
    //------------------------------------------------------
    public enum ETab
    { //NOTE: อย่าแก้ลำดับ เพราะ สคริ๊ปใน prefab ผูก index ไว้เรียบร้อยแล้ว
        AccountLevel = 0, 
        Guild = 1, 
        GuildWar = 2
    }

    #region Attribute
    
    /// <summary>
    /// Leaderboard cache taken from JUserProfile on each OnEnter; its lists, own-rank records and
    /// per-tab update times are refreshed in place by _OnLeaderboardLoadComplete.
    /// </summary>
    private JLeaderboard mLeaderboardData;
    
    // ui
    private CUGUIScrollView mBoard;
    /// <summary>
    /// The HUD back button, the dimmed background and the exit button all route to OnClickBack.
    /// </summary>
    private CUGUIButton mBack;
    private CUGUIButton mDim;
    private CUGUIButton mExit;

    // tabs
    private CUGUIButton mTabAccountLevel;
    private CUGUIButton mTabGuild;
    private CUGUIButton mTabGuildWar;
    /// <summary>
    /// Tab buttons in ETab order; _SetActiveTabEffect highlights by position in this list, so the
    /// add order in OnInit must stay AccountLevel, Guild, GuildWar.
    /// </summary>
    private List<CUGUIButton> mListTab = new List<CUGUIButton>();

    // data
    private List<CUGUILeaderboardItem> mListRank = new List<CUGUILeaderboardItem>();
    /// <summary>
    /// Filled by the vcard query calls; on a failed request a non-empty list still lets row
    /// building go ahead, but the row builders read vcards from the vcard manager, not from these
    /// lists.
    /// </summary>
    private List<JUserVCard> mListUserVCard = new List<JUserVCard>();
    private List<JGuildVCard> mListGuildVCard = new List<JGuildVCard>();
    private CUGUILeaderboardItem mMyRank;
    /// <summary>
    /// IDs handed back through the query's out parameter; the completion callbacks read only these
    /// keys from the response.
    /// </summary>
    private string[] mNewVCardIDs;

    // runtime
    private ETab mTab;
    /// <summary>
    /// Drives the per-frame loader: 0 means idle (only then does Escape close the popup), -1 means
    /// leaderboard data is ready and vcards must be queried, and a positive value is the one-based
    /// number of the next record to draw.
    /// </summary>
    private int mCountRecordLoaded;
	/// <summary>
	/// Row batch multiplier: 1 after a network load, 2 when cached data is reused, so a cached
	/// redraw places twice as many rows per frame.
	/// </summary>
	private int mLoadingSpeed;
    #endregion

    #region Core

    /// <summary>
    /// All UI lookup happens in OnInit, not here.
    /// </summary>
    public CLeaderboardPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty) { }


    /// <summary>
    /// Finds the popup root under PopupPanel, creating it with OnCreate on first use, then caches
    /// the buttons, the scroll board and the own-rank row through the hierarchy Panel, Mid, then
    /// Left or Right.
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupLeaderboard");
        if (ParentPanel == null)
        {
            this.OnCreate("PopupLeaderboard");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupLeaderboard");
        }

        // find base ui
        this.mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();
        this.mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();
        var panel = CGameUtility.FindObjectChild(ParentPanel, "Panel");
        this.mExit = CGameUtility.FindObjectChild(panel, "Exit").GetComponent<CUGUIButton>();
        var mid = CGameUtility.FindObjectChild(panel, "Mid");
        this.mMyRank = CGameUtility.FindObject(CGameUtility.FindObjectChild(mid, "Right"), "MyRank").GetComponent<CUGUILeaderboardItem>();
        this.mBoard = CGameUtility.FindObject(CGameUtility.FindObjectChild(mid, "Right"), "Scroll").GetComponent<CUGUIScrollView>();

        // find tabs
        var tabs = CGameUtility.FindObject(CGameUtility.FindObjectChild(mid, "Left"), "Tabs");
        this.mTabAccountLevel = CGameUtility.FindObject(tabs, "AccountLevel").GetComponent<CUGUIButton>();
        this.mTabGuild = CGameUtility.FindObject(tabs, "Guild").GetComponent<CUGUIButton>();
        this.mTabGuildWar = CGameUtility.FindObject(tabs, "GuildWar").GetComponent<CUGUIButton>();
        // Cleared first so a repeated OnInit does not append duplicate tab entries.
        this.mListTab.Clear();
        this.mListTab.Add(mTabAccountLevel);
        this.mListTab.Add(mTabGuild);
        this.mListTab.Add(mTabGuildWar);

        // runtime
        this.mCountRecordLoaded = 0;
    }

    /// <summary>
    /// Every listener added here is removed in OnExit, so each enter and exit pair leaves no
    /// handlers behind.
    /// </summary>
    public override void OnEnter()
    {
        this.ParentPanel.SetActive(true);

        // listeners
        this.mBack.OnButtonClick.AddListener(this.OnClickBack);
        this.mDim.OnButtonClick.AddListener(this.OnClickBack);
        this.mExit.OnButtonClick.AddListener(this.OnClickBack);
        this.mTabAccountLevel.OnButtonClick.AddListener(this.OnClickTabAccountLevel);
        this.mTabGuild.OnButtonClick.AddListener(this.OnClickTabGuild);
        this.mTabGuildWar.OnButtonClick.AddListener(this.OnClickTabGuildWar);

        // data
        this.mLeaderboardData = JUserProfile.Instance.Leaderboard;

        // run
        this.SetTab(ETab.AccountLevel);
    }

    /// <summary>
    /// Returns every pooled row and empties mListRank, so the next visit creates rows again; the
    /// own-rank row and the board layout are left as they are.
    /// </summary>
    public override void OnExit()
    {
        this.mBack.OnButtonClick.RemoveAllListeners();
        this.mDim.OnButtonClick.RemoveAllListeners();
        this.mExit.OnButtonClick.RemoveAllListeners();
        this.mTabAccountLevel.OnButtonClick.RemoveAllListeners();
        this.mTabGuild.OnButtonClick.RemoveAllListeners();
        this.mTabGuildWar.OnButtonClick.RemoveAllListeners();

        for (var i = 0; i < this.mListRank.Count; i++)
        {
            CPoolerManager.Instance.ReturnUGUI(this.mListRank[i].gameObject);
            this.mBoard.RemoveItem(mListRank[i].gameObject);
        }
        this.mListRank.Clear();
    }

    public override void OnUpdateUGUI(float dt)
    {
        if (this.mCountRecordLoaded == -1)
        { // response complete
            // Reset before querying so this branch runs once per load; a vcard callback later
            // moves the counter to 1.
            this.mCountRecordLoaded = 0;
            if (this.mTab == ETab.AccountLevel)
                this._OnQuerryUsers(this.mLeaderboardData.GetAccountLevelIDs(99999));
            else if (this.mTab == ETab.Guild)
                this._OnQuerryGuilds(this.mLeaderboardData.GetGuildIDs(99999));
            else if (this.mTab == ETab.GuildWar)
                this._OnQuerryGuilds(this.mLeaderboardData.GetGuildWarIDs(99999));
        }
        else if (this.mCountRecordLoaded > 0)
        { // vcard response complete
            // Runs every frame while rows are pending; each call draws one batch and the last
            // batch resets the counter to 0.
            if (this.mTab == ETab.AccountLevel)
                this._UpdateAccountLevel();
            else if (this.mTab == ETab.Guild)
                this._UpdateGuild();
            else if (this.mTab == ETab.GuildWar)
                this._UpdateGuildWar();
        }
        else
        {
            // Escape is read only while idle, so it cannot close the popup mid-load, and never
            // during the tutorial.
            if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
                OnClickBack(null);
        }
    }
    #endregion

    #region Event
    public void OnClickBack(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // Only changes State; the popup's own teardown is in OnExit.
        this.State = CUGUIManager.UGUIState.OnExit;
    }

    private void OnClickTabAccountLevel(UnityEngine.EventSystems.PointerEventData arg0)
    {
        this.SetTab(ETab.AccountLevel);
    }

    private void OnClickTabGuild(UnityEngine.EventSystems.PointerEventData arg0)
    {
        this.SetTab(ETab.Guild);
    }

    private void OnClickTabGuildWar(UnityEngine.EventSystems.PointerEventData arg0)
    {
        this.SetTab(ETab.GuildWar);
    }

    #endregion

    #region Method

    /// <summary>
    /// Shows the loading popup, queues a GetLeaderboard action for page 0 with pageSize entries of
    /// the named board, and flushes it; meID carries the account ID or guild ID chosen by SetTab.
    /// The result is handled in _OnLeaderboardLoadComplete.
    /// </summary>
    private void _OnLeaderboardLoad(string type, int amount, string guildID)
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);

        var action = new JOnlineAction();
        action.Action = EOnlineAction.GetLeaderboard;
        action.Data["name"] = type;
        action.Data["pageNo"] = 0;
        action.Data["pageSize"] = amount;
        action.Data["meID"] = guildID;
        JAccount.Instance.AddOnlineAction(action);
        JAccount.Instance.FlushAction(this._OnLeaderboardLoadComplete);
    }

    /// <summary>
    /// The list is cleared before the query call fills it, because the failure path of
    /// _OnQuerryUsersComplete uses its count to decide between drawing rows and giving up.
    /// </summary>
    private void _OnQuerryUsers(string[] ids)
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);

        this.mListUserVCard.Clear();
        JServerManager.Instance.VcardManager.QueryUserVCards(ids, this.mListUserVCard, out this.mNewVCardIDs, this._OnQuerryUsersComplete);
    }

    /// <summary>
    /// Guild counterpart of _OnQuerryUsers, used by both guild tabs.
    /// </summary>
    private void _OnQuerryGuilds(string[] ids)
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);

        this.mListGuildVCard.Clear();
        JServerManager.Instance.VcardManager.QueryGuildVCards(ids, this.mListGuildVCard, out this.mNewVCardIDs, this._OnQuerryGuildsComplete);
    }

    /// <summary>
    /// On a null or error response only the loading popup is hidden and the counter is left
    /// unchanged. Otherwise it walks profile, m_Data, Leaderboard and loads that dictionary into
    /// the list of whichever tab mTab names when the response arrives, stamping that tab's update
    /// time with server time so SetTab can reuse it. A missing level also just hides the loading
    /// popup.
    /// </summary>
    private void _OnLeaderboardLoadComplete(bool res)
    {
        var response = JAccount.Instance.LastFlushActionResponse;
        if (response == null || response.Error > 0)
        {
            CUGUIManager.Instance.HideLoading();
            return;
        }

        var data = response.DecodeDataAsDic();
        if (data.ContainsKey("profile"))
        {
            var profile = (System.Collections.Generic.Dictionary<string, object>) data["profile"];
            if(profile.ContainsKey("m_Data"))
            {
                var newData = (System.Collections.Generic.Dictionary<string, object>) profile["m_Data"];
                if(newData.ContainsKey("Leaderboard"))
                {
                    if (this.mTab == ETab.AccountLevel)
                    {
                        this.mLeaderboardData.LoadAccountLevel((System.Collections.Generic.Dictionary<string, object>)newData["Leaderboard"]);
                        this.mLeaderboardData.AccountLevelUpdateTime =  JTimeManager.GetServerTimeNow();
                    }
                    else if (this.mTab == ETab.Guild)
                    {
                        this.mLeaderboardData.LoadGuild((System.Collections.Generic.Dictionary<string, object>)newData["Leaderboard"]);
                        this.mLeaderboardData.GuildUpdateTime = JTimeManager.GetServerTimeNow();
                    }
                    else if (this.mTab == ETab.GuildWar)
                    {
                        this.mLeaderboardData.LoadGuildWar((System.Collections.Generic.Dictionary<string, object>)newData["Leaderboard"]);
                        this.mLeaderboardData.GuildWarUpdateTime = JTimeManager.GetServerTimeNow();
                    }

                    // Returns early so the loading popup stays up through the vcard query and row
                    // building.
                    this.mCountRecordLoaded = -1;
                    return;
                }
            }
        }
        
        CUGUIManager.Instance.HideLoading();
    }

    /// <summary>
    /// On failure, a non-empty vcard list still moves the loader to row building; with an empty
    /// list loading is hidden and the popup stays idle.
    /// </summary>
    private void _OnQuerryUsersComplete(JClientV2.JResponse response)
    {
        if (response == null || response.Error > 0)
        {
            if (this.mListUserVCard.Count > 0)
            {
                // ทดแทน vcard ด้วย local
                this.mCountRecordLoaded = 1;
            }
            else
            { // โหลดไม่ผ่าน ก็ไม่แสดง
                CUGUIManager.Instance.HideLoading();
            }
            return;
        }

        var data = response.DecodeDataAsDic();
        if (data != null && this.mNewVCardIDs != null)
        {
            // Rebuilt from the response alone: only IDs in mNewVCardIDs with a non-null entry in
            // the response become vcards, and those are written to the manager's cache, where the
            // row builders look them up.
            this.mListUserVCard.Clear();
            // cache user vcard
            for (var i = 0; i < this.mNewVCardIDs.Length; i++)
            {
                var id = this.mNewVCardIDs[i];
                if (id != null && data.ContainsKey(id) && data[id] != null)
                {
                    var userData = (Dictionary<string, object>)data[id];
                    if (userData != null)
                    {
                        this.mListUserVCard.Add(new JUserVCard(id, userData));
                    }
                }
            }

            JServerManager.Instance.VcardManager.CacheUserVCards(this.mListUserVCard);
            // Reached only when the response decoded and mNewVCardIDs is non-null.
            this.mCountRecordLoaded = 1;
        }
    }

    /// <summary>
    /// Same flow as _OnQuerryUsersComplete, for guild vcards and both guild tabs.
    /// </summary>
    private void _OnQuerryGuildsComplete(JClientV2.JResponse response)
    {
        if (response == null || response.Error > 0)
        {
            if (this.mListGuildVCard.Count > 0)
            {
                // ทดแทน vcard ด้วย local
                this.mCountRecordLoaded = 1;
            }
            else
            { // โหลดไม่ผ่าน ก็ไม่แสดง
                CUGUIManager.Instance.HideLoading();
            }
            return;
        }
        
        
        var data = response.DecodeDataAsDic();
        if (data != null && this.mNewVCardIDs != null)
        {
            this.mListGuildVCard.Clear();
            // cache guild vcard
            for (var i = 0; i < this.mNewVCardIDs.Length; i++)
            {
                var id = this.mNewVCardIDs[i];
                if (id != null && data.ContainsKey(id) && data[id] != null)
                {
                    var vcard = (Dictionary<string, object>)data[id];
                    if (vcard != null)
                    {
                        this.mListGuildVCard.Add(new JGuildVCard(id, vcard));
                    }
                }
            }

            JServerManager.Instance.VcardManager.CacheGuildVCards(this.mListGuildVCard);
            this.mCountRecordLoaded = 1;
        }
    }

    /// <summary>
    /// Each tab has a page size of 20 and its own refresh window of 10, 20 or 30 minutes. If server
    /// time minus the tab's last update time exceeds the window times 60000, a network load starts
    /// at speed 1; otherwise the cached list is redrawn at once by setting the counter to -1, at
    /// speed 2. Example: a window of 10 gives 600000, so data stamped 400000 units earlier is
    /// reused.
    /// </summary>
    public void SetTab(ETab tab)
    {
        this.mTab = tab;
        switch (tab)
        {
            case ETab.AccountLevel:
                var acclvlMax = 20;
                var acclvlDuration = 10; //นาที

                if (JTimeManager.GetServerTimeNow() - this.mLeaderboardData.AccountLevelUpdateTime > acclvlDuration * 60000)
                {
                    this.mLoadingSpeed = 1;
                    this._OnLeaderboardLoad("acclevel", acclvlMax, JAccount.Instance.AccountID);
                }
                else
                {
                    this.mLoadingSpeed = 2;
                    this.mCountRecordLoaded = -1;
                }

                // The highlight index matches ETab's value and the order of mListTab.
                this._SetActiveTabEffect(0);
                break;
            case ETab.Guild:
                var guildMax = 20;
                var guildDuration =  20; //นาที
                if (JTimeManager.GetServerTimeNow() - this.mLeaderboardData.GuildUpdateTime > guildDuration * 60000)
                {
                    this.mLoadingSpeed = 1;
                    // Guild boards send the player's guild ID as meID instead of the account ID.
                    this._OnLeaderboardLoad("guild_gp", guildMax, JUserProfile.Instance.Guild._ID);
                }
                else
                {
                    this.mLoadingSpeed = 2;
                    this.mCountRecordLoaded = -1;
                }

                this._SetActiveTabEffect(1);
                break;
            case ETab.GuildWar:
                var guildWarMax = 20;
                var guildWarDuration = 30; //นาที
                if (JTimeManager.GetServerTimeNow() - this.mLeaderboardData.GuildWarUpdateTime > guildWarDuration * 60000)
                {
                    this.mLoadingSpeed = 1;
                    this._OnLeaderboardLoad("gw1", guildWarMax, JUserProfile.Instance.Guild._ID);
                }
                else
                {
                    this.mLoadingSpeed = 2;
                    this.mCountRecordLoaded = -1;
                }
                this._SetActiveTabEffect(2);
                break;
        }
    }

    /// <summary>
    /// Buttons without a CUGUIButtonSpriteActive component are skipped.
    /// </summary>
    private void _SetActiveTabEffect(int index)
    {
        for (var i = 0; i < this.mListTab.Count; i++)
        {
            var comp = this.mListTab[i].GetComponent<CUGUIButtonSpriteActive>();
            if (comp != null)
            {
                comp.SetActive(index == i);
            }
        }
    }

    /// <summary>
    /// Draws one batch: round is 2 when 4 or fewer records remain (count minus the counter) and 4
    /// otherwise, times mLoadingSpeed, and each row index is the counter minus 1. With 20 records
    /// at speed 2 the counter goes 1, 9, 17; then 20 - 17 = 3 gives a batch of 4 and the counter
    /// ends at 21, past count, which triggers the finish. With 0 records the first batch draws
    /// nothing and finishes at once, hiding all rows.
    /// </summary>
    private void _UpdateAccountLevel()
    {
        int count = this.mLeaderboardData.ListAccountLevel.Count;
        var round = count - this.mCountRecordLoaded <= 4 ? 2 : 4;
        round = round*this.mLoadingSpeed;

        JLeaderboard.Record record = null;
        JUserVCard vcard = null;
        for (var t = 0; t < round; t++)
        {
            var index = this.mCountRecordLoaded - 1;
            // Indices past the end are skipped but still advance the counter, which is what lets
            // it pass count in a final partial batch.
            if (index < count)
            {
                record = this.mLeaderboardData.ListAccountLevel[index];
                vcard = JServerManager.Instance.VcardManager.GetExistedUserVCard(record.ID);

                // Indices rise by one from 0, so a row already exists for every lower index when a
                // new one is added here.
                if (index >= this.mListRank.Count)
                {
                    // new
                    var item = CPoolerManager.Instance.UseUGUI("LeaderboardItem");
                    this.mBoard.AddItem(item);
                    this.mListRank.Add(item.GetComponent<CUGUILeaderboardItem>());
                }

                var current = this.mListRank[index];
                current.gameObject.SetActive(true);
                // Init runs on every reuse but looks up children only once per pooled item.
                current.Init();
                current.LoadAccountLevel(record, vcard);
            }

            this.mCountRecordLoaded++;
        }

        // Finish: return to idle, lay out the own-rank row and hide rows left over from a longer
        // list.
        if (this.mCountRecordLoaded > count)
        { // จบ
            this.mCountRecordLoaded = 0;
            var boardRect = this.mBoard.gameObject.GetComponent<RectTransform>();
            // JUserProfile's leaderboard is the same object mLeaderboardData holds since OnEnter.
            // With an own record the own-rank row is shown and the board moves down 220 and
            // shrinks to 920 high; otherwise the board takes the full 1120 height at the origin.
            if (JUserProfile.Instance.Leaderboard.AccountLevel != null)
            {
                this.mMyRank.gameObject.SetActive(true);
                this.mMyRank.Init();
                this.mMyRank.LoadMyAccountLevel(this.mLeaderboardData.AccountLevel);
                boardRect.anchoredPosition3D = new Vector3(0, -220, 0);
                boardRect.sizeDelta = new Vector2(1400, 920);
            }
            else
            {
                this.mMyRank.gameObject.SetActive(false);
                boardRect.anchoredPosition3D = Vector3.zero;
                boardRect.sizeDelta = new Vector2(1400, 1120);
            }

            for (var i = count; i < this.mListRank.Count; i++)
                this.mListRank[i].gameObject.SetActive(false);

            // Rows are repositioned and scrolled to the start only after the last batch, and the
            // loading popup closes last.
            this.mBoard.Reposition(true);
            this.mBoard.MoveToStartInstance();

            CUGUIManager.Instance.HideLoading();
        }
    }

    /// <summary>
    /// Same batching and finish as _UpdateAccountLevel, over ListGuild with guild vcards and the
    /// own guild record.
    /// </summary>
    private void _UpdateGuild()
    {
        int count = this.mLeaderboardData.ListGuild.Count;
        var round = count - this.mCountRecordLoaded <= 4 ? 2 : 4;
        round = round * this.mLoadingSpeed;


        JLeaderboard.Record record = null;
        JGuildVCard vcard = null;
        for (var t = 0; t < round; t++)
        {
            var index = this.mCountRecordLoaded - 1;
            if (index < count)
            {
                record = this.mLeaderboardData.ListGuild[index];
                vcard = JServerManager.Instance.VcardManager.GetExistedGuildVCard(record.ID);

                if (index >= this.mListRank.Count)
                {
                    // new
                    var item = CPoolerManager.Instance.UseUGUI("LeaderboardItem");
                    this.mBoard.AddItem(item);
                    this.mListRank.Add(item.GetComponent<CUGUILeaderboardItem>());
                }

                var current = this.mListRank[index];
                current.gameObject.SetActive(true);
                current.Init();
                current.LoadGuild(record, vcard);
            }

            this.mCountRecordLoaded++;
        }

        if (this.mCountRecordLoaded > count)
        { // จบ
            this.mCountRecordLoaded = 0;
            var boardRect = this.mBoard.gameObject.GetComponent<RectTransform>();
            if (JUserProfile.Instance.Leaderboard.Guild != null)
            {
                this.mMyRank.gameObject.SetActive(true);
                this.mMyRank.Init();
                this.mMyRank.LoadMyGuild(this.mLeaderboardData.Guild);
                boardRect.anchoredPosition3D = new Vector3(0, -220, 0);
                boardRect.sizeDelta = new Vector2(1400, 920);
            }
            else
            {
                this.mMyRank.gameObject.SetActive(false);
                boardRect.anchoredPosition3D = Vector3.zero;
                boardRect.sizeDelta = new Vector2(1400, 1120);
            }

            for (var i = count; i < this.mListRank.Count; i++)
                this.mListRank[i].gameObject.SetActive(false);

            this.mBoard.Reposition(true);
            this.mBoard.MoveToStartInstance();

            CUGUIManager.Instance.HideLoading();
        }
    }


    /// <summary>
    /// Same batching and finish as _UpdateAccountLevel, over ListGuildWar with guild vcards and the
    /// own guild war record.
    /// </summary>
    private void _UpdateGuildWar()
    {
        int count = this.mLeaderboardData.ListGuildWar.Count;
        var round = count - this.mCountRecordLoaded <= 4 ? 2 : 4;
        round = round * this.mLoadingSpeed;

        JLeaderboard.Record record = null;
        JGuildVCard vcard = null;
        for (var t = 0; t < round; t++)
        {
            var index = this.mCountRecordLoaded - 1;
            if (index < count)
            {
                record = this.mLeaderboardData.ListGuildWar[index];
                vcard = JServerManager.Instance.VcardManager.GetExistedGuildVCard(record.ID);

                if (index >= this.mListRank.Count)
                {
                    // new
                    var item = CPoolerManager.Instance.UseUGUI("LeaderboardItem");
                    this.mBoard.AddItem(item);
                    this.mListRank.Add(item.GetComponent<CUGUILeaderboardItem>());
                }

                var current = this.mListRank[index];
                current.gameObject.SetActive(true);
                current.Init();
                current.LoadGuildWar(record, vcard);
            }

            this.mCountRecordLoaded++;
        }

        if (this.mCountRecordLoaded > count)
        { // จบ
            this.mCountRecordLoaded = 0;
            var boardRect = this.mBoard.gameObject.GetComponent<RectTransform>();
            if (JUserProfile.Instance.Leaderboard.GuildWar != null)
            {
                this.mMyRank.gameObject.SetActive(true);
                this.mMyRank.Init();
                this.mMyRank.LoadMyGuildWar(this.mLeaderboardData.GuildWar);
                boardRect.anchoredPosition3D = new Vector3(0, -220, 0);
                boardRect.sizeDelta = new Vector2(1400, 920);
            }
            else
            {
                this.mMyRank.gameObject.SetActive(false);
                boardRect.anchoredPosition3D = Vector3.zero;
                boardRect.sizeDelta = new Vector2(1400, 1120);
            }

            for (var i = count; i < this.mListRank.Count; i++)
                this.mListRank[i].gameObject.SetActive(false);

            this.mBoard.Reposition(true);
            this.mBoard.MoveToStartInstance();

            CUGUIManager.Instance.HideLoading();
        }
    }

    #endregion

}
