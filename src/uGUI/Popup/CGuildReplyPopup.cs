/*
 * Shows the rewards for a guild reply at a given level and sends that reply. SetInfo must be
 * called before OnEnter, since _LoadInfo fills the title, three reward slots and the Confirm
 * button from the stored reply info. Confirm is enabled and wired only when the player's VIP level
 * meets the level's requirement. When the reply completes, all popups are hidden, the guild lobby
 * is refreshed and, on success, the rewards are shown in RewardPopup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CGuildReplyPopup : CUGUIBase
{
    private JGuildInfo.ReplyInfo mReplyInfo;

    private Text mTitle;
    private Text mDescription;
    private Text[] mRewards;
    private Image[] mRewardIcons;

    private CUGUIButton mDim;
    private CUGUIButton mExit;
    private CUGUIButton mConfirm;

    public CGuildReplyPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
    {
    }

    public override void OnInit()
    {
        base.OnInit();

        ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupGuildReply");
        if (ParentPanel == null)
        {
            OnCreate("PopupGuildReply");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupGuildReply");
        }

        mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();

        GameObject panel = CGameUtility.FindObjectChild(ParentPanel, "Panel");
        mConfirm = CGameUtility.FindObjectChild(panel, "Confirm").GetComponent<CUGUIButton>();
        mExit = CGameUtility.FindObjectChild(panel, "Exit").GetComponent<CUGUIButton>();
        mTitle = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(panel, "Title"), "Text").GetComponent<Text>();

        GameObject reward = CGameUtility.FindObjectChild(panel, "Reward");
        mDescription = CGameUtility.FindObjectChild(reward, "Description").GetComponent<Text>();

        reward = CGameUtility.FindObjectChild(reward, "Rewards");
        // There are three fixed slots, children named 1 to 3 under Rewards, each with an Icon
        // child. _LoadInfo fills index 0 with energy, 1 with raid tickets and 2 with guild points.
        mRewards = new Text[3];
        mRewardIcons = new Image[3];
        for (int i = 0; i < mRewards.Length; ++i)
        {
            mRewards[i] = CGameUtility.FindObjectChild(reward, (i + 1).ToString()).GetComponent<Text>();
            mRewardIcons[i] = CGameUtility.FindObjectChild(mRewards[i].gameObject, "Icon").GetComponent<Image>();
        }
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);

        // Confirm is not wired here; _LoadInfo adds its listener only when the button is enabled.
        mDim.OnButtonClick.AddListener(OnClickClose);
        mExit.OnButtonClick.AddListener(OnClickClose);

        _LoadInfo();
    }

    public override void OnExit()
    {
        mDim.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
        // Confirm listeners are removed as well, since _LoadInfo may have added one.
        mConfirm.OnButtonClick.RemoveAllListeners();
    }

    public override void OnUpdateUGUI(float dt)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!JUserProfile.Instance.IsTutorial())
            {
                OnClickClose(null);
            }
        }
    }

    private void OnClickClose(PointerEventData arg0)
    {
        State = CUGUIManager.UGUIState.OnExit;
    }

    private void OnClickReply(PointerEventData arg0)
    {
        JServerManager.Instance.GuildManager.ReplyWish(mReplyInfo._Level, _OnGuildReplyComplete);
    }

    private void _OnGuildReplyComplete(JClientV2.JResponse response)
    {
        // Every popup, this one included, is hidden whether the reply succeeded or not.
        CUGUIManager.Instance.HideLoading();
        CUGUIManager.Instance.HideAllPopup();

        CGuildPanel parent = (CGuildPanel)CUGUIManager.Instance.GetPanel("GuildPanel");
        if (parent != null)
        {
            // Any Error of zero or below counts as success here. The rewards shown come from
            // mReplyInfo, not from the response. If GuildPanel is not found, nothing is refreshed
            // and no reward is shown.
            if (response != null && response.Error <= 0)
            {
                parent.LobbyPanel.Refresh(false);

                JReward reward = new JReward();
                reward.Energy = mReplyInfo.MyRewardEnergy;
                reward.RaidTicket = mReplyInfo.MyRewardRaidTicket;
                reward.GuildPoint = mReplyInfo.MyRewardGuildPoint;

                CRewardPopup rewardPopup = (CRewardPopup)CUGUIManager.Instance.ShowPopup("RewardPopup", string.Empty);
                rewardPopup.SetReward(reward);
            }
            else
            {
                parent.LobbyPanel.Refresh(true);
            }
        }
    }

    public void SetInfo(JGuildInfo.ReplyInfo info)
    {
        mReplyInfo = info;
    }

    private void _LoadInfo()
    {
        // With no reply info, nothing is filled and Confirm keeps its previous image and enabled
        // state.
        if (mReplyInfo != null)
        {
            mTitle.text = CLanguageManager.LoadKey("_g_titleReply");
            mDescription.text = CLanguageManager.LoadKey("_g_txtReplyReward");

            mRewards[0].gameObject.SetActive(true);
            mRewards[1].gameObject.SetActive(true);
            mRewards[2].gameObject.SetActive(true);

            mRewardIcons[0].sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GeneralInfo.Avatar.Map("Energy"));
            mRewards[0].text = "x" + mReplyInfo.MyRewardEnergy.ToString();

            mRewardIcons[1].sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GeneralInfo.Avatar.Map("RaidTicket"));
            mRewards[1].text = "x" + mReplyInfo.MyRewardRaidTicket.ToString();

            mRewardIcons[2].sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GeneralInfo.Avatar.Map("GuildPoint"));
            mRewards[2].text = "x" + mReplyInfo.MyRewardGuildPoint.ToString();

            // For example, VIP 2 against a requirement of 3 greys out and disables Confirm; at 3
            // or above the button turns blue and gets a fresh OnClickReply listener.
            if (JUserProfile.Instance.VIP._VIP < CDataManager.Instance.GetVIPByGuildReply(mReplyInfo._Level))
            {
                mConfirm.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
                mConfirm.SetEnable(false);
            }
            else
            {
                mConfirm.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
                mConfirm.SetEnable(true);

                // Removed first so that repeated loads do not attach the handler twice.
                mConfirm.OnButtonClick.RemoveAllListeners();
                mConfirm.OnButtonClick.AddListener(OnClickReply);
            }
        }
    }
}
