/*
 * Shows a crusade node's details and lets the player pick a saved party and start a match on that
 * node. OnInit finds or creates the panel and caches its widgets. OnEnter wires the buttons and
 * fills the enemy icons from the node and the profile. It then loads the currently cached party.
 * Party arrows move a wrap-around index kept in CUserCache, and GO runs a chain of team checks
 * before _OnClickYes requests a match. _OnRequestMatchComplete parses the server reply and
 * switches to the play scene. Enemy and party icons are taken from the UGUI pool and handed back
 * on exit or hide, so each entry must be matched by one of those.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup panel driven by the UGUI state machine through the OnInit, OnEnter, OnUpdateUGUI, OnExit
/// and OnInvisible overrides.
/// </summary>
public class CCrusadeNodePopup : CUGUIBase
{
    private CUGUIButtonBasic dim;
    private CUGUIButton exit;
    private CUGUIButton go;
    private GameObject mGoDisable;
    private GameObject icon;
    
    private Text txtEnergy;
    /// <summary>
    /// Pooled icons for the node's enemies; ReturnEnemyParty gives them back to the pool and
    /// empties the list.
    /// </summary>
    private List<CUGUIButtonCharacter> listIcon;
    /// <summary>
    /// Pooled icons for the chosen party's members; ReturnTeamParty gives them back before every
    /// reload so icons do not pile up.
    /// </summary>
    private List<CUGUIButtonCharacter> mTeamParty;

    private int chapID;
    /// <summary>
    /// Set through SetNodeID and read by OnEnter, LoadEnemyInfo and the GO and party-change
    /// handlers, so it must be assigned before the popup is entered.
    /// </summary>
    private JNodeInfo nodeInfo;

    private GameObject mCharacterParty;
    private Text mPartyTitle;
    private GameObject mCharacterPartyInfoView;
    private CUGUIButtonBasic mChangePartyBtn;
    private CUGUIButtonBasic mPartyLeftBtn;
    private CUGUIButtonBasic mPartyRightBtn;
    private Text mEnemyTitle;

    private GameObject mPartyGrid;
    /// <summary>
    /// Indicator objects kept in step by index with mPartyGridOffList; entry i of both lists
    /// belongs to the same grid child.
    /// </summary>
    private List<GameObject> mPartyGridOnList;
    private List<GameObject> mPartyGridOffList;


    /// <summary>
    /// Party index this popup reads selected characters from; Refresh and SetPartyData keep it
    /// equal to the index stored in CUserCache.
    /// </summary>
    private int m_LastCrusadeTeamPartyIndex;
    /// <summary>
    /// Highest valid party index, which is the configured party count minus one; SetPartyData wraps
    /// at 0 and at this value.
    /// </summary>
    private int mNumOfPartiesForAPByIndex;

    public CCrusadeNodePopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state, string.Empty)
    { }

    public override void OnInit()
    {
        base.OnInit();

        // The panel is looked up first and only created from its prefab when it is absent, so
        // repeated inits reuse the same object.
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCrusadeNode");
        if (ParentPanel == null)
        {
            OnCreate("PopupCrusadeNode");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCrusadeNode");
        }
        dim = CGameUtility.FindObject(ParentPanel, "Dim").GetComponent<CUGUIButtonBasic>();
        exit = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();
        go = CGameUtility.FindObject(ParentPanel, "GO").GetComponent<CUGUIButton>();
        // Overlay under the GO button; _LoadTeamParty hides it when the party's first slot is
        // filled, and _OnClickYes shows it once a request is sent.
        mGoDisable = CGameUtility.FindObject(go.gameObject, "Disable");

        icon = CGameUtility.FindObject(ParentPanel, "Icon");

        txtEnergy = CGameUtility.FindObject(ParentPanel, "TextEnergy").GetComponent<Text>();

        mCharacterParty = CGameUtility.FindObject(ParentPanel, "CharacterParty");
        mPartyTitle = CGameUtility.FindObject(mCharacterParty, "txtParty").GetComponent<Text>();
        mCharacterPartyInfoView = CGameUtility.FindObject(mCharacterParty, "Character");
        mChangePartyBtn = CGameUtility.FindObject(mCharacterParty, "Btn_SetupParty").GetComponent<CUGUIButtonBasic>();
        mPartyLeftBtn = CGameUtility.FindObject(mCharacterParty, "Left").GetComponent<CUGUIButtonBasic>();
        mPartyRightBtn = CGameUtility.FindObject(mCharacterParty, "Right").GetComponent<CUGUIButtonBasic>();

        mEnemyTitle = CGameUtility.FindObject(ParentPanel, "EnemyTitle").GetComponent<Text>();

        mPartyGrid = CGameUtility.FindObject(mCharacterParty, "PartyGrid");
        mPartyGridOnList = new List<GameObject>();
        mPartyGridOffList = new List<GameObject>();
        // A grid child is added only when it has both an On and an Off child, so the two lists
        // always have the same length and matching indices.
        for (int i = 0; i < mPartyGrid.transform.childCount; i++)
        {
            GameObject PartyGridItem = mPartyGrid.transform.GetChild(i).gameObject;
            GameObject PartyGridOn = CGameUtility.FindObject(PartyGridItem, "On");
            GameObject PartyGridOff = CGameUtility.FindObject(PartyGridItem, "Off");
            if (PartyGridOn != null && PartyGridOff != null)
            {
                mPartyGridOnList.Add(PartyGridOn);
                mPartyGridOffList.Add(PartyGridOff);
            }
        }
    }

    public override void OnEnter()
    {
        // Listeners are added on every entry and removed in OnExit or OnInvisible, so handlers do
        // not stack across openings.
        ParentPanel.SetActive(true);

        dim.OnButtonClick.AddListener(OnClickClose);
        exit.OnButtonClick.AddListener(OnClickClose);
        mChangePartyBtn.OnButtonClick.AddListener(OnClickChangeParty);
        mPartyLeftBtn.OnButtonClick.AddListener(OnClickPartyLeft);
        mPartyRightBtn.OnButtonClick.AddListener(OnClickPartyRight);

        icon.SetActive(false);
        // Reads nodeInfo at once, so SetNodeID has to be called before the popup enters.
        txtEnergy.text = nodeInfo.RequiredEnergy.ToString();

        // The icon lists are created before LoadEnemyInfo and Refresh because SetEnemyUI and
        // _LoadTeamParty add to them.
        listIcon = new List<CUGUIButtonCharacter>();
        mTeamParty = new List<CUGUIButtonCharacter>();
        
        LoadEnemyInfo();
        
        go.OnButtonClick.AddListener(_OnClickGO);

        Localize();
        // Localize runs first so the party title shows the cached index; Refresh then reloads the
        // index and draws the party and its indicator.
        Refresh();
    }

    private void Localize() 
    {
        int currentCrusadeTeamPartyIndex = CUserCache.GetCrusadeTeamPartyIndex();
        // The stored index counts from zero and the title from one, so index 0 shows as "<title>
        // 1".
        mPartyTitle.text = CLanguageManager.LoadKey("_cs_partyTitle") + " " + (currentCrusadeTeamPartyIndex + 1);
        mEnemyTitle.text = CLanguageManager.LoadKey("_cs_txtEnemyTitle");
    }

    /// <summary>
    /// Finds this node in the profile's crusade node list and stops at the first match. With no
    /// saved enemy statuses it draws the node's description lists. Otherwise it matches each saved
    /// status to a config enemy by Index and draws that enemy with its saved HP and fury. If the
    /// node is not found, no enemy icons are drawn.
    /// </summary>
    void LoadEnemyInfo()
    {
        // Runs before the loop below, which reads CrusadeNodeConfig.Enemies.
        CDataManager.Instance.LoadFakeLogicNode(nodeInfo.LogicID);
        List<JCrusadeNode> listNode = JUserProfile.Instance.Crusade.ListNode;
        for (int i = 0; i < (int)listNode.Count; i++)
        {
            if (listNode[i]._ID == nodeInfo._ID)
            {
                List<JCharacterStatus> listCharacterStatus = listNode[i].ListCharacterStatus;
                if (listCharacterStatus == null)
                {
                    listCharacterStatus = new List<JCharacterStatus>();
                }

                // Reached both when the node has a null status list and when it has an empty one.
                if (listCharacterStatus.Count == 0)
                {
                    int j;
                    // The ID, grade and star lists are read with the same index j, so they are
                    // expected to have the same length.
                    for (j = 0; j < nodeInfo.ListDescriptionCharacterID.Count; j++)
                    {
                        JCharacterInfo characterInfo = CDataManager.Instance.GetCharacterInfo(nodeInfo.ListDescriptionCharacterID[j]);
                        SetEnemyUI(characterInfo, nodeInfo.ListDescriptionCharacterID[j], nodeInfo.ListDescriptionCharacterGrade[j], nodeInfo.ListDescriptionCharacterStar[j], null);
                    }
                }
                else
                {
                    int k;
                    for (k = 0; k < (int)listCharacterStatus.Count; k++)
                    {
                        int z;
                        // Every config enemy whose Index equals the status Index gets an icon, so
                        // more than one match draws more than one icon for that status.
                        for (z = 0; z < CDataManager.Instance.CrusadeNodeConfig.Enemies.Length; z++)
                        {

                            CNodeCharacterInfo nodeCharInfo = CDataManager.Instance.CrusadeNodeConfig.Enemies[z];
                            if (nodeCharInfo.Base.Index == listCharacterStatus[k].Index)
                            {
                                JCharacterInfo characterInfo = CDataManager.Instance.GetCharacterInfo(nodeCharInfo.Base.ID);
                                SetEnemyUI(characterInfo, nodeCharInfo.Base.ID, nodeCharInfo.Base.Grade, nodeCharInfo.Base.Star, listCharacterStatus[k]);
                            }
                        }
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Takes a pooled SampleHeroV2 icon, puts it under ListHero and fills it. With charInfo it uses
    /// SetInfo. Without it, the element, avatar, grade and star are looked up from charID. With no
    /// status the icon shows health 1 and fury -1.
    /// </summary>
    void SetEnemyUI(JCharacterInfo charInfo, string charID, int charGrade, int charStar, JCharacterStatus charStatus)
    {
        GameObject heroList = CGameUtility.FindObject(ParentPanel, "ListHero");

        GameObject heroItem = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
        heroItem.SetActive(false);
        // Passing false keeps the prefab's local layout instead of its world position when moving
        // it under the list.
        heroItem.transform.SetParent(heroList.transform, false);
        listIcon.Add(heroItem.GetComponent<CUGUIButtonCharacter>());

        // Appended just above, so the last list entry is always the icon being set up here.
        listIcon[listIcon.Count - 1].gameObject.SetActive(true);

        if (charInfo != null)
        {
            listIcon[listIcon.Count - 1].Init(false);
            listIcon[listIcon.Count - 1].LoadDefeault();
            listIcon[listIcon.Count - 1].SetInfo(charInfo);
        }
        else
        {
            listIcon[listIcon.Count - 1].Init(false);
            listIcon[listIcon.Count - 1].LoadDefeault();
            listIcon[listIcon.Count - 1].SetElement(CUGUIAssetManager.LoadAvatarElement(CDataManager.Instance.GetCharacterData(charID, true)._elemental));
            listIcon[listIcon.Count - 1].SetAvatar(CDataManager.Instance.QuickLookupAvatar(charID));
            listIcon[listIcon.Count - 1].SetGrade(charGrade);
            listIcon[listIcon.Count - 1].SetStar(charStar);
        }
        if (charStatus != null)
        {
            listIcon[listIcon.Count - 1].SetHeath(charStatus.HP);
            listIcon[listIcon.Count - 1].SetFury(charStatus.Fury);
        }
        else
        {
            listIcon[listIcon.Count - 1].SetHeath(1f);
            listIcon[listIcon.Count - 1].SetFury(-1f);
        }
    }

    public override bool OnVisible()
    {
        return true;
    }

    public override void OnUpdateUGUI(float deltaTime) 
    {
        // Escape closes the popup the same way the close button does, except during the tutorial,
        // where it does nothing.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!JUserProfile.Instance.IsTutorial())
            {
                OnClickClose(null);
            }
        }
    }

    public override void OnExit()
    {
        // Remove event
        dim.OnButtonClick.RemoveAllListeners();
        exit.OnButtonClick.RemoveAllListeners();
        mChangePartyBtn.OnButtonClick.RemoveAllListeners();
        mPartyLeftBtn.OnButtonClick.RemoveAllListeners();
        mPartyRightBtn.OnButtonClick.RemoveAllListeners();
        go.OnButtonClick.RemoveAllListeners();

        // Clears both icon lists; OnInvisible repeats the same teardown so hiding the popup also
        // hands back the pooled icons.
        ReturnEnemyParty();
        ReturnTeamParty();
    }

    public override bool OnInvisible()
    {
        // Remove event
        dim.OnButtonClick.RemoveAllListeners();
        exit.OnButtonClick.RemoveAllListeners();
        mChangePartyBtn.OnButtonClick.RemoveAllListeners();
        mPartyLeftBtn.OnButtonClick.RemoveAllListeners();
        mPartyRightBtn.OnButtonClick.RemoveAllListeners();
        go.OnButtonClick.RemoveAllListeners();

        ReturnEnemyParty();
        ReturnTeamParty();
        return true;
    }

    /// <summary>
    /// Used as the expired-package dialog action: it resets the crusade level ID to 0 and goes back
    /// to the package panel.
    /// </summary>
    void _OnClickReturnCrusade() 
    {
        JUserProfile.Instance.Crusade.SetCurrentLevelID(0);
        CUGUIManager.Instance.ShowPanelOfScene("CrusadePackagePanel", true);
    }

    /// <summary>
    /// Stores the node ID, opens the team selection panel and then sets this popup's own state to
    /// OnExit so it closes.
    /// </summary>
    void OnClickChangeParty(UnityEngine.EventSystems.PointerEventData arg0) 
    {
        // Set current crusade node id
        CUserCache.SetCrusadeCurrentNodeID(nodeInfo._ID);

        // Go to team selection panel
        CUGUIManager.Instance.ShowPanelOfScene("TeamSelectionPanel", true);
        this.State = CUGUIManager.UGUIState.OnExit;
    }

    /// <summary>
    /// Moves the party index by changeValue and wraps it. With three parties (max index 2), left at
    /// 0 gives -1, which becomes 2, and right at 2 gives 3, which becomes 0. It then saves the
    /// index to the cache, swaps the party icons and the indicator, and rewrites the title.
    /// </summary>
    void SetPartyData(int changeValue) 
    {
        m_LastCrusadeTeamPartyIndex += changeValue;
        if (m_LastCrusadeTeamPartyIndex < 0)
        {
            m_LastCrusadeTeamPartyIndex = mNumOfPartiesForAPByIndex;
        }
        else if(m_LastCrusadeTeamPartyIndex > mNumOfPartiesForAPByIndex)
        {
            m_LastCrusadeTeamPartyIndex = 0;
        }

        // Set party ID to cache 
        CUserCache.SetCrusadeTeamPartyIndex(m_LastCrusadeTeamPartyIndex);
        // Old icons must go back to the pool before _LoadTeamParty adds the new party's icons.
        ReturnTeamParty();
        _LoadTeamParty();
        _LoadTeamPartyIndicator();

        int currentCrusadeTeamPartyIndex = CUserCache.GetCrusadeTeamPartyIndex();
        mPartyTitle.text = CLanguageManager.LoadKey("_cs_partyTitle") + " " + (currentCrusadeTeamPartyIndex + 1);
    }

    void OnClickPartyLeft(UnityEngine.EventSystems.PointerEventData arg0) 
    {
        SetPartyData(-1);
    }

    void OnClickPartyRight(UnityEngine.EventSystems.PointerEventData arg0) 
    {
        SetPartyData(1);
    }

    void OnClickClose(UnityEngine.EventSystems.PointerEventData arg0)
    {
        this.State = CUGUIManager.UGUIState.OnExit;
    }

    /// <summary>
    /// Checks stop at the first match in this order: empty party, all dead, some dead, too few
    /// members, no suggested hero; a clean team goes straight to _OnClickYes. Accepting one of the
    /// two-button warnings also calls _OnClickYes, so the checks after it are not run. For example,
    /// 3 members with 1 dead shows the some-dead warning, and Yes sends the request without the
    /// fullness or suggested-hero checks.
    /// </summary>
    private void _OnClickGO(UnityEngine.EventSystems.PointerEventData arg)
    {
        // Set current crusade node id
        CUserCache.SetCrusadeCurrentNodeID(nodeInfo._ID);

        int currentCrusadeTeamPartyIndex = CUserCache.GetCrusadeTeamPartyIndex();
        string[] selectedCharsID = CUserCache.GetCrusadeTeamParty(currentCrusadeTeamPartyIndex);
        // An empty array or an empty first slot both count as no party chosen.
        if (selectedCharsID.Length > 0 && !selectedCharsID[0].Equals(string.Empty))
        {
            // check if all hero is dead
            int numOfHeroDead = GetNumOfHeroDead(selectedCharsID);
            if (numOfHeroDead == selectedCharsID.Length)
            {
                // ALL DEAD
                ShowPopupTeamAllDead();
            }
            // Incase there is at least 1 dead hero
            else if (numOfHeroDead > 0)
            {
                // SOME DEAD
                ShowPopupTeamMemberDead();
            }
            // Check if there is not enough Character for play
            else if (!_CheckFull(selectedCharsID))
            {
                // WARNING: NOT ENOUGH 3 HERO / 5 HERO - TO CRUSADE / CAMPAIGN
                ShowPopupTeamNotReady();
            }
            else if (!CheckSuggestedHero(selectedCharsID))
            {
                // WARNING: NO SELECTED HERO IN TEAM SUGGESTED HERO
                ShowPopupNotSuggestedChar();
            }
            else
            {
                _OnClickYes();
            }
        }
        // User not choose any char
        else
        {
            ShowPopupNotChooseParty();
        }
    }

    /// <summary>
    /// Handles the match-request reply. Error codes 408, 409 and any other nonzero value show a
    /// dialog, and processing still goes on to the checks below. A null reply or a reply without
    /// seed and _id hides the loading popup, is logged and stops. Code 412, in the reply or as
    /// errCode, shows the expired-package dialog instead.
    /// </summary>
    void _OnRequestMatchComplete(int errCode, JClientV2.JResponse res)
    {
        if (errCode == 408)
        {
            CDialog1ButtonPopup ui = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup") as CDialog1ButtonPopup;
            ui.SetContent("TIME OUT", "Request are taking too long\nPlease check your network", "Close");
        }
        else if (errCode == 409)
        {
            CDialog1ButtonPopup ui = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup") as CDialog1ButtonPopup;
            ui.SetContent("BUSY", "This opponent is fighting\nPlease go back later", "Close");
        }
        else if (errCode != 0)
        {
            CDialog1ButtonPopup ui = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup") as CDialog1ButtonPopup;
            ui.SetContent("ERROR", "Something wrong", "Close");
        }

        if (res == null)
        {
            CUGUIManager.Instance.HideLoading();
            Debug.LogError("OnMatchStart Failed (code=" + errCode + ")");
            return;
        }
        // This path returns without HideLoading; the dialog's action calls _OnClickReturnCrusade,
        // which goes back to the package panel.
        if (res.Error == 412 || errCode == 412)
        {
            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
            popup.SetContent(CLanguageManager.LoadKey("_cs_titleExpiredPackage"), CLanguageManager.LoadKey("_cs_contentExpiredPackage"), CLanguageManager.LoadKey("_main_btnClose"));
            popup.SetAction(_OnClickReturnCrusade);
            return;
        }

        Dictionary<string, object> dic = res.DecodeDataAsDic();
        if (dic == null)
        {
            CUGUIManager.Instance.HideLoading();
            Debug.LogError(" OnMatchStart Failed! 1");
            return;
        }
        if (!dic.ContainsKey("seed") || !dic.ContainsKey("_id"))
        {
            CUGUIManager.Instance.HideLoading();
            Debug.LogError(" OnMatchStart Failed! 2");
            return;
        }

        // Update profile
        if (dic.ContainsKey("profile"))
        {
            Dictionary<string, object> profile = dic["profile"] as Dictionary<string, object>;
            if (profile != null)
            {
                JUserProfile.Instance.UpdateProfile(profile);
            }
        }

        // Stop playing music.
        CAudioManager.Instance.StopMusic2D(true, 1.0f);

        // Load AttackTeam
        MOBA.EGameMode gameMode = CUserCache.GetGameMode();
        // Only Crusade and Campaign modes load match info and switch scene; any other mode stops
        // after the music call.
        switch (gameMode)
        {
            case MOBA.EGameMode.Crusade:
                {
                    int seed = int.Parse(dic["seed"].ToString());
                    string matchID = dic["_id"].ToString();

                    // Cache the attack team
                    string[] selectedCharsID = _GetSelectedHeroIDs();
                    Dictionary<string, object> extraJson = null;
                    if (dic.ContainsKey("extra"))
                    {
                        extraJson = dic["extra"] as Dictionary<string, object>;
                    }

                    CUserCache.SetCrusadeTeamAttack(selectedCharsID);
                    CDataManager.Instance.LoadCrusadeMatchInfo(matchID, seed, CUserCache.GetCrusadeCurrentNodeID(), selectedCharsID, extraJson);
                    CUGUIManager.Instance.SwitchPlayScene(CDataManager.Instance.CrusadeMatchInfo.NodeInfo.SceneID);
                }
                break;

            case MOBA.EGameMode.Campaign:
                {
                    int seed = int.Parse(dic["seed"].ToString());
                    string matchID = dic["_id"].ToString();

                    // Cache the attack team
                    CUserCache.SetCampaignTeamAttack(_GetSelectedCharIDs());
                    Dictionary<string, object> extraJson = null;
                    if (dic.ContainsKey("extra"))
                    {
                        extraJson = dic["extra"] as Dictionary<string, object>;
                    }

                    CDataManager.Instance.LoadCampaignMatchInfo(matchID, seed, CUserCache.GetCampaignCurrentNodeID(), _GetSelectedCharIDs(), new string[] { }, extraJson);
                    CUGUIManager.Instance.SwitchPlayScene(CDataManager.Instance.CampaignMatchInfo.NodeInfo.SceneID);
                }
                break;
        }
    }

    /// <summary>
    /// Reloads the party index from the cache and turns the configured party count into the highest
    /// index, so SetPartyData has its wrap bounds. It then draws the current party and indicator.
    /// </summary>
    void Refresh()
    {
        m_LastCrusadeTeamPartyIndex = CUserCache.GetCrusadeTeamPartyIndex();
        mNumOfPartiesForAPByIndex = CDataManager.Instance.GameplayConfig.NumOfPartiesForAP - 1;

        mPartyLeftBtn.SetActive(true);
        mPartyRightBtn.SetActive(true);

        _LoadTeamParty();
        _LoadTeamPartyIndicator();
    }

    public void ReturnTeamParty()
    {
        // Walking backwards means removing entry i never moves an entry that is still to be
        // visited.
        for (int i = mTeamParty.Count - 1; i >= 0; --i)
        {
            CPoolerManager.Instance.ReturnUGUI(mTeamParty[i].gameObject);
            mTeamParty.Remove(mTeamParty[i]);
        }
    }

    public void ReturnEnemyParty()
    {
        for (int i = listIcon.Count - 1; i >= 0; --i)
        {
            CPoolerManager.Instance.ReturnUGUI(listIcon[i].gameObject);
            listIcon.Remove(listIcon[i]);
        }
    }

    /// <summary>
    /// In Crusade mode a party fails only when it has fewer than 3 members and the crusade's
    /// character-status list has more entries than the party. For example, 2 members and 5 statuses
    /// fails, while 2 members and 2 statuses passes. Other modes need at least 5 members.
    /// </summary>
    private bool _CheckFull(string[] selectedCharsID) 
    {
        if (CUserCache.GetGameMode() == MOBA.EGameMode.Crusade)
        {
            int numPlayersInNode = JUserProfile.Instance.Crusade.ListCharacterStatus.Count;
            if (selectedCharsID.Length < 3 && numPlayersInNode > selectedCharsID.Length)
            {
                return false;
            }

            return true;
        }
        else
        {
            return selectedCharsID.Length >= 5;
        }
    }

    /// <summary>
    /// In Crusade mode the party passes if any member is in the package's suggested list, or if
    /// there is no list at all. Outside Crusade mode it returns false.
    /// </summary>
    bool CheckSuggestedHero(string[] selectedCharsID)
    {
        if (CUserCache.GetGameMode() == MOBA.EGameMode.Crusade)
        {
            List<string> SuggestedIDs = JUserProfile.Instance.Crusade.PackageInfo.ListSuggestedHero;
            if (SuggestedIDs == null) { return true; }

            for (int i = 0; i < (int)selectedCharsID.Length; i++)
            {
                if (SuggestedIDs.Contains(selectedCharsID[i])) { return true; }
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Counts party members whose crusade status HP is 0 or less. Every selected ID is expected to
    /// have a status, since the result is read without a null check. Outside Crusade mode the count
    /// stays 0.
    /// </summary>
    int GetNumOfHeroDead(string[] selectedCharsID)
    {
        int deadCount = 0;
        if (CUserCache.GetGameMode() == MOBA.EGameMode.Crusade)
        {
            JCrusade crusade = JUserProfile.Instance.Crusade;
            for (int i = 0; i < selectedCharsID.Length; ++i)
            {
                JCharacterStatus charStatus = crusade.GetCharacterStatus(selectedCharsID[i]);
                if (charStatus.HP <= 0)
                {
                    ++deadCount;
                }
            }
            return deadCount;
        }
        return deadCount;
    }

    /// <summary>
    /// Common end point of GO and of the Yes button on the warning popups. It shows the disabled
    /// overlay and removes the GO listeners so a second tap cannot send another request. The node
    /// is looked up by the ID that _OnClickGO stored in the cache.
    /// </summary>
    void _OnClickYes()
    {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.HideTutorial();
        }

        mGoDisable.SetActive(true);
        go.OnButtonClick.RemoveAllListeners();
        JNodeInfo nodeInfo = CDataManager.Instance.GetNodeInfo(CUserCache.GetCrusadeCurrentNodeID());

        // The request sends only hero-prefixed IDs, and _OnRequestMatchComplete receives the
        // reply.
        CCrusadeMode.Instance.OnCrusadeRequestMatch(nodeInfo._ID, _GetSelectedHeroIDs(), _OnRequestMatchComplete);
        CUGUIManager.Instance.ShowPopup("LoadingPopup");
    }

    /// <summary>
    /// Unfiltered IDs of the party at m_LastCrusadeTeamPartyIndex; Campaign mode uses these for its
    /// attack team and match info.
    /// </summary>
    string[] _GetSelectedCharIDs()
    {
        string[] selectedCharsID = CUserCache.GetCrusadeTeamParty(m_LastCrusadeTeamPartyIndex);
        return selectedCharsID;
    }

    /// <summary>
    /// Keeps only non-empty IDs whose first character is 'h'. For example, {"h1", "", "x2"} gives
    /// {"h1"}.
    /// </summary>
    string[] _GetSelectedHeroIDs()
    {
        List<string> ret = new List<string>();
        string[] selectedCharsID = CUserCache.GetCrusadeTeamParty(m_LastCrusadeTeamPartyIndex);

        for (int i = 0; i < selectedCharsID.Length; ++i)
        {
            if (selectedCharsID[i].Length > 0 && selectedCharsID[i][0] == 'h')
            {
                ret.Add(selectedCharsID[i]);
            }
        }

        return ret.ToArray();
    }

    /// <summary>
    /// Adds a pooled icon to mCharacterPartyInfoView for each non-empty slot of the cached party.
    /// Each icon shows level, grade, star, quality, element and the crusade HP and fury. Dead
    /// members are shown in revival state with health and fury -1. It then sets the GO overlay from
    /// the first slot.
    /// </summary>
    public void _LoadTeamParty()
    {
        int currentCrusadeTeamPartyIndex = CUserCache.GetCrusadeTeamPartyIndex();

        // Get selected char IDs for the current party ID
        string[] selectedCharsID = CUserCache.GetCrusadeTeamParty(currentCrusadeTeamPartyIndex);
        for (int i = 0; i < selectedCharsID.Length; ++i)
        {
            if (!selectedCharsID[i].Equals(string.Empty))
            {
                JCharacter character = JUserProfile.Instance.GetCharacter(selectedCharsID[i]);
                GameObject item = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
                CUGUIButtonCharacter btn = item.GetComponent<CUGUIButtonCharacter>();
                mTeamParty.Add(btn);

                // The pooled icon's animation component is disabled before the icon is placed in
                // the party row.
                item.GetComponent<CUGUIAnimation>().enabled = false;
                item.SetActive(false);
                item.transform.SetParent(mCharacterPartyInfoView.transform, false);
                item.SetActive(true);
                // A slot whose character is missing from the profile is removed from the cached
                // party. The method then returns, so later slots are not drawn and the GO overlay
                // keeps its old state.
                if (character != null)
                {
                    btn.Init(false);
                    btn.SetInfo(character.Info);
                }
                // Remove the missing character from the party
                else
                {
                    if (selectedCharsID.Length - 1 < 0)
                    {
                        CUserCache.SetCrusadeTeamParty(null, currentCrusadeTeamPartyIndex);
                    }
                    else
                    {
                        List<string> tmpList = new List<string>();
                        // Copies every slot except i, so the stored party shrinks by one.
                        for (int j = 0; j < selectedCharsID.Length; ++j)
                        {
                            if (j != i)
                                tmpList.Add(selectedCharsID[j]);
                        }
                        CUserCache.SetCrusadeTeamParty(tmpList.ToArray(), currentCrusadeTeamPartyIndex);
                    }
                    return;
                }

                btn.SetSelected(false);
                btn.SetData(null);
                btn.SetEnable(true);
                btn.SetLevel(0);

                JCrusade crusade = JUserProfile.Instance.Crusade;
                JCharacterStatus charStatus = crusade.GetCharacterStatus(character._ID);

                if (charStatus.HP <= 0)
                {
                    btn.SetRevival(true);
                    btn.SetHeath(-1);
                    btn.SetFury(-1);
                    btn.gameObject.SetActive(true);
                }
                else
                {
                    btn.SetRevival(false);
                    btn.SetHeath(charStatus.HP);
                    btn.SetFury(charStatus.Fury);
                    btn.gameObject.SetActive(true);
                }

                string avatarGUIAssetName = "ava_" + selectedCharsID[i];
                btn.SetAvatar(avatarGUIAssetName);
                btn.SetGrade(character.Grade);
                btn.SetStar(character.Star);
                btn.SetQuality(character.Quality);
                btn.SetLevel(character.Level);

                btn.SetElement(CUGUIAssetManager.LoadAvatarElement(character.LevelData._elemental));
            }
        }

        // With an empty array the overlay is left as it was.
        if (selectedCharsID.Length > 0) 
        {
            if (!selectedCharsID[0].Equals(string.Empty))
            {
                mGoDisable.SetActive(false);
            }
            else
            {
                mGoDisable.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Switches every indicator to Off, then only the current index to On. The grid is expected to
    /// have at least as many valid children as parties, since the index is used on the lists
    /// without a bounds check.
    /// </summary>
    public void _LoadTeamPartyIndicator() 
    {
        int currentCrusadeTeamPartyIndex = CUserCache.GetCrusadeTeamPartyIndex();
        for (int i = 0; i < mPartyGridOnList.Count; ++i)
        {
            mPartyGridOnList[i].SetActive(false);
            mPartyGridOffList[i].SetActive(true);
        }
        mPartyGridOnList[currentCrusadeTeamPartyIndex].SetActive(true);
        mPartyGridOffList[currentCrusadeTeamPartyIndex].SetActive(false);
    }

    public void SetChapID(int value)
    {
        chapID = value;
    }

    public void SetNodeID(JNodeInfo value)
    {
        nodeInfo = value;
    }

	// ![0] ALL DEAD
	private void ShowPopupTeamAllDead()
	{
		// A single confirm button only closes the dialog, so an all-dead party cannot start a
		// match.
		CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup");
		string title      = CLanguageManager.LoadKey("_cs_txtTeamAllDead");
		string content    = CLanguageManager.LoadKey("_cs_txtTeamAllDeadContent");
		string button_txt = CLanguageManager.LoadKey("txtCONFIRM");
		popup.SetContent(title, content, button_txt);
	}

	// ![1] SOME DEAD
	private void ShowPopupTeamMemberDead()
	{
		CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup");
		string title         = CLanguageManager.LoadKey("_cs_txtTeamMembersDead");
		string content       = CLanguageManager.LoadKey("_cs_txtTeamMembersDeadContent");
		string button_txtYes = CLanguageManager.LoadKey("txtYes");
		string button_txtNo  = CLanguageManager.LoadKey("txtNo");
		popup.SetContent(title, content, button_txtNo, button_txtYes);
		// The first action is null, so No only closes the dialog; Yes goes on to _OnClickYes.
		popup.SetAction(null, this._OnClickYes);
	}

	// ![2] NOT ENOUGH 3 HERO / 5 HERO - TO CRUSADE / CAMPAIGN
	private void ShowPopupTeamNotReady()
	{
		CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup");
		string title = CLanguageManager.LoadKey("_cs_txtTeamNotFull");
		string content = CLanguageManager.LoadKey("_cs_txtTeamNotFullContent");
		string button_txtYes = CLanguageManager.LoadKey("txtYes");
		string button_txtNo = CLanguageManager.LoadKey("txtNo");
		popup.SetContent(title, content, button_txtNo, button_txtYes);
		popup.SetAction(null, this._OnClickYes);
	}

	// ![3] NOT CHOOSE PARTY ANY HERO
	private void ShowPopupNotChooseParty()
	{
		// A single confirm button only closes the dialog; a party must be picked first.
		CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup");
		string title      = CLanguageManager.LoadKey("_cs_txtNoMemberTitle");
		string content    = CLanguageManager.LoadKey("_cs_txtNoMemberContent");
		string button_txt = CLanguageManager.LoadKey("txtCONFIRM");
		popup.SetContent(title, content, button_txt);
	}

	// ![4] NOT CHOOSE SUGGESTED HERO
	private void ShowPopupNotSuggestedChar()
	{
		CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup");
		string title = CLanguageManager.LoadKey("_cs_txtNoValidHeroesTitle");
		string content = CLanguageManager.LoadKey("_cs_txtNoValidHeroesContent");
		string button_txtYes = CLanguageManager.LoadKey("txtYes");
		string button_txtNo = CLanguageManager.LoadKey("txtNo");
		popup.SetContent(title, content, button_txtNo, button_txtYes);
		popup.SetAction(null, this._OnClickYes);
	}
}
