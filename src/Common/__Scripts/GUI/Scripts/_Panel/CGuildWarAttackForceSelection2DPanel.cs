/*
 * Lets the player set up to two attack teams for a guild war attack and then starts the campaign
 * against the target enemy member. OnLoadBegin enables team A and team B from the player's saved
 * attack nodes and, for team B, from the target's defense level. The hero and pet lists hold the
 * whole roster. OnLoadSelection restores the saved teams, keeping out of team B any character
 * already in team A. Go checks both teams and sends them, joined with '|', through the guild
 * manager. On success the profile and guild war match data are updated before returning to the
 * guild war panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;
using System.Collections.Generic;

using JCore;
using JClientV2;

using MOBA;


public class CGuildWarAttackForceSelection2DPanel : CTeamSelection2DPanel
{
    // PUBLIC METHOD
    public CGuildWarAttackForceSelection2DPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
        : base(id, name, state, prefabName)
    {
    }

    public override bool OnLoadBegin()
    {
        // Attack node 0 backs team A and node 1 backs team B. When a node exists, its NumHero,
        // NumPet and NumFriend replace the constant counts.
        List<JAssaultNode> allMyNode = JUserProfile.Instance.Assault.ListAttackNode;
        if (allMyNode.Count >= 1)
        {
            SetTeamA(true, 3, allMyNode[0].NumHero, 2, allMyNode[0].NumPet, 1, allMyNode[0].NumFriend);
        }
        else
        {
            SetTeamA(false, 3, 3, 2, 2, 1, 0);
        }

        // Team B is enabled only when the target's defense level has defense info with at least
        // two attack nodes and the player has at least two attack nodes. Two own nodes against a
        // level with one attack node leaves team B disabled.
        JAssaultDefenseInfo defenseInfo = CDataManager.Instance.AssaultInfo.GetDefenseInfo(JUserProfile.Instance.GuildWar.TargetEnemyMember.AssaultInfo.Assault.DefenseLevel);
        if (defenseInfo != null && defenseInfo.ListAttackNode.Count >= 2 && allMyNode.Count >= 2)
        {
            SetTeamB(true, 3, allMyNode[1].NumHero, 2, allMyNode[1].NumPet, 1, allMyNode[1].NumFriend);
        }
        else
        {
            SetTeamB(false, 3, 3, 2, 2, 1, 0);
        }

        SetTeamIcon(2, true, true);
        SetShowCharTeam(true);

        SetShowCharStatus(false);

        return true;
    }

    public override bool OnLoadHero()
    {
        // No character is filtered out of the pool; overlap between the two saved teams is
        // resolved in OnLoadSelection.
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
        ListAllFriend.Clear();

        return true;
    }

    public override bool OnLoadSelection()
    {
        ListCharacterTeamA.Clear();
        ListCharacterTeamB.Clear();

        // Load previous team
        List<JAssaultNode> allNode = JUserProfile.Instance.Assault.ListAttackNode;
        // // Team 1
        if (allNode.Count >= 1)
        {
            ListCharacterTeamA.AddRange(JUserProfile.Instance.Assault.ListAttackNode[0].ListCharacterID);
        }
        // // Team 2
        if (allNode.Count >= 2)
        {
            // Node 1 characters already in team A are dropped, so a character saved in both nodes
            // ends up only in team A. Node 0 [x, y] and node 1 [y, z] give team A [x, y] and team
            // B [z].
            List<string> currentNodeChar = JUserProfile.Instance.Assault.ListAttackNode[1].ListCharacterID;
            for (int i = 0; i < currentNodeChar.Count; i++)
            {
                if (!ListCharacterTeamA.Contains(currentNodeChar[i]))
                {
                    ListCharacterTeamB.Add(currentNodeChar[i]);
                }
            }
        }

        SetTeam(ETeam.TeamA, true);

        return true;
    }

    public override bool OnLoadEnd()
    {
        OnSetFirstTab(ETab.All);

        return true;
    }

    /// CALLBACK
    public override void OnClickBack(PointerEventData arg0)
    {
        CUGUIManager.Instance.ShowPanelOfScene("GuildWarPanel");
    }

    public override void OnClickGo(PointerEventData arg0)
    {
        // If either team is empty, SwitchToEmptyTeam is tried first, and the empty-team dialog
        // appears only when it returns false. Otherwise, if either team is not full, a
        // confirmation is shown; two full teams are sent at once.
        if (CheckTeamEmpty(ETeam.TeamA) || CheckTeamEmpty(ETeam.TeamB))
        {
            if(!SwitchToEmptyTeam()) {
                CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
                dialog.SetContent(CLanguageManager.LoadKey("_ch_titleTeamEmpty"), CLanguageManager.LoadKey("_ch_contentTeamEmpty"), CLanguageManager.LoadKey("_main_btnClose"));
            }
        }
        else if (!CheckTeamFull(ETeam.TeamA) || !CheckTeamFull(ETeam.TeamB))
        {
            CDialog2ButtonsPopup dialog = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup", string.Empty);
            dialog.SetContent(CLanguageManager.LoadKey("_ch_titleTeamNotFull"), CLanguageManager.LoadKey("_ch_contentTeamNotFull"), CLanguageManager.LoadKey("_main_btnNo"), CLanguageManager.LoadKey("_main_btnYes"));
            dialog.SetAction(null, _OnClickYes);
        }
        else
        {
            _OnClickYes();
        }
    }

    private void _OnClickYes()
    {
        // Send request guild war 
        _OnGuildWarStartCampaign(JUserProfile.Instance.GuildWar.TargetEnemyMember.Index, ListCharacterTeamA.ToArray(), ListCharacterTeamB.ToArray());
    }

    /// <summary>
    /// Sends the target member's index with both teams; a null array is passed as a null string,
    /// and any other array is joined by '|'.
    /// </summary>
    private void _OnGuildWarStartCampaign(int targetIndex, string[] attackTeamA1, string[] attackTeamA2)
    {
        if( !CUGUIManager.Instance.IsShowLoading() ) {
            CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        }

        string strTeamA1 = null;
        string strTeamA2 = null;
        if (attackTeamA1 != null)
        {
            strTeamA1 = CGameUtility.ConvertArrayStringToString(attackTeamA1, '|');
        }
        if (attackTeamA2 != null)
        {
            strTeamA2 = CGameUtility.ConvertArrayStringToString(attackTeamA2, '|');
        }

        JServerManager.Instance.GuildManager.GuildWarMatchStart(targetIndex, strTeamA1, strTeamA2, _OnGuildWarStartCampaignComplete);
    }

    private void _OnGuildWarStartCampaignComplete(JResponse res)
    {
        // The loading popup is closed on both paths, and the time sync runs before the error
        // check.
        CUGUIManager.Instance.HideLoading();

        JTimeManager.SyncOnlineTime(res);

        if ( res == null || res.Error != 0 )
        {
            if ( res != null )
            {
                JLog.Log( -1, res.ErrorMessage );
            }

            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent("Error", res != null ? res.ErrorMessage : string.Empty, "Ok");
        }
        else
        {
            Dictionary<string, object> dic = res.DecodeDataAsDic();
            if (dic.ContainsKey("profile"))
            {
                Dictionary<string, object> dic2 = dic["profile"] as Dictionary<string, object>;
                if (dic2 != null)
                {
                    Dictionary<string, object> dic3 = dic2["m_Data"] as Dictionary<string, object>;
                    if (dic3 != null)
                    {
                        JUserProfile.Instance.UpdateProfile(dic3);

                        // Guild war match data is reloaded when the reply carries GWMatchData. In
                        // either case a successful reply returns to the guild war panel through
                        // OnClickBack(null).
                        if( dic3.ContainsKey("GWMatchData") ) {
                            JUserProfile.Instance.GuildWar.LoadMatch(dic3["GWMatchData"] as Dictionary<string, object>);
                        }
                    }
                }
            }

            OnClickBack(null);
        }
    }
}
