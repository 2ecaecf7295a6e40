/*
 * Shows one attacking character's health and fury and lets the player spend match items on it
 * (phoenix down, health potion, fury potion) in either an assault match or a guild war match.
 * OnInit finds or builds the widgets, and LoadData must then be called with a node and a character
 * before any use button does anything. Each use click shows a loading popup and sends a request.
 * Assault sends a queued online action flushed through JAccount, and guild war goes through the
 * guild manager. Both completion handlers refresh the battlefield and call LoadData again with
 * isLoadAll false. mNode, mCharData and mIsGuildWarMode are set by LoadData and read by the click
 * handlers and the completions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using JCore;
using JClientV2;

public class CAssaultItemPopup : CUGUIBase
{
    Text mPhoenixDownQuantity;
    Text mHealthPotionQuantity;
    Text mFuryPotionQuantity;
    Text mPhoenixDownPrice;
    Text mHealthPotionPrice;
    Text mFuryPotionPrice;
    Text mPower;
    CUGUIButtonCharacter mCharacter;
    CUGUIButton mPhoenixDownAvatar;
    CUGUIButton mHealthPotionAvatar;
    CUGUIButton mFuryPotionAvatar;
    CUGUIButton mPhoenixDownUse;
    CUGUIButton mHealthPotionUse;
    CUGUIButton mFuryPotionUse;
    CUGUIButton mDim;
    CUGUIButton mExit;
    /// <summary>
    /// Each array holds the "Enable" child at index 0 and the "Disable" child at index 1 of its Use
    /// button, and LoadData always sets exactly one of the two active.
    /// </summary>
    GameObject[] mPhoenixDowns;
    GameObject[] mHealthPotions;
    GameObject[] mFuryPotions;

    /// <summary>
    /// Set only by LoadData with a non-null character, and the use handlers do nothing while either
    /// is null.
    /// </summary>
    CUGUIAssaultAttackNode mNode;
    JCharacter mCharData;

    /// <summary>
    /// Picks the match data LoadData reads and which server path the use handlers take.
    /// </summary>
    bool mIsGuildWarMode = false;

    public CAssaultItemPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
    {

    }

    public override void OnInit()
    {
        base.OnInit();

        // Reuses a panel already under PopupPanel; otherwise OnCreate builds it and the lookup is
        // repeated.
        ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupAssaultItem");
        if (ParentPanel == null) {
            OnCreate("PopupAssaultItem");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupAssaultItem");
        }
        mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();
        mExit = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();

        GameObject lBoard = CGameUtility.FindObjectChild(ParentPanel, "Board");

        // The character widget is resolved once: the first child of the Character node is reused
        // if present, otherwise a pooled "SampleHeroV2" is parented there.
        if (mCharacter == null)
        {
            GameObject lGameObject = null;
            GameObject lCharNode = CGameUtility.FindObjectChild(lBoard, "Character");

            if (lCharNode.transform.childCount > 0)
            {
                lGameObject = lCharNode.transform.GetChild(0).gameObject;
            }

            if (lGameObject == null)
            {
                lGameObject = CPoolerManager.Instance.UseUGUI("SampleHeroV2");
                lGameObject.transform.SetParent(lCharNode.transform, false);
                RectTransform lRect = lGameObject.GetComponent<RectTransform>();
                // Anchors at (0.5, 0.5) with zero local position centre the widget in its node.
                Vector2 lAnchor = Vector2.one * 0.5f;
                lRect.anchorMin = lAnchor;
                lRect.anchorMax = lAnchor;
                lRect.localPosition = Vector2.zero;
            }

            mCharacter = lGameObject.GetComponent<CUGUIButtonCharacter>();
            mCharacter.Init(false);
        }

        // Each item block is looked up only while one of its references is missing, so a repeated
        // OnInit skips the searches.
        if (mPhoenixDownUse == null || mPhoenixDownPrice == null || mPhoenixDownQuantity == null)
        {
            GameObject item = CGameUtility.FindObjectChild(lBoard, "PhoenixDown");
            mPhoenixDownAvatar = CGameUtility.FindObjectChild(item, "Avatar").GetComponent<CUGUIButton>();
            mPhoenixDownQuantity = CGameUtility.FindObjectChild(item, "Amount").GetComponent<Text>();
            mPhoenixDownPrice = CGameUtility.FindObjectChild(item, "Price").GetComponent<Text>();
            mPhoenixDownUse = CGameUtility.FindObjectChild(item, "Use").GetComponent<CUGUIButton>();
            mPhoenixDowns = new GameObject[2];
            mPhoenixDowns[0] = CGameUtility.FindObjectChild(mPhoenixDownUse.gameObject, "Enable");
            mPhoenixDowns[1] = CGameUtility.FindObjectChild(mPhoenixDownUse.gameObject, "Disable");
        }

        if (mHealthPotionUse == null || mHealthPotionPrice == null || mHealthPotionQuantity == null)
        {
            GameObject item = CGameUtility.FindObjectChild(lBoard, "HealthPotion");
            mHealthPotionAvatar = CGameUtility.FindObjectChild(item, "Avatar").GetComponent<CUGUIButton>();
            mHealthPotionQuantity = CGameUtility.FindObjectChild(item, "Amount").GetComponent<Text>();
            mHealthPotionPrice = CGameUtility.FindObjectChild(item, "Price").GetComponent<Text>();
            mHealthPotionUse = CGameUtility.FindObjectChild(item, "Use").GetComponent<CUGUIButton>();
            mHealthPotions = new GameObject[2];
            mHealthPotions[0] = CGameUtility.FindObjectChild(mHealthPotionUse.gameObject, "Enable");
            mHealthPotions[1] = CGameUtility.FindObjectChild(mHealthPotionUse.gameObject, "Disable");
        }

        if (mFuryPotionUse == null || mFuryPotionPrice == null || mFuryPotionQuantity == null)
        {
            GameObject item = CGameUtility.FindObjectChild(lBoard, "FuryPotion");
            mFuryPotionAvatar = CGameUtility.FindObjectChild(item, "Avatar").GetComponent<CUGUIButton>();
            mFuryPotionQuantity = CGameUtility.FindObjectChild(item, "Amount").GetComponent<Text>();
            mFuryPotionPrice = CGameUtility.FindObjectChild(item, "Price").GetComponent<Text>();
            mFuryPotionUse = CGameUtility.FindObjectChild(item, "Use").GetComponent<CUGUIButton>();
            mFuryPotions = new GameObject[2];
            mFuryPotions[0] = CGameUtility.FindObjectChild(mFuryPotionUse.gameObject, "Enable");
            mFuryPotions[1] = CGameUtility.FindObjectChild(mFuryPotionUse.gameObject, "Disable");
        }
        
        // Unlike the blocks above, the power text is looked up on every OnInit.
        GameObject obj = CGameUtility.FindObjectChild(lBoard, "Power");
        mPower = CGameUtility.FindObjectChild(obj, "Text").GetComponent<Text>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);

        // OnExit removes every listener again, so entering several times does not stack close
        // handlers.
        mExit.OnButtonClick.AddListener(OnClickClose);
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        // Escape closes the popup except while the tutorial runs.
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            OnClickClose(null);
        }
    }

    public override void OnExit()
    {
        mExit.OnButtonClick.RemoveAllListeners();
    }

    void OnClickClose(PointerEventData arg0)
    {
        // Closing only changes State; nothing is torn down here.
        State = CUGUIManager.UGUIState.OnExit;
    }

    void OnClickUsePhoenixDown(PointerEventData arg0)
    {
        // Both fields are set only by a successful LoadData.
        if (mNode != null && mCharData != null)
        {
            if (mIsGuildWarMode)
            {
                _OnGuildWarUsePhoenixDown(mCharData._ID);
            }
            else
            {
                _OnAssaultUsePhoenixDown(JUserProfile.Instance.Assault.CurrentArenaID, mCharData._ID);
            }
        }
    }

    void OnClickUseHealthPotion(PointerEventData arg0)
    {
        if (mNode != null && mCharData != null)
        {
            if (mIsGuildWarMode)
            {
                _OnGuildWarUseHealthPotion(mCharData._ID);
            }
            else
            {
                _OnAssaultUseHealthPotion(JUserProfile.Instance.Assault.CurrentArenaID, mCharData._ID);
            }
        }
    }

    void OnClickUseFuryPotion(PointerEventData arg0)
    {
        if (mNode != null && mCharData != null)
        {
            if (mIsGuildWarMode)
            {
                _OnGuildWarUseFuryPotion(mCharData._ID);
            }
            else
            {
                _OnAssaultUseFuryPotion(JUserProfile.Instance.Assault.CurrentArenaID, mCharData._ID);
            }
        }
    }

    void OnClickSeePhoenixDown(PointerEventData arg0)
    {
        // The description always uses level 1 info, and Value is a fraction shown as a whole
        // percent: Value 0.25 gives 25, and 0.259 gives 25 because the cast truncates.
        JAssaultInfo.ItemInfo item = CDataManager.Instance.AssaultInfo.GetPhoenixDownInfo(1);
        if (item != null)
        {
            CDialog0ButtonPopup lPopup = CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", String.Empty) as CDialog0ButtonPopup;
            lPopup.SetContent(String.Format(CLanguageManager.LoadKey("_a2_desPhoenixDown"), (int)(item.Value * 100)), false);
        }
    }

    void OnClickSeeHealthPotion(PointerEventData arg0)
    {
        // The level comes from the assault match's HealthPotionLevel, regardless of mode.
        JAssaultInfo.ItemInfo item = CDataManager.Instance.AssaultInfo.GetHealthPotionInfo(JUserProfile.Instance.AssaultMatch.HealthPotionLevel);
        if (item != null)
        {
            CDialog0ButtonPopup lPopup = CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", String.Empty) as CDialog0ButtonPopup;
            lPopup.SetContent(String.Format(CLanguageManager.LoadKey("_a2_desHealthPotion"), (int)(item.Value * 100)), false);
        }
    }

    void OnClickSeeFuryPotion(PointerEventData arg0)
    {
        JAssaultInfo.ItemInfo item = CDataManager.Instance.AssaultInfo.GetFuryPotionInfo(1);
        if (item != null)
        {
            CDialog0ButtonPopup lPopup = CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", String.Empty) as CDialog0ButtonPopup;
            lPopup.SetContent(String.Format(CLanguageManager.LoadKey("_a2_desFuryPotion"), (int)(item.Value * 100)), false);
        }
    }

    /// <summary>
    /// Queues one online action carrying only the character ID, then flushes the queue with
    /// _OnAssaultUseItemComplete as the callback.
    /// </summary>
    void _OnAssaultUsePhoenixDown(string arenaID, string charID)
    {
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", String.Empty);
        JOnlineAction lOnlineAction = new JOnlineAction();
        lOnlineAction.Action = EOnlineAction.NewArenaUsePhoenixDown;
        lOnlineAction.Data["charID"] = charID;
        JAccount.Instance.AddOnlineAction(lOnlineAction);
        JAccount.Instance.FlushAction(_OnAssaultUseItemComplete);
    }

    void _OnAssaultUseHealthPotion(string arenaID, string charID)
    {
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", String.Empty);
        JOnlineAction lOnlineAction = new JOnlineAction();
        lOnlineAction.Action = EOnlineAction.NewArenaUseHealthPotion;
        lOnlineAction.Data["charID"] = charID;
        JAccount.Instance.AddOnlineAction(lOnlineAction);
        JAccount.Instance.FlushAction(_OnAssaultUseItemComplete);
    }

    void _OnAssaultUseFuryPotion(string arenaID, string charID)
    {
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", String.Empty);
        JOnlineAction lOnlineAction = new JOnlineAction();
        lOnlineAction.Action = EOnlineAction.NewArenaUseFuryPotion;
        lOnlineAction.Data["charID"] = charID;
        JAccount.Instance.AddOnlineAction(lOnlineAction);
        JAccount.Instance.FlushAction(_OnAssaultUseItemComplete);
    }

    /// <summary>
    /// The guild war paths call the guild manager directly; the result arrives in
    /// _OnGuildWarUseItemComplete.
    /// </summary>
    void _OnGuildWarUsePhoenixDown(string charID)
    {
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", String.Empty);
        JServerManager.Instance.GuildManager.GuildWarMatchUsePhoenixDown(charID, _OnGuildWarUseItemComplete);
    }

    void _OnGuildWarUseHealthPotion(string charID)
    {
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", String.Empty);
        JServerManager.Instance.GuildManager.GuildWarMatchUseHealthPotion(charID, _OnGuildWarUseItemComplete);
    }

    void _OnGuildWarUseFuryPotion(string charID)
    {
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", String.Empty);
        JServerManager.Instance.GuildManager.GuildWarMatchUseFurryPotion(charID, _OnGuildWarUseItemComplete);
    }

    /// <summary>
    /// Stops only when the flush failed and an error message exists, showing it in a one-button
    /// dialog; a failure without a message continues into the refresh below.
    /// </summary>
    void _OnAssaultUseItemComplete(bool res)
    {
        if (!res)
        {
            CUGUIManager.Instance.HideLoading();
            if (JAccount.Instance.LastFlushActionResponse != null && JAccount.Instance.LastFlushActionResponse.ErrorMessage != null)
            {
                CDialog1ButtonPopup lPopup = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;
                lPopup.SetContent("Error", JAccount.Instance.LastFlushActionResponse.ErrorMessage, CLanguageManager.LoadKey("Close"));
                return;
            }
        }

        mNode.Refresh(JUserProfile.Instance.AssaultMatch, false);

        // The AssaultPanel's battlefield also shows item counts, so it is refreshed to match.
        CAssaultBattleFieldPanel battlefield = (CUGUIManager.Instance.GetPanel("AssaultPanel") as CAssaultPanel).BattleFieldPanel;
        if (battlefield != null)
        {
            battlefield.RefreshItems();
        }

        // Reloading with isLoadAll false updates counts, health, fury and button states but keeps
        // avatars, prices and power; isGuildMode defaults to false here, keeping assault mode.
        if (mNode != null && mCharData != null)
        {
            LoadData(mNode, mCharData, false);
        }
        else
        {
            OnClickClose(null);
        }
        CUGUIManager.Instance.HideLoading();
    }

    /// <summary>
    /// Success needs a non-null response with Error 0; the match is reloaded only if the profile,
    /// m_Data and GWMatchData keys are all present. On failure only the loading popup is hidden and
    /// no message is shown.
    /// </summary>
    void _OnGuildWarUseItemComplete(JResponse response)
    {
        if (response != null && response.Error == 0)
        {
            Dictionary<string, object> lResponse = response.DecodeDataAsDic();

            if (lResponse.ContainsKey("profile"))
            {
                Dictionary<string, object> lProfile = (Dictionary<string, object>)lResponse["profile"];
                if (lProfile.ContainsKey("m_Data"))
                {
                    Dictionary<string, object> lGuildMemberData2 = (Dictionary<string, object>)lProfile["m_Data"];

                    if (lGuildMemberData2.ContainsKey("GWMatchData"))
                    {
                        JUserProfile.Instance.GuildWar.LoadMatch((Dictionary<string, object>)lGuildMemberData2["GWMatchData"]);
                    }

                }
            }

            CGuildWarPanel guildwar = (CUGUIManager.Instance.GetPanel("GuildWarPanel") as CGuildWarPanel);
            if (guildwar != null)
            {
                guildwar.BattleFieldPanel.RefreshItems();
            }

            if (mNode != null && mCharData != null)
            {
                // Passing isGuildMode true keeps guild war mode, so the reload reads
                // GuildWar.MatchData.
                LoadData(mNode, mCharData, false, true);
            }
            else
            {
                OnClickClose(null);
            }
        }
        CUGUIManager.Instance.HideLoading();

    }

    /// <summary>
    /// Fills the popup for one character. A null charData closes the popup instead, and isLoadAll
    /// false skips avatars, info listeners, prices and power.
    /// </summary>
    public void LoadData(CUGUIAssaultAttackNode node, JCharacter charData, bool isLoadAll = true, bool isGuildMode = false)
    {
        if (charData != null)
        {
            mNode = node;
            mCharData = charData;

            mIsGuildWarMode = isGuildMode;
            JAssaultMatch lMatch;
            if (mIsGuildWarMode)
            {
                lMatch = JUserProfile.Instance.GuildWar.MatchData;
            }
            else
            {
                lMatch = JUserProfile.Instance.AssaultMatch;
            }
            
            //check diamond
            int pprice = CDataManager.Instance.GeneralInfo.Assault.PhoenixDownDiamond;
            int hpprice = CDataManager.Instance.GeneralInfo.Assault.HealthPotionDiamond;
            int fpprice = CDataManager.Instance.GeneralInfo.Assault.FuryPotionDiamond;

            // Item counts come from the selected match and are refreshed on every call.
            mPhoenixDownQuantity.text = lMatch.PhoenixDown.ToString();
            mHealthPotionQuantity.text = lMatch.HealthPotion.ToString();
            mFuryPotionQuantity.text = lMatch.FuryPotion.ToString();
           
            if (isLoadAll)
            {

                // The phoenix down avatar uses level 1, while the potions use the match's current
                // levels.
                string avaname = CDataManager.Instance.AssaultInfo.GetPhoenixDownInfo(1).Avatar;
                mPhoenixDownAvatar.gameObject.GetComponent<Image>().sprite = CUGUIAssetManager.LoadAvatar(avaname);

                avaname = CDataManager.Instance.AssaultInfo.GetHealthPotionInfo(lMatch.HealthPotionLevel).Avatar;
                mHealthPotionAvatar.gameObject.GetComponent<Image>().sprite = CUGUIAssetManager.LoadAvatar(avaname);

                avaname = CDataManager.Instance.AssaultInfo.GetFuryPotionInfo(lMatch.FuryPotionLevel).Avatar;
                mFuryPotionAvatar.gameObject.GetComponent<Image>().sprite = CUGUIAssetManager.LoadAvatar(avaname);

                // Listeners are cleared before adding, so repeated full loads register each info
                // handler once.
                mPhoenixDownAvatar.OnButtonClick.RemoveAllListeners();
                mPhoenixDownAvatar.OnButtonClick.AddListener(OnClickSeePhoenixDown);
                mHealthPotionAvatar.OnButtonClick.RemoveAllListeners();
                mHealthPotionAvatar.OnButtonClick.AddListener(OnClickSeeHealthPotion);
                mFuryPotionAvatar.OnButtonClick.RemoveAllListeners();
                mFuryPotionAvatar.OnButtonClick.AddListener(OnClickSeeFuryPotion);

                mPhoenixDownPrice.text = pprice.ToString();
                mHealthPotionPrice.text = hpprice.ToString();
                mFuryPotionPrice.text = fpprice.ToString();            

                mPower.text = mCharData.Power.ToString();
            }

            // Use listeners are cleared every time and re-added below only for buttons that pass
            // their checks, so a disabled button's click does nothing.
            mPhoenixDownUse.OnButtonClick.RemoveAllListeners();
            mHealthPotionUse.OnButtonClick.RemoveAllListeners();
            mFuryPotionUse.OnButtonClick.RemoveAllListeners();

            mCharacter.SetData(mCharData);

            // The status is found by the character's index among the attacker's characters. If it
            // is null, the Enable and Disable objects keep their previous state, but the buttons
            // have no listeners.
            JCharacterStatus lChar = lMatch.Attacker.GetCharacterStatus(lMatch.Attacker.GetCharacterIndex(mCharData._ID));
            if (lChar != null)
            {
                mCharacter.SetHeath(lChar.HP);
                mCharacter.SetFury(lChar.Fury);

                // Enabled only with at least one phoenix down, HP at or below 0, and diamonds at
                // least the price; SetDead(true) is called only in this branch.
                if (lMatch.PhoenixDown > 0 && lChar.HP <= 0 && JUserProfile.Instance.Diamond >= pprice)
                {
                    mCharacter.SetDead(true);

                    mPhoenixDowns[0].SetActive(true);
                    mPhoenixDowns[1].SetActive(false);
                    mPhoenixDownUse.OnButtonClick.AddListener(OnClickUsePhoenixDown);
                }
                else
                {
                    mPhoenixDowns[0].SetActive(false);
                    mPhoenixDowns[1].SetActive(true);
                }

                // HP is compared as a fraction: for example, 0.4 passes as alive and not full,
                // while 1 or 0 fails.
                if (lMatch.HealthPotion > 0 && lChar.HP > 0 && lChar.HP < 1 && JUserProfile.Instance.Diamond >= hpprice)
                {
                    mHealthPotions[0].SetActive(true);
                    mHealthPotions[1].SetActive(false);
                    mHealthPotionUse.OnButtonClick.AddListener(OnClickUseHealthPotion);
                }
                else
                {
                    mHealthPotions[0].SetActive(false);
                    mHealthPotions[1].SetActive(true);
                }

                // Needs a living character whose fury is below 1, at least one potion and enough
                // diamonds.
                if (lMatch.FuryPotion > 0 && lChar.HP > 0 && lChar.Fury < 1 && JUserProfile.Instance.Diamond >= fpprice)
                {
                    mFuryPotions[0].SetActive(true);
                    mFuryPotions[1].SetActive(false);
                    mFuryPotionUse.OnButtonClick.AddListener(OnClickUseFuryPotion);
                }
                else
                {
                    mFuryPotions[0].SetActive(false);
                    mFuryPotions[1].SetActive(true);
                }
            }

            mDim.OnButtonClick.RemoveAllListeners();
            // Clicking the dim background closes the popup.
            mDim.OnButtonClick.AddListener(OnClickClose);
        }
        else
        {
            OnClickClose(null);
        }
    }
}
