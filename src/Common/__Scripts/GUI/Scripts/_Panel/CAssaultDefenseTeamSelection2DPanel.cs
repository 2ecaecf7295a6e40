/*
 * Lets the player choose the defense team for one assault defense node. OnLoadBegin collects the
 * IDs of characters already placed on the other defense nodes. OnLoadHero and OnLoadPet then leave
 * those characters out of the roster, so a character cannot be picked for two nodes from this
 * panel. OnLoadSelection restores the node's saved team into team A, the only team used. Go checks
 * team A, sends it to the server as an online action, and then returns to the assault panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using System;
using System.Collections.Generic;

using JCore;
using JClientV2;

using MOBA;


public class CAssaultDefenseTeamSelection2DPanel : CTeamSelection2DPanel
{
    // PRIVATE FIELD
    private List<string> mListUnavailableID = new List<string>();

    // PUBLIC METHOD
    public CAssaultDefenseTeamSelection2DPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
        : base(id, name, state, prefabName)
    {
    }

    public override bool OnLoadBegin()
    {
        string currentSlotID = CUserCache.GetAssaultCurrentDefenseNode();
        JAssaultNode tempNode = null;
        JCharacter tempCharacter = null;

        mListUnavailableID.Clear();

        // Set unavailable character id and available team
        for (int i = 0; i < JUserProfile.Instance.Assault.ListDefenseNode.Count; i++)
        {
            tempNode = JUserProfile.Instance.Assault.ListDefenseNode[i];
            // Characters on every node other than the one being edited become unavailable. IDs
            // that no longer resolve to a profile character are skipped.
            if (tempNode._Node != currentSlotID)
            {
                for (int j = 0; j < tempNode.ListCharacterID.Count; j++)
                {
                    tempCharacter = JUserProfile.Instance.GetCharacter(tempNode.ListCharacterID[j]);
                    if (tempCharacter != null)
                    {
                        mListUnavailableID.Add(tempCharacter._ID);
                    }
                }
            }
            else
            {
                // For the edited node, team A is enabled using that node's NumHero and NumPet in
                // place of constants. If no node matches the cached name, SetTeamA is not called
                // here.
                SetTeamA(true, 3, tempNode.NumHero, 2, tempNode.NumPet, 0, 0);
            }
        }

        // Team B is always set with false, so only team A is edited on this panel.
        SetTeamB(false, 3, 3, 2, 2, 1, 0);

        SetTeamIcon(2, false, false);
        SetShowCharTeam(false);

        SetShowCharStatus(false);

        return true;
    }

    public override bool OnLoadHero()
    {
        ListAllHero.Clear();

        JCharacter character;
        int size = JUserProfile.Instance.ListHero.Count;
        for (int i = 0; i < size; i++)
        {
            character = JUserProfile.Instance.ListHero[i];
            // Heroes on other nodes are filtered out. The edited node's own characters were never
            // added to mListUnavailableID, so they stay selectable.
            if (!mListUnavailableID.Contains(character._ID))
            {
                ListAllHero.Add(character);
            }
        }

        return true;
    }

    public override bool OnLoadPet()
    {
        ListAllPet.Clear();

        JCharacter character;
        int size = JUserProfile.Instance.ListPet.Count;
        for (int i = 0; i < size; i++)
        {
            character = JUserProfile.Instance.ListPet[i];
            if (!mListUnavailableID.Contains(character._ID))
            {
                ListAllPet.Add(character);
            }
        }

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
        JAssaultNode node = JUserProfile.Instance.Assault.GetDefenseNode( CUserCache.GetAssaultCurrentDefenseNode() );
        if(node != null)
        {
            // Restores the node's saved character IDs into team A. If the node is not found, team
            // A starts empty.
            ListCharacterTeamA.AddRange(node.ListCharacterID);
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
        CUGUIManager.Instance.ShowPanelOfScene("AssaultPanel");
    }

    public override void OnClickGo(PointerEventData arg0)
    {
        // An empty team gets an information dialog, a partly filled team gets a confirmation whose
        // Yes button runs _OnClickYes, and a full team is saved at once.
        if (CheckTeamEmpty(ETeam.TeamA))
        {
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent(CLanguageManager.LoadKey("_ch_titleTeamEmpty"), CLanguageManager.LoadKey("_ch_contentTeamEmpty"), CLanguageManager.LoadKey("_main_btnClose"));
        }
        else if (!CheckTeamFull(ETeam.TeamA))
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
        _OnArenaSetDefenseTeam(CUserCache.GetAssaultCurrentDefenseNode(), ListCharacterTeamA.ToArray());
    }

    private void _OnArenaSetDefenseTeam(string node, string[] charIDs)
    {
        if( !CUGUIManager.Instance.IsShowLoading() ) {
            CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        }

        // Queues a NewArenaSetDefendTeam action carrying the node name and the IDs joined by '|',
        // so IDs A and B become "A|B", then flushes it.
        JOnlineAction action = new JOnlineAction();
        action.Action = EOnlineAction.NewArenaSetDefendTeam;
        action.Data["nodeID"] = node;
        action.Data["hero"] = CGameUtility.ConvertArrayStringToString(charIDs, '|');
        JAccount.Instance.AddOnlineAction(action);
        JAccount.Instance.FlushAction(_OnArenaSetDefenseTeamComplete);
    }

    /// <summary>
    /// The result flag is not read; the loading popup is closed and the assault panel shown whether
    /// or not the save worked.
    /// </summary>
    private void _OnArenaSetDefenseTeamComplete(bool res)
    {
        CUGUIManager.Instance.HideLoading();
        CUGUIManager.Instance.ShowPanelOfScene("AssaultPanel");
    }
}
