/*
 * Shows the rewards for one guild wish and sends that wish to the server. SetInfo must supply the
 * wish data and target before OnEnter, because OnEnter calls _LoadInfo, which reads them to fill
 * the reward texts and decide whether the confirm button works. The confirm button gets its click
 * handler only when the player's VIP level meets the level required for the wish. Sending shows
 * the loading overlay. The server reply closes the popups, refreshes the guild lobby and, on
 * success, shows a reward popup built from the same wish data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CGuildWishPopup : CUGUIBase
{
    JGuildInfo.WishInfo mInfo = null;

    Text mMyReward = null;
    Text mMyReward2 = null;
    Text mReplyReward = null;
    Text mPartnerReward = null;
    Image mPartnerRewardIcon = null;

    CUGUIButton mDim = null;
    CUGUIButton mExit = null;
    CUGUIButton mWish = null;

    string mTargetID = null;

    public CGuildWishPopup(
        int id, 
        string name, 
        CUGUIManager.UGUIState state)
        : base(
        id, 
        name, 
        state, 
        string.Empty)
    {
    }

    public override void OnInit()
    {
        base.OnInit();

        // The popup is looked up under PopupPanel first. It is only created with OnCreate when
        // missing, then looked up again with FindObject.
        ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupGuildWish");
        if (ParentPanel == null) {
            OnCreate("PopupGuildWish");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupGuildWish");
        }

        mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();

        var panel = CGameUtility.FindObjectChild(ParentPanel, "Panel");
        mWish = CGameUtility.FindObjectChild(panel, "Confirm").GetComponent<CUGUIButton>();
        mExit = CGameUtility.FindObjectChild(panel, "Exit").GetComponent<CUGUIButton>();

        var reward = CGameUtility.FindObjectChild(panel, "Reward");
        mMyReward = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(reward, "MyReward"), "Value").GetComponent<Text>();
        mMyReward2 = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(reward, "MyReward"), "Value2").GetComponent<Text>();
        mReplyReward = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(reward, "ReplyReward"), "Value").GetComponent<Text>();
        mPartnerReward = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(reward, "PartnerReward"), "Value").GetComponent<Text>();
        mPartnerRewardIcon = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(reward, "PartnerReward"), "Icon").GetComponent<Image>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);

        // Listeners added here are cleared in OnExit, so entering again does not attach the
        // handlers twice.
        mDim.OnButtonClick.AddListener(OnClickClose);
        mExit.OnButtonClick.AddListener(OnClickClose);

        _LoadInfo();
    }

    public override void OnExit()
    {
        mDim.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
        // mWish has no listener added in OnEnter; its handler is attached by _LoadInfo, and this
        // clears it as well.
        mWish.OnButtonClick.RemoveAllListeners();
    }

    public override void OnUpdateUGUI(float dt)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape acts like the close button, except during the tutorial.
            if (!JUserProfile.Instance.IsTutorial())
            {
                OnClickClose(null);
            }
        }
    }

    void OnClickClose(PointerEventData arg0)
    {
        // Closing only switches State to OnExit; the panel itself is not hidden here.
        State = CUGUIManager.UGUIState.OnExit;
    }

    void OnClickWish(PointerEventData arg0)
    {
        // The check keeps a second loading overlay from being stacked when the button is pressed
        // again before a reply.
        if (!CUGUIManager.Instance.IsShowLoading()) {
            CUGUIManager.Instance.ShowLoading();
        }

        // mInfo is non-null here, because this handler is attached only inside the mInfo != null
        // branch of _LoadInfo.
        JServerManager.Instance.GuildManager.SendWish(
            mTargetID, 
            mInfo._Level, 
            _OnGuildSendWishComplete);
    }

    void _OnGuildSendWishComplete(JClientV2.JResponse response) {
        // All popups are closed first, this one included, before the lobby is refreshed or a
        // reward popup is opened.
        CUGUIManager.Instance.HideAllPopup();

        // If the GuildPanel is missing or is not a CGuildPanel, nothing is refreshed and no reward
        // popup appears, even on success.
        var panel = CUGUIManager.Instance.GetPanel("GuildPanel") as CGuildPanel;
        if (panel != null) {
            // A null response counts as a failure, the same as a positive Error code.
            if (response == null || response.Error > 0) {
                panel.LobbyPanel.Refresh(true);
            }
            else {
                // Refresh lai danh sach thanh vien
                panel.LobbyPanel.Refresh(false);

                // Nhan qua
                var reward = new JReward();
                // The rewards shown come from the locally held wish info, not from the server
                // response.
                reward.Energy = mInfo.MyRewardEnergy;
                reward.GuildPoint = mInfo.MyRewardGuildPoint;
                CRewardPopup popup = (CRewardPopup)CUGUIManager.Instance.ShowPopup("RewardPopup", string.Empty);
                popup.SetReward(reward);
            }
        }
    }

    public void SetInfo(
        JGuildInfo.WishInfo info, 
        string targetID)
    {
        mInfo = info;
        mTargetID = targetID;
    }

    void _LoadInfo()
    {
        // Clearing first means a repeated load never stacks OnClickWish. With no info, the button
        // is left without any handler.
        mWish.OnButtonClick.RemoveAllListeners();
        if (mInfo != null)
        {
            mMyReward.text = "x " + mInfo.MyRewardEnergy.ToString();
            mMyReward2.text = "x " + mInfo.MyRewardGuildPoint.ToString();
            mReplyReward.text = "x " + mInfo.ReplyRewardEnergy.ToString();
            // Diamond takes precedence over gold. For example, diamond 0 and gold 500 shows the
            // gold icon and "x 500"; diamond 2 shows "x 2" whatever the gold amount.
            if (mInfo.PartnerRewardDiamond > 0) {
                mPartnerRewardIcon.sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GeneralInfo.Avatar.Map("Diamond"));
                mPartnerReward.text = "x " + mInfo.PartnerRewardDiamond.ToString();
            }
            else {
                mPartnerRewardIcon.sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GeneralInfo.Avatar.Map("Gold"));
                mPartnerReward.text = "x " + mInfo.PartnerRewardGold.ToString();
            }


            // Example: a wish level that needs VIP 3 while the player has VIP 2 gets the grey
            // sprite. Turning raycastTarget off stops the image from receiving clicks, and no
            // handler is attached.
            if (JUserProfile.Instance.VIP._VIP < CDataManager.Instance.GetVIPByGuildWish(mInfo._Level))
            {
                var img = mWish.gameObject.GetComponent<Image>();
                img.sprite = CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a");
                img.raycastTarget = false;
            }
            else
            {
                var img = mWish.gameObject.GetComponent<Image>();
                img.sprite = CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a");
                img.raycastTarget = true;
                mWish.OnButtonClick.AddListener(OnClickWish);
            }
        }
    }
}
