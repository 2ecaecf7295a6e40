/*
 * Drives the main menu panel: it wires the game-mode and leaderboard buttons, plays menu music,
 * keeps a rotating top-three leaderboard strip filled with avatars, shows the guild-war countdown
 * and event badges on mode buttons, and watches for a same-account login. OnInit resolves every UI
 * reference once. OnEnter adds click listeners and subscribes to event updates; OnInvisible and
 * OnExit remove them. OnUpdateUGUI spreads the polling work over frame counters. Leaderboard and
 * vcard fetches are asynchronous, so progress between ticks is tracked in per-board flag arrays
 * indexed by mCountLeaderboard.
 */
using System.Timers;
using UnityEngine;
using JClientV2;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class CMainMenuPanel : CUGUIBase
{
  /// <summary>
  /// Shared leaderboard store taken from the user profile in OnEnter; the load callbacks fill it
  /// and UpdateLeaderboard reads the ranked ids from it.
  /// </summary>
  private JLeaderboard mLeaderboardData;

  /// <summary>
  /// Filled by the vcard query calls and rebuilt in their completion handlers before the cards are
  /// cached.
  /// </summary>
  private List<JUserVCard> mListUserVCard = new List<JUserVCard>();
  private List<JGuildVCard> mListGuildVCard = new List<JGuildVCard>();

  /// <summary>
  /// Display buffers filled from already-cached vcards on each leaderboard tick; they are kept
  /// apart from the query lists so a pending query does not change what is on screen.
  /// </summary>
  private List<JUserVCard> mListUserVCard2 = new List<JUserVCard>();
  private List<JGuildVCard> mListGuildVCard2 = new List<JGuildVCard>();

  public CMainMenuPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
    : base(id, name, state, prefabName)
  {
  }

  Text mEventTitle;
  Text mGuildWarEndTime;
  Image[] mTopAvatars;

  CUGUIButton mLeaderboard;
  CUGUIButton mEvent;
  CUGUIButton mCampaign;
  CUGUIButton mAssault;
  CUGUIButton mCrusade;
  CUGUIButton mGuildWar;
  CUGUIButton mArena;

  /// <summary>
  /// Ids returned through the out parameter of the last user or guild vcard query; the completion
  /// handlers build cards only for these ids. User and guild queries share this one field.
  /// </summary>
  string[] mNewVCardIDs;
  Animator mAnimator;

  public override void OnInit()
  {
    base.OnInit();
    // Resolves the canvas camera and this panel's root, found by prefab name under the canvas.
    Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
    ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"), PrefabName);

    // The "Mode/Content" container holds the animator and every game-mode button looked up below.
    GameObject tempGO = CGameUtility.FindObjectChild(ParentPanel, "Mode");

    // Battlemap button
    tempGO = CGameUtility.FindObject(tempGO, "Content");

    // animator
    mAnimator = tempGO.gameObject.GetComponent<Animator>();

    mCampaign = CGameUtility.FindObjectChild(tempGO, "Campaign").GetComponent<CUGUIButton>();
    mAssault = CGameUtility.FindObjectChild(tempGO, "Assault").GetComponent<CUGUIButton>();
    mCrusade = CGameUtility.FindObjectChild(tempGO, "Crusade").GetComponent<CUGUIButton>();
    mArena = CGameUtility.FindObjectChild(tempGO, "Arena").GetComponent<CUGUIButton>();
    mGuildWar = CGameUtility.FindObjectChild(tempGO, "GuildWar").GetComponent<CUGUIButton>();
    // The countdown text sits under an "EndTime" node whose parent is toggled as a whole, so it
    // starts hidden until LoadGuildWarEndTime finds a running war.
    mGuildWarEndTime = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(mGuildWar.gameObject, "EndTime"), "Text").GetComponent<Text>();
    mGuildWarEndTime.transform.parent.gameObject.SetActive(false);

    mEvent = CGameUtility.FindObjectChild(tempGO, "Events").GetComponent<CUGUIButton>();
    mEventTitle = CGameUtility.FindObject(CGameUtility.FindObject(tempGO, "TitleEvents"), "Text").GetComponent<Text>();

    //Leaderboard
    tempGO = CGameUtility.FindObjectChild(ParentPanel, "Leaderboard");
    mLeaderboard = CGameUtility.FindObjectChild(tempGO, "Button").GetComponent<CUGUIButton>();
    tempGO = CGameUtility.FindObject(tempGO, "Ranks");
    // One avatar slot per child of "Ranks"; the leaderboard loops clamp to this length, so adding
    // rank children in the prefab adds shown avatars. Slots start hidden.
    mTopAvatars = new Image[tempGO.transform.childCount];
    for (int i = 0; i < mTopAvatars.Length; i++)
    {
      mTopAvatars[i] = CGameUtility.FindObjectChild(tempGO.transform.GetChild(i).gameObject, "Avatar").GetComponent<Image>();
      mTopAvatars[i].transform.parent.gameObject.SetActive(false);
    }
  }

  public override void OnEnter()
  {
    base.OnInit();

    CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_A, 1.0f, 0.0f, false, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_B);
    CAudioManager.Instance.PlayNextMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_B, 0.0f, 1.0f, true, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_A);

    // Listeners are added on every enter and cleared in OnInvisible, so each entry starts with a
    // single handler per button.
    ParentPanel.SetActive(true);

    mLeaderboard.OnButtonClick.AddListener((p) => OnClickLeaderboard(p));
    mEvent.OnButtonClick.AddListener((p) => OnClickEvent(p));
    mCampaign.OnButtonClick.AddListener((p) => OnClickCampaign(p));
    mAssault.OnButtonClick.AddListener((p) => OnClickAssault(p));
    mCrusade.OnButtonClick.AddListener((p) => OnClickCrusade(p));
    mGuildWar.OnButtonClick.AddListener((p) => OnClickGuildWar(p));
    mArena.OnButtonClick.AddListener((p) => OnClickArena(p));

    CAudioManager.Instance.PlayMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_A, 1.0f, 0.0f, false, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_B);
    CAudioManager.Instance.PlayNextMusic2D(CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_B, 0.0f, 1.0f, true, CDataManager.BGM_MUSIC_BASE_PATH, CDataManager.BGM_MAIN_MENU_A);

    // auto switch bot bar and stack flow
    CUGUIManager.Instance.StackFlow.Clear();
    CUGUIManager.Instance.PushFlow(this);

    CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, true, false, false, true, true, true, false, false, false, false, false, false);
    CUGUIManager.Instance.HUDPanel.SetActiveBotBar(true, true, true);

    // for tablet device
    CUGUIManager.Instance.HUDPanel.PlayAnim(JAutoQualitySetting.GetInstance().Ratio == "4:3" ? "TempDefaultAppear 43" : "TempDefaultAppear");

    SetProjectionCamera(true);

    // The flag is reset before sending, so the daily-login report is queued once per time the flag
    // is raised.
    if (JAccount.Instance.Notification.DoDailyLogin)
    {
      JAccount.Instance.Notification.DoDailyLogin = false;
      SendAccountLoginAnalyticReport();
    }

    mLeaderboardData = JUserProfile.Instance.Leaderboard;

    // Lets the same-account popup appear again after each re-entry.
    isSameAccountLoginShowed = false;

    // Subscribes before the first load so badges refresh when the event manager finishes loading;
    // OnExit removes this handler.
    JServerManager.Instance.EventManager.CompleteEvent += EventLoadComplete;
    LoadEventInfo();
  }



  /// <summary>
  /// Frame counter that schedules the periodic jobs in OnUpdateUGUI.
  /// </summary>
  int mCountFrame = 0;
  /// <summary>
  /// Per-board flags, slot 0 for account level and slot 1 for guild: a leaderboard request is in
  /// flight, and a vcard query should be sent next tick.
  /// </summary>
  bool[] mIsQueryLeaderboard = new bool[2];
  bool[] mIsQueryVCard = new bool[2];
  /// <summary>
  /// mCountLeaderboard picks the board shown (even is account level, odd is guild); mCountShowTime
  /// counts display ticks for the current board.
  /// </summary>
  int mCountLeaderboard = 0;
  int mCountShowTime = 0;

  public override bool OnVisible()
  {
    // Tutorial
    if (JUserProfile.Instance.IsTutorial())
    {
      CTutorialManager.Instance.LoadTutorialMenu(this);
    }

    if (JAccount.Instance.Notification.ShouldShowPopup())
    {
      // The daily popup is opened on top and marked as a first-time show.
      CDailyPopup popup = (CDailyPopup)CUGUIManager.Instance.ShowPopupOnTop("DailyPopup", string.Empty);
      popup.Set1stTime(true);
    }

    return true;
  }

  public override void OnExit()
  {
    if (JUserProfile.Instance.IsTutorial())
    {
      CTutorialManager.Instance.HideTutorial();
    }

    // Unsubscribed here to match the subscription in OnEnter, so the handler is not called after
    // this panel is left.
    JServerManager.Instance.EventManager.CompleteEvent -= EventLoadComplete;
  }

  public override bool OnInvisible()
  {
    //Unityaction free memory
    mLeaderboard.OnButtonClick.RemoveAllListeners();
    mEvent.OnButtonClick.RemoveAllListeners();
    mCampaign.OnButtonClick.RemoveAllListeners();
    mAssault.OnButtonClick.RemoveAllListeners();
    mCrusade.OnButtonClick.RemoveAllListeners();
    mGuildWar.OnButtonClick.RemoveAllListeners();
    mArena.OnButtonClick.RemoveAllListeners();
    return true;
  }

  // screens' update
  public override void OnUpdateUGUI(float deltaTime)
  {
    mCountFrame++;

    // Only one job runs per frame, in this priority. Frames 33, 93, … check login; frames 22, 52,
    // … refresh the leaderboard; other multiples of 8 refresh the countdown. Frame 112 matches
    // both 30 and 8, so only the leaderboard runs.
    if (mCountFrame % 60 == 33)
    {
      CheckSameAccountLogin();
    }
    else if (mCountFrame % 30 == 22)
    {
      UpdateLeaderboard();
    }
    else if (mCountFrame % 8 == 0)
    {
      LoadGuildWarEndTime();
    }
    else if (mCountFrame >= 10000000)
    {
      mCountFrame = 0;
      mCountLeaderboard = 0;
      mCountShowTime = 0;
    }
  }

  void OnClickLeaderboard(PointerEventData arg0)
  {
    // Tutorial
    if (JUserProfile.Instance.IsTutorial())
    {
      CTutorialManager.Instance.HideTutorial();
    }

    CUGUIManager.Instance.ShowPopup("LeaderboardPopup", string.Empty);
  }

  void OnClickEvent(PointerEventData arg0)
  {
    // Tutorial
    if (JUserProfile.Instance.IsTutorial())
    {
      CTutorialManager.Instance.HideTutorial();
    }

    CUGUIManager.Instance.ShowPopup("MainEventPopup", string.Empty);
  }

  void OnClickCampaign(PointerEventData arg0)
  {
    // Tutorial
    if (JUserProfile.Instance.IsTutorial())
    {
      CTutorialManager.Instance.HideTutorial();
    }

    // The callback runs once the campaign scene panel is shown, then asks it to focus the last
    // node with the cloud effect on.
    CUGUIManager.Instance.ShowPanelOfScene("CampaignMapPanel", ()=>
      {
        CCampaignMapPanel panel = (CCampaignMapPanel)CUGUIManager.Instance.GetPanel("CampaignMapPanel");
        panel.SetLastNode(true);
        panel.EnableCloudFX = true;
      }
    , true);
  }

  void OnClickAssault(PointerEventData arg)
  {
    JUnlockProgression uProg = CDataManager.Instance.GetUnlockProgression("Unlock_Assault");
    // Locked modes show a message built from the localized unlock info plus the localized "unlock
    // at" text filled with the required level in a white color tag. The handler returns before any
    // navigation.
    if (JUserProfile.Instance.Level < uProg.Level)
    {
      CDialog0ButtonPopup popupDialog = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
      popupDialog.SetContent(CLanguageManager.LoadKey(uProg.Info) + " <color=#FFFFFFFF>" + string.Format(CLanguageManager.LoadKey("_main_contentUnlockat"), uProg.Level) + "</color>", false);

      return;
    }

    // Tutorial
    if (JUserProfile.Instance.IsTutorial())
    {
      CTutorialManager.Instance.HideTutorial();
    }

    CUGUIManager.Instance.ShowPanelOfScene("AssaultPanel", true);
  }

  void OnClickCrusade(PointerEventData arg0)
  {
    JUnlockProgression uProg = CDataManager.Instance.GetUnlockProgression("Unlock_Crusade");
    if (JUserProfile.Instance.Level < uProg.Level)
    {
      CDialog0ButtonPopup popupDialog = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
      popupDialog.SetContent(CLanguageManager.LoadKey(uProg.Info) + " <color=#FFFFFFFF>" + string.Format(CLanguageManager.LoadKey("_main_contentUnlockat"), uProg.Level) + "</color>", false);

      return;
    }

    // Tutorial
    if (JUserProfile.Instance.IsTutorial())
    {
      CTutorialManager.Instance.HideTutorial();
    }

    // A saved crusade level whose pack is still available reopens the map; the level id divided by
    // 100 (305 gives 3) is the value checked. Otherwise the level is reset to 0 and the package
    // picker opens.
    if (JUserProfile.Instance.Crusade.CurrentLevelID > 0 && JServerConfig.Instance.CheckCrusadePackAvailble(JUserProfile.Instance.Crusade.CurrentLevelID / 100))
    {
      CUserCache.SetCrusadeCurrentLevelID(JUserProfile.Instance.Crusade.CurrentLevelID);
      CUGUIManager.Instance.ShowPanelOfScene("CrusadeMapPanel", true);
    }
    else
    {
      JUserProfile.Instance.Crusade.SetCurrentLevelID(0);
      CUGUIManager.Instance.ShowPanelOfScene("CrusadePackagePanel", true);
    }
  }

  void OnClickGuildWar(PointerEventData arg0)
  {
    // Tutorial
    if (JUserProfile.Instance.IsTutorial())
    {
      CTutorialManager.Instance.HideTutorial();
    }

    JUnlockProgression uProg = CDataManager.Instance.GetUnlockProgression("Unlock_GuildWar");
    if (JUserProfile.Instance.Level < uProg.Level)
    {
      CDialog0ButtonPopup popupDialog = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
      popupDialog.SetContent(CLanguageManager.LoadKey(uProg.Info) + " <color=#FFFFFFFF>" + string.Format(CLanguageManager.LoadKey("_main_contentUnlockat"), uProg.Level) + "</color>", false);

      return;
    }
    // An empty guild id means the player has no guild, so a join-first dialog is shown instead of
    // the war panel.
    if (JUserProfile.Instance.Guild._ID == string.Empty)
    {
      CDialog1ButtonPopup popupDialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
      popupDialog.SetContent(CLanguageManager.LoadKey("_g_titleGWJoinGuildFirst"), CLanguageManager.LoadKey("_g_contentGWJoinGuildFirst"), CLanguageManager.LoadKey("_main_btnClose"));
    }
    else
    {
      CUGUIManager.Instance.ShowPanelOfScene("GuildWarPanel", true);
    }
  }

  void OnClickArena(PointerEventData arg0)
  {
    // Tutorial
    if (JUserProfile.Instance.IsTutorial())
    {
      CTutorialManager.Instance.HideTutorial();
    }

    CDialog0ButtonPopup popupDialog = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
    popupDialog.SetContent(CLanguageManager.LoadKey("_main_txtCOMINGSOON"), false);
  }

  void _OnLeaderboardLoad(string type, int amount = 10)
  {
    // Queues a request for the first page of `amount` entries of the named board and flushes it;
    // the result is read in _OnLeaderboardLoadComplete from LastFlushActionResponse.
    JOnlineAction act = new JOnlineAction();
    act.Action = EOnlineAction.GetLeaderboard;
    act.Data["name"] = type;
    act.Data["pageNo"] = 0;
    act.Data["pageSize"] = amount;
    JAccount.Instance.AddOnlineAction(act);

    JAccount.Instance.FlushAction(_OnLeaderboardLoadComplete);
  }

  void _OnQuerryUsers(string[] ids)
  {
    mListUserVCard.Clear();
    // The manager fills mListUserVCard and sets mNewVCardIDs synchronously; _OnQuerryUsersComplete
    // runs when the server answers.
    JServerManager.Instance.VcardManager.QueryUserVCards(ids, mListUserVCard, out mNewVCardIDs, _OnQuerryUsersComplete);
  }

  void _OnQuerryGuilds(string[] ids)
  {
    mListGuildVCard.Clear();
    JServerManager.Instance.VcardManager.QueryGuildVCards(ids, mListGuildVCard, out mNewVCardIDs, _OnQuerryGuildsComplete);
  }

  void EventLoadComplete(bool obj)
  {
    LoadEventInfo();
  }

  void _OnLoadGuildWarComplete(JResponse res)
  {
    if (res != null && res.Error == 0)
    {
      JGuildManager.JustUpdatedGuildWar();
    }
  }

  void _OnLeaderboardLoadComplete(bool res)
  {
    // The board slot is recomputed from mCountLeaderboard, so this relies on the counter not
    // moving while the request is pending.
    int idx = mCountLeaderboard % mIsQueryLeaderboard.Length;
    JResponse response = JAccount.Instance.LastFlushActionResponse;
    if (response == null || response.Error > 0)
    {
      // Nothing Popup. Try again.
      mIsQueryLeaderboard[idx] = false;
    }
    else
    {
      // The board rows are read from profile → m_Data → Leaderboard; any missing key leaves both
      // flags as they are.
      Dictionary<string, object> dic = response.DecodeDataAsDic();
      if (dic.ContainsKey("profile"))
      {
        Dictionary<string, object> profileDic = (Dictionary<string, object>)dic["profile"];
        if (profileDic.ContainsKey("m_Data"))
        {
          Dictionary<string, object> dataDic = (Dictionary<string, object>)profileDic["m_Data"];
          if (dataDic.ContainsKey("Leaderboard"))
          {
            if (idx == 0)
            {
              mLeaderboardData.LoadAccountLevel((Dictionary<string, object>)dataDic["Leaderboard"]);
            }
            else if (idx == 1)
            {
              mLeaderboardData.LoadGuild((Dictionary<string, object>)dataDic["Leaderboard"]);
            }
            else if (idx == 2)
            {
              mLeaderboardData.LoadGuildWar((Dictionary<string, object>)dataDic["Leaderboard"]);
            }

            // Marks this board's vcards to be queried on the next leaderboard tick.
            mIsQueryVCard[idx] = true;
          }
        }
      }
    }
  }

  void _OnQuerryUsersComplete(JClientV2.JResponse response)
  {
    int idx = mCountLeaderboard % mIsQueryLeaderboard.Length;
    if (response == null || response.Error > 0)
    {
      // Nothing Popup. Try again.
      mIsQueryVCard[idx] = true;
    }
    else
    {
      Dictionary<string, object> dic = response.DecodeDataAsDic();
      if (dic != null && mNewVCardIDs != null)
      {
        mListUserVCard.Clear();

        // Only ids listed in mNewVCardIDs that have a map in the response become cards; null ids
        // and missing or null entries are skipped before caching.
        for (int i = 0 ; i < mNewVCardIDs.Length ; i++)
        {
          string id = mNewVCardIDs[i];
          if(id != null && dic.ContainsKey(id))
          {
            Dictionary<string, object> dicData = (Dictionary<string, object>)dic[id];
            if (dicData != null)
            {
              mListUserVCard.Add(new JUserVCard(id, dicData));
            }
          }
        }

        JServerManager.Instance.VcardManager.CacheUserVCards(mListUserVCard);
      }
    }
  }

  void _OnQuerryGuildsComplete(JClientV2.JResponse response)
  {
    int idx = mCountLeaderboard % mIsQueryLeaderboard.Length;
    if (response == null || response.Error > 0)
    {
      // Nothing Popup. Try again.
      mIsQueryVCard[idx] = true;
    }
    else
    {
      Dictionary<string, object> dic = response.DecodeDataAsDic();
      if (dic != null && mNewVCardIDs != null)
      {
        // Same steps as the user handler, for guild cards.
        mListGuildVCard.Clear();
        for (int i = 0; i < mNewVCardIDs.Length; i++)
        {
          string id = mNewVCardIDs[i];
          if (id != null && dic.ContainsKey(id))
          {
            Dictionary<string, object> dicData = (Dictionary<string, object>)dic[id];
            if (dicData != null)
            {
              mListGuildVCard.Add(new JGuildVCard(id, dicData));
            }
          }
        }

        JServerManager.Instance.VcardManager.CacheGuildVCards(mListGuildVCard);
      }
    }
  }

  bool isSameAccountLoginShowed;
  void CheckSameAccountLogin()
  {
    // The popup is shown once per entry; closing it logs out, ends the chat connection and returns
    // to the DLC panel.
    if (JServerManager.Instance.ChatManager.IsSameAccountLogin && isSameAccountLoginShowed == false)
    {
      CDialog1ButtonPopup popupDialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
      popupDialog.SetContent(CLanguageManager.LoadKey("_main_titleAlreadyLogin"), CLanguageManager.LoadKey("_main_contentAlreadyLogin"), CLanguageManager.LoadKey("_main_btnClose"));

      popupDialog.SetAction(() =>
        {
          JServerConnector.GetInstance().Logout();
          JServerManager.Instance.ChatManager.EndConnect();
          CUGUIManager.Instance.ShowPanelOfScene("DLCPanel", true);
        });

      isSameAccountLoginShowed = true;
    }
  }

  /// <summary>
  /// Runs every 30 frames. Each board goes through three stages across ticks: request the board if
  /// empty, query its vcards once they are flagged, then show cached avatars. A board stays on
  /// screen until mCountShowTime reaches 49, then mCountLeaderboard moves to the next board. A
  /// board with no cached cards never advances the counter.
  /// </summary>
  void UpdateLeaderboard()
  {
    int showInterval = 50;
    int showAmount = 3;
    int idx;

    if (mCountLeaderboard % mIsQueryLeaderboard.Length == 0)
    {
      idx = 0;

      if (mLeaderboardData.ListAccountLevel.Count == 0 && !mIsQueryLeaderboard[idx])
      {
        mIsQueryLeaderboard[idx] = true;
        _OnLeaderboardLoad("acclevel", showAmount);
      }
      else
      {
        // Requires at least one account-level entry before querying or showing cards.
        if (mLeaderboardData.ListAccountLevel.Count > idx)
        {
          if (mIsQueryVCard[idx])
          {
            mIsQueryVCard[idx] = false;
            _OnQuerryUsers(mLeaderboardData.GetAccountLevelIDs(showAmount));
          }
          else
          {
            JServerManager.Instance.VcardManager.GetExistedUserVCards(mLeaderboardData.GetAccountLevelIDs(showAmount), mListUserVCard2);
            if (mListUserVCard2.Count > 0)
            {
              // On ticks where mCountShowTime is a multiple of 50 the buffer is emptied first, so
              // the loop below hides every slot on that tick.
              if (mCountShowTime % showInterval == 0)
              {
                mListUserVCard2.Clear();
              }

              for (int i = 0; i < mListUserVCard2.Count; i++)
              {
                if (i < mTopAvatars.Length)
                {
                  mTopAvatars[i].transform.parent.gameObject.SetActive(true);
                  mTopAvatars[i].sprite = mListUserVCard2[i].AvatarInfo.Image;
                }
              }

              // Slots past the number of cards are hidden, e.g. two cards with three slots hides
              // slot 2.
              for (int i = mListUserVCard2.Count; i < mTopAvatars.Length; i++)
              {
                mTopAvatars[i].transform.parent.gameObject.SetActive(false);
              }

              mCountShowTime++;
              // Counting from 0, the 49th increment hits 49, so after 49 display ticks the count
              // resets and the next board starts.
              if (mCountShowTime % showInterval == (showInterval - 1))
              {
                mCountShowTime = 0;
                mCountLeaderboard++;
              }
            }
          }
        }
      }
    }
    else if (mCountLeaderboard % mIsQueryLeaderboard.Length == 1)
    {
      idx = 1;

      if (mLeaderboardData.ListGuild.Count == 0 && !mIsQueryLeaderboard[idx])
      {
        mIsQueryLeaderboard[idx] = true;
        _OnLeaderboardLoad("guild_gp", showAmount);
      }
      else
      {
        // The guild branch mirrors the account-level one, with guild ids and guild vcards.
        if (mLeaderboardData.ListGuild.Count > 0)
        {
          if (mIsQueryVCard[idx])
          {
            mIsQueryVCard[idx] = false;
            _OnQuerryGuilds(mLeaderboardData.GetGuildIDs(showAmount));
          }
          else
          {
            JServerManager.Instance.VcardManager.GetExistedGuildVCards(mLeaderboardData.GetGuildIDs(showAmount), mListGuildVCard2);
            if (mListGuildVCard2.Count > 0)
            {
              if (mCountShowTime % showInterval == 0)
              {
                mListGuildVCard2.Clear();
              }

              for (int i = 0; i < mListGuildVCard2.Count; i++)
              {
                if (i < mTopAvatars.Length)
                {
                  mTopAvatars[i].transform.parent.gameObject.SetActive(true);
                  mTopAvatars[i].sprite = mListGuildVCard2[i].AvatarInfo.Image;
                }
              }

              for (int i = mListGuildVCard2.Count; i < mTopAvatars.Length; i++)
              {
                mTopAvatars[i].transform.parent.gameObject.SetActive(false);
              }

              mCountShowTime++;
              if (mCountShowTime % showInterval == (showInterval - 1))
              {
                mCountShowTime = 0;
                mCountLeaderboard++;
              }
            }
          }
        }
      }
    }
  }

  void LoadGuildWarEndTime()
  {
    // End time and server time are in milliseconds; the division truncates to whole seconds, e.g.
    // 90,500 ms left shows 90 seconds.
    if (JUserProfile.Instance.Guild.War._ID != string.Empty && JUserProfile.Instance.Guild.War.State == "playing")
    {
      int seconds = (int)((JUserProfile.Instance.Guild.War.EndTime - JTimeManager.GetServerTimeNow()) / 1000L);
      if (seconds > 0)
      {
        if(mAnimator != null)
        {
          mAnimator.SetBool("GuildWar", true);
        }
        mGuildWarEndTime.transform.parent.gameObject.SetActive(true);
        mGuildWarEndTime.text = CGameUtility.ConvertTime(seconds);

        return;
      }
    }

    // With no running war or no time left, a guild refresh is requested only when the guild
    // manager reports one is needed. The animator flag and countdown are then turned off.
    if (JGuildManager.IsNeedUpdateGuildWar())
    {
      JServerManager.Instance.GuildManager.GetGuild(_OnLoadGuildWarComplete);
    }
    if(mAnimator != null)
    {
      mAnimator.SetBool("GuildWar", false);
    }
    mGuildWarEndTime.transform.parent.gameObject.SetActive(false);
  }

  void LoadEventInfo()
  {
    List<JEventManager.JGameEvent> eventList = new List<JEventManager.JGameEvent>();
    JServerManager.Instance.EventManager.GetActiveEvent(eventList);

    // hide all
    HideEvent(mCampaign.gameObject);
    HideEvent(mCrusade.gameObject);
    HideEvent(mAssault.gameObject);
    HideEvent(mArena.gameObject);
    HideEvent(mGuildWar.gameObject);

    if (eventList.Count > 0)
    {
      for (int i = 0; i < eventList.Count; i++)
      {
        // Only announcement events can show badges; other event types are ignored.
        JEventManager.JAnnouEvent announcement = eventList[i] as JEventManager.JAnnouEvent;
        if (announcement != null)
        {
          ShowEvent(announcement, mCampaign.gameObject);
          ShowEvent(announcement, mCrusade.gameObject);
          ShowEvent(announcement, mAssault.gameObject);
          ShowEvent(announcement, mArena.gameObject);
          ShowEvent(announcement, mGuildWar.gameObject);
        }
      }
    }
  }

  // hide jumping icon
  void HideEvent(GameObject go)
  {
    GameObject gObj = CGameUtility.FindObjectChild(go, "Event");
    if (gObj != null)
      gObj.SetActive(false);
  }

  // show jumping icon
  void ShowEvent(JEventManager.JAnnouEvent eventData, GameObject go)
  {
    GameObject gObj = CGameUtility.FindObjectChild(go, "Event");
    if(gObj != null)
    {
      Image img = CGameUtility.FindObjectChild(gObj, "imgEvent").GetComponent<Image>();
      Text txt = CGameUtility.FindObjectChild(gObj, "Text").GetComponent<Text>();
      string avatar;
      string strName;
      // The event config is looked up by the button's GameObject name, such as "Campaign". The
      // badge is turned on only when an entry matches.
      if (eventData.mainMenuEvent != null && eventData.mainMenuEvent.GetEvent(go.name, out avatar, out strName))
      {
        gObj.SetActive(true);
        img.sprite = CUGUIAssetManager.LoadAvatar(avatar);
        txt.text = strName;
      }
    }
  }

  void SendAccountLoginAnalyticReport()
  {
    {
      string category = "Account";
      string action = "Daily login";
      // The label is the profile name with every "anonymous:" removed.
      string label = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
      long value = 1;

      // The level is padded to three digits (7 gives "007", 42 gives "042", 150 stays "150") and
      // VIP to two (5 gives "05").
      string userLv = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
      userLv = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : userLv;

      string vipLv = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();

      string username = JUserProfile.Instance.Name;

      // The date is taken from server time in milliseconds and written as yyyyMMdd, e.g. 20240305.
      DateTime dt = JCore.JSystem.FromMillisecondsSinceUnixEpoch(JTimeManager.GetServerTimeNow());
      string year = dt.Year.ToString();
      string month = dt.Month < 10 ? "0" + dt.Month.ToString() : dt.Month.ToString();
      string day = dt.Day < 10 ? "0" + dt.Day.ToString() : dt.Day.ToString();
      string date = year + month + day;

      CAccountDailyLoginReportData reportData = new CAccountDailyLoginReportData(category, action, label, value, userLv, vipLv, username, date);
      // The rule and the data are appended to two parallel lists, so they are kept at matching
      // indexes.
      CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportAccountDailyLogin);
      CAnalyticReportManager.Instance.AnalyticReportDataList.Add(reportData);
    }
  }
}
