/*
 * Builds the attack team for a guild war mission from the attacker side of the current guild war
 * match data. OnLoadBegin finds the attacker nodes that can hit the cached guild war target node.
 * It records from their names whether team A or team B is in use, and fills the hero and pet lists
 * with those match characters, carrying their match status. OnLoadSelection preselects living
 * characters into that single team and depends on the lists already being filled. Go turns the
 * chosen IDs into attacker indices and asks the guild manager to start the mission; a successful
 * reply loads the mission into CDataManager and switches to the play scene.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;
using System.Collections.Generic;

using JCore;
using JClientV2;

using MOBA;


public class CGuildWarAttackTeamSelection2DPanel : CTeamSelection2DPanel
{
    // PRIVATE FIELD
    private bool mIsTeamA = false;
    /// <summary>
    /// Both flags are set from attacker node names in OnLoadBegin. They choose which team list
    /// OnLoadSelection fills and which team OnClickGo checks and sends.
    /// </summary>
    private bool mIsTeamB = false;
    
    // PUBLIC METHOD
    public CGuildWarAttackTeamSelection2DPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
        : base(id, name, state, prefabName)
    {
    }

    public override bool OnLoadBegin()
    {
        // Cleared before each scan so a previous opening of the panel cannot leave a team marked
        // as used.
        mIsTeamA = false;
        mIsTeamB = false;

        ListAllHero.Clear();
        ListAllPet.Clear();

        JCharacter data;
        JCharacterStatus status;

        // The defender node is found by the cached guild war target node name. If it is missing,
        // the lists stay empty and both flags stay false, which selects the final else branch
        // below.
        JAssaultNode defenderNode = JUserProfile.Instance.GuildWar.MatchData.Defender.GetNode(CUserCache.GetGuildWarCurrentTargetNode());
        if (defenderNode != null)
        {
            int attackerNodeIndex = 0;

            for (int j = 0; j < defenderNode.ListBeAttackedByNode.Count; j++)
            {

                // Entries in ListBeAttackedByNode that the attacker side does not know are
                // skipped.
                JAssaultNode attackerNode = JUserProfile.Instance.GuildWar.MatchData.Attacker.GetNode(defenderNode.ListBeAttackedByNode[j]);
                if (attackerNode != null)
                {
                    // // Check which team is used
                    if (attackerNode._Node.Contains("1"))
                    {
                        // A name containing "1" selects team A even if it also contains "2"; "2"
                        // is tested only for names without a "1".
                        mIsTeamA = true;
                    }
                    else if (attackerNode._Node.Contains("2"))
                    {
                        mIsTeamB = true;
                    }

                    for (int i = 0; i < attackerNode.ListCharacterIndex.Count; i++)
                    {
                        attackerNodeIndex = attackerNode.ListCharacterIndex[i];

                        // Character data and status are read by the same attacker index. A
                        // non-null match status overrides the character's status, so the HP checks
                        // later use match values.
                        data = JUserProfile.Instance.GuildWar.MatchData.Attacker.GetCharacterData(attackerNodeIndex);
                        status = JUserProfile.Instance.GuildWar.MatchData.Attacker.GetCharacterStatus(attackerNodeIndex);

                        if (status != null)
                        {
                            data.SetCharacterStatus(status);
                        }

                        // Any character that is not a hero is treated as a pet.
                        if (data.IsHero())
                        {
                            ListAllHero.Add(data);
                        }
                        else
                        {
                            ListAllPet.Add(data);
                        }
                    }
                }
            }
        }

        // The branches differ only in which team receives true as the first SetTeamA/SetTeamB
        // argument and in the first SetTeamIcon argument. The else branch also runs when no flag
        // was set.
        if (mIsTeamA && mIsTeamB)
        {
            SetTeamA(true, 3, 3, 2, 2, 0, 0);
            SetTeamB(false, 3, 3, 2, 2, 1, 0);

            SetTeamIcon(1, true, true);
        }
        else if (mIsTeamA)
        {
            SetTeamA(true, 3, 3, 2, 2, 0, 0);
            SetTeamB(false, 3, 3, 2, 2, 1, 0);

            SetTeamIcon(2, true, true);
        }
        else
        {
            SetTeamA(false, 3, 3, 2, 2, 1, 0);
            SetTeamB(true, 3, 3, 2, 2, 0, 0);

            SetTeamIcon(2, true, true);
        }

        SetShowCharStatus(true);
        SetShowCharTeam(false);

        return true;
    }

    /// <summary>
    /// OnLoadHero and OnLoadPet must not clear the lists, or the match characters gathered in
    /// OnLoadBegin would be lost.
    /// </summary>
    public override bool OnLoadHero()
    {
        return true;
    }

    public override bool OnLoadPet()
    {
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

        // Picks up to three heroes and then up to two pets with HP above 0, in list order. Pets
        // with HP 10, 0, 7, 3 give the first and third pet. Picks go to team A if mIsTeamA is set,
        // otherwise to team B.
        int maxTeamA = 3;
        for (int i = 0; i < ListAllHero.Count; i++)
        {
            if (maxTeamA > 0 && ListAllHero[i].Status.HP > 0)
            {
                if (mIsTeamA)
                {
                    ListCharacterTeamA.Add(ListAllHero[i]._ID);
                }
                else
                {
                    ListCharacterTeamB.Add(ListAllHero[i]._ID);
                }
                // Only a pick lowers the counter, so fallen characters never take a slot.
                maxTeamA--;
            }
        }

        int maxTeamB = 2;
        for (int i = 0; i < ListAllPet.Count; i++)
        {
            if (maxTeamB > 0 && ListAllPet[i].Status.HP > 0)
            {
                if(mIsTeamA)
                {
                    ListCharacterTeamA.Add(ListAllPet[i]._ID);
                }
                else
                {
                    ListCharacterTeamB.Add(ListAllPet[i]._ID);
                }
                maxTeamB--;
            }
        }

        // Activates the team that OnLoadSelection just filled.
        SetTeam(mIsTeamA ? ETeam.TeamA : ETeam.TeamB, true);

        return true;
    }

    public override bool OnLoadEnd()
    {
        CUGUIManager.Instance.HideAllPopup();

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
        // Only the team in use is checked. An empty team gets an information dialog, a partly
        // filled team gets a confirmation whose Yes button runs _OnClickYes, and a full team
        // starts at once.
        if (CheckTeamEmpty(mIsTeamA ? ETeam.TeamA : ETeam.TeamB))
        {
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent(CLanguageManager.LoadKey("_ch_titleTeamEmpty"), CLanguageManager.LoadKey("_ch_contentTeamEmpty"), CLanguageManager.LoadKey("_main_btnClose"));
        }
        else if (!CheckTeamFull(mIsTeamA ? ETeam.TeamA : ETeam.TeamB))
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
        // The loading popup is opened only when none is already showing.
        if( !CUGUIManager.Instance.IsShowLoading() ) {
            CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        }

        string node = CUserCache.GetGuildWarCurrentTargetNode();
        int nodeID = JUserProfile.Instance.GuildWar.MatchData.DefenseInfo.GetDefenseNodeInfo(node).NodeID;
        string[] charIDs = mIsTeamA ? ListCharacterTeamA.ToArray() : ListCharacterTeamB.ToArray();

        // Each ID is mapped to its attacker character index, keeping first-seen order and dropping
        // repeats; IDs mapping to 1, 1, 5 give [1, 5].
        List<int> charIndices = new List<int>();
        {
            int index;
            for (int j = 0; j < charIDs.Length; j++)
            {
                index = JUserProfile.Instance.GuildWar.MatchData.Attacker.GetCharacterIndex(charIDs[j]);
                if (!charIndices.Contains(index))
                {
                    charIndices.Add(index);
                }
            }
        }
        // The request carries only the target node name and the indices; the reply is handled by
        // _OnGuildWarRequestMatchComplete.
        JServerManager.Instance.GuildManager.GuildWarMatchMissionStart(node, charIndices.ToArray(), _OnGuildWarRequestMatchComplete);
    }

    private void _OnGuildWarRequestMatchComplete(JClientV2.JResponse response) {
        // A null response or a non-zero Error logs the message when there is one, closes the
        // loading popup and shows an error dialog.
        if( response == null || response.Error != 0) {
            if (response != null) {
                JLog.Log(-1, response.ErrorMessage);
            }

            CUGUIManager.Instance.HideLoading();
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent("Error", response != null ? response.ErrorMessage : string.Empty, "Ok");
        }
        else {
            // Time is synced only for a successful reply here.
            JTimeManager.SyncOnlineTime(response);

            Dictionary<string, object> dic = response.DecodeDataAsDic();
            if (dic.ContainsKey("profile")) {
                Dictionary<string, object> dic2 = dic["profile"] as Dictionary<string, object>;
                if (dic2 != null) {
                    Dictionary<string, object> dic3 = dic2["m_Data"] as Dictionary<string, object>;
                    if (dic3 != null) {
                        JUserProfile.Instance.UpdateProfile(dic3);

                        // The mission is loaded only when the profile data holds GWMissionData;
                        // its ID, seed, scene node and attacker list are read from it.
                        if (dic3.ContainsKey("GWMissionData"))
                        {
                            Dictionary<string, object> pvpInfo = dic3["GWMissionData"] as Dictionary<string, object>;
                            Dictionary<string, object> info = pvpInfo["Info"] as Dictionary<string, object>;

                            string id = pvpInfo["ID"].ToString();
                            int seed = int.Parse(info["Seed"].ToString());
                            string sceneID = info["Node"].ToString();
                            // The node ID comes from the scene node named in the reply, not from
                            // the node that was sent.
                            int nodeID = JUserProfile.Instance.GuildWar.MatchData.DefenseInfo.GetDefenseNodeInfo(sceneID).NodeID;

                            List<object> listAttacker = info["Attacker"] as List<object>;
                            List<int> listAttackerInt = new List<int>();
                            for (int i = 0; i < listAttacker.Count; i++)
                            {
                                // Attacker entries are objects parsed through ToString and
                                // int.Parse, so "2" becomes 2.
                                listAttackerInt.Add(int.Parse(listAttacker[i].ToString()));
                            }

                            Dictionary<string, object> extra = null;
                            if (dic3.ContainsKey("extra"))
                            {
                                extra = dic3["extra"] as Dictionary<string, object>;
                            }

                            CDataManager.Instance.LoadGuildWarMatchInfo(id, seed, sceneID, nodeID, listAttackerInt.ToArray(), extra);

                            // The loading popup is left open on this path because the switch to
                            // the play scene follows immediately.
                            CUGUIManager.Instance.SwitchPlayScene(CDataManager.Instance.GuildWarMatchInfo.NodeInfo.SceneID);
                        }
                    }
                }
            }
        }
    }
}
