/*
 * Lets the player fill two attack teams for an assault battle and start the match on the server.
 * OnLoadBegin sizes team A from the player's first stored attack node and enables team B only when
 * both the player and the opponent's defense info have at least two nodes. OnLoadSelection then
 * pre-fills both teams from those stored nodes. Go checks the teams and may ask for confirmation
 * before _OnArenaStart sends them to StartArenaV2. _OnAssaultStartComplete applies the returned
 * profile and match data and then goes back to AssaultPanel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CAssaultAttackForceSelection2DPanel : CTeamSelection2DPanel
{
    public CAssaultAttackForceSelection2DPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) :
        base(id, name, state, prefabName)
    {

    }

    /// <summary>
    /// With no stored attack node, team A is still set up, but with false as its first flag and the
    /// fixed default counts. The first node's NumHero, NumPet and NumFriend only take effect when
    /// that node exists.
    /// </summary>
    public override bool OnLoadBegin()
    {
        var nodeList = JUserProfile.Instance.Assault.ListAttackNode;

        if (nodeList.Count >= 1)
            SetTeamA(true, 3, nodeList[0].NumHero, 2, nodeList[0].NumPet, 1, nodeList[0].NumFriend);
        else
            SetTeamA(false, 3, 3, 2, 2, 1, 0);

        // Team B needs three things together: opponent defense info for the cached level, at least
        // two attack nodes in that info, and at least two player nodes. For example, a player with
        // two nodes against info listing one node still gets team B disabled with the defaults.
        JAssaultDefenseInfo info = CDataManager.Instance.AssaultInfo.GetDefenseInfo(CUserCache.GetArenaOpponentDefenseLevel());
        if (info != null && info.ListAttackNode.Count >= 2 && nodeList.Count >= 2)
            SetTeamB(true, 3, nodeList[1].NumHero, 2, nodeList[1].NumPet, 1, nodeList[1].NumFriend);
        else
            SetTeamB(false, 3, 3, 2, 2, 1, 0);

        SetTeamIcon(2, true, true);
        SetShowCharTeam(true);

        SetShowCharStatus(false);
        return true;
    }

    public override bool OnLoadHero()
    {
        // Clearing before AddRange keeps a repeated load from listing each hero twice.
        ListAllHero.Clear();
        ListAllHero.AddRange(JUserProfile.Instance.ListHero);
        return true;
    }

    public override bool OnLoadPet()
    {
        ListAllPet.Clear();
        ListAllPet.AddRange(JUserProfile.Instance.ListPet);
        return true;
    }

    public override bool OnLoadFriend()
    {
        // The friend pool is cleared and left empty, so no friends can be picked on this screen.
        ListAllFriend.Clear();
        return true;
    }

    public override bool OnLoadSelection()
    {
        // Both selections are rebuilt from the stored nodes on every load, discarding any unsaved
        // picks.
        ListCharacterTeamA.Clear();
        ListCharacterTeamB.Clear();

        var nodeList = JUserProfile.Instance.Assault.ListAttackNode;
        //Force A
        if (nodeList.Count >= 1)
        {
            ListCharacterTeamA.AddRange(JUserProfile.Instance.Assault.ListAttackNode[0].ListCharacterID);
        }

        if (nodeList.Count >= 2)
        {
            //Force B
            List<string> listTeamB = JUserProfile.Instance.Assault.ListAttackNode[1].ListCharacterID;

            //Exclude teamA
            for (int i = 0; i < listTeamB.Count; i++)
            {
                // Team B is checked only against team A, not against itself. For example, A = [h1,
                // h2] and stored B = [h2, h3] gives B = [h3].
                if (ListCharacterTeamA.Contains(listTeamB[i]) == false)
                {
                    ListCharacterTeamB.Add(listTeamB[i]);
                }
            }
        }

        SetTeam(MOBA.ETeam.TeamA, true);

        return true;
    }

    public override bool OnLoadEnd()
    {
        OnSetFirstTab(ETab.All);

        return true;
    }

    public override void OnClickBack(PointerEventData arg0)
    {
        // In tutorial mode the tutorial manager is told about the back press first; the return to
        // AssaultPanel happens either way.
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this, "back");
        }
        CUGUIManager.Instance.ShowPanelOfScene("AssaultPanel", true);
    }

    public override void OnClickGo(PointerEventData arg0)
    {
        // An empty team takes priority. The dialog appears only when SwitchToEmptyTeam returns
        // false. Teams that are filled but not full need a Yes on the two-button popup, whose No
        // action is null. Full teams start at once.
        if (CheckTeamEmpty(MOBA.ETeam.TeamA) || CheckTeamEmpty(MOBA.ETeam.TeamB))
        {
            if (!SwitchToEmptyTeam())//if not swap to some slot is empty that switched
            {
                CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
                popup.SetContent(CLanguageManager.LoadKey("_ch_titleTeamEmpty"),
                    CLanguageManager.LoadKey("_ch_contentTeamEmpty"),
                    CLanguageManager.LoadKey("_main_btnClose"));
            }
        }
        else if (!CheckTeamFull(MOBA.ETeam.TeamA) || !CheckTeamFull(MOBA.ETeam.TeamB))
        {
            CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup");
            popup.SetContent(CLanguageManager.LoadKey("_ch_titleTeamNotFull"),
                CLanguageManager.LoadKey("_ch_contentTeamNotFull"),
                CLanguageManager.LoadKey("_main_btnNo"),
                CLanguageManager.LoadKey("_main_btnYes"));
            popup.SetAction(null, _OnClickYes);
        }
        else
        {
            _OnClickYes();
        }
    }

    private void _OnClickYes()
    {
        // The opponent comes from the user cache, and the lists are copied to arrays at the moment
        // of confirmation.
        _OnArenaStart(CUserCache.GetArenaOpponentID(), ListCharacterTeamA.ToArray(), ListCharacterTeamB.ToArray());
    }

    private void _OnArenaStart(string target, string[] attackTeamA1, string[] attackTeamA2)
    {
        if (!CUGUIManager.Instance.IsShowLoading())
        {
            CUGUIManager.Instance.ShowPopup("LoadingPopup");
        }

        JOnlineAction action = new JOnlineAction();
        action.Action = EOnlineAction.NewArenaStartCampaign;

        string ta1 = null;
        string ta2 = null;
        // A null team array is sent as a null string. Otherwise ConvertArrayStringToString is
        // given '|' as the separator for the team's character IDs.
        if (attackTeamA1 != null)
        {
            ta1 = CGameUtility.ConvertArrayStringToString(attackTeamA1, '|');
        }

        if (attackTeamA2 != null)
        {
            ta2 = CGameUtility.ConvertArrayStringToString(attackTeamA2, '|');
        }

        JServerManager.Instance.ArenaV2Manager.StartArenaV2(target, ta1, ta2, _OnAssaultStartComplete);
    }

    private void _OnAssaultStartComplete(JClientV2.JResponse res)
    {
        // The loading popup is hidden and the online time synced before the error check, so both
        // happen on failure as well.
        CUGUIManager.Instance.HideLoading();

        JTimeManager.SyncOnlineTime(res);

        if (res == null || res.Error != 0)
        {
            if (res != null)
                JCore.JLog.Log(JCore.ELogLevel.LOG_LEVEL_ERROR, res.ErrorMessage);

            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
            // A null response shows the error dialog with an empty message, and nothing is logged.
            popup.SetContent("Error", res != null ? res.ErrorMessage : string.Empty, "Ok");
        }
        else
        {
            Dictionary<string, object> data = res.DecodeDataAsDic();
            if (data.ContainsKey("profile"))
            {
                // The profile is read only from data["profile"]["m_Data"]; a missing "profile" key
                // or a non-dictionary value skips every update.
                Dictionary<string, object> dicProfile = data["profile"] as Dictionary<string, object>;
                if (dicProfile != null)
                {
                    Dictionary<string, object> dicData = dicProfile["m_Data"] as Dictionary<string, object>;
                    if (dicData != null)
                    {
                        JUserProfile.Instance.UpdateProfile(dicData);
                        if (dicData.ContainsKey("A2MatchData"))
                        {
                            // Match data is loaded after UpdateProfile, and only when the payload
                            // has an A2MatchData entry.
                            JUserProfile.Instance.AssaultMatch.LoadJSON(dicData["A2MatchData"] as Dictionary<string, object>);
                        }
                    }
                }
            }

            // The checkpoint only moves forward. For example, a tutorial value of 5000 saves
            // 100000, while 100000 or higher saves nothing.
            if (JUserProfile.Instance.IsTutorial() && JUserProfile.Instance.Tutorial < 100000)
            {
                CTutorialManager.Instance.SaveTutorialCheckPoint(100000, true);
            }

            // The just-started flag is set before AssaultPanel is shown, so that panel sees it
            // when it opens.
            CUserCache.SetAssaultJustStartMap(true);
            CUGUIManager.Instance.ShowPanelOfScene("AssaultPanel", true);
        }
    }

}
