/*
 * Shows VIP bonus rewards as a scroll list, with one row per currency and one per distinct item. A
 * caller supplies the rewards before OnEnter in one of two ways. SetRewardInfo passes them
 * directly; SetRewardReceived totals the pending entries in the user profile and then empties that
 * list. OnEnter builds the rows from a prefab, and OnInvisible destroys them so the next opening
 * starts with an empty scroll view. The title shows either an info text or a received text, never
 * both.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

public class CVIPBonusRewardPopup : CUGUIBase
{
    GameObject                  mTitle;
    Text                        mTitleInfo;
    Text                        mTitleReceived;

    CUGUIScrollView             mScrollView;

    CUGUIButton                 mConfirmBtn;
    Text                        mConfirmTxt;
    CUGUIButton                 mExit;

    /// <summary>
    /// Rewards to display; when this is null, OnEnter leaves the scroll view empty.
    /// </summary>
    JRewardInfo                 mRewardInfo;

    public CVIPBonusRewardPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state)
    { }
    public override void OnInit()
    {
        base.OnInit();

        // Looks up an existing "PopupVipBonusReward" and creates it through OnCreate when it is
        // absent.
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupVipBonusReward");

        if (ParentPanel == null)
        {
            OnCreate("PopupVipBonusReward");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupVipBonusReward");
        }

        mTitle              = CGameUtility.FindObject(ParentPanel, "Title");
        mTitleInfo          = CGameUtility.FindObject(mTitle, "InfoTxt").GetComponent<Text>();
        mTitleReceived      = CGameUtility.FindObject(mTitle, "ReceivedTxt").GetComponent<Text>();

        mScrollView = CGameUtility.FindObject(ParentPanel, "Scroll").GetComponent<CUGUIScrollView>();

        mConfirmBtn         = CGameUtility.FindObject(ParentPanel, "ConfirmBtn").GetComponent<CUGUIButton>();
        mConfirmTxt         = CGameUtility.FindObject(mConfirmBtn.gameObject, "Text").GetComponent<Text>();

        mExit               = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();
    }

    void Localize()
    {
        mConfirmTxt.text = CLanguageManager.LoadKey("_vip_txtVIPBonusRewardConfirm");
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        mExit.OnButtonClick.AddListener(OnClickExit);
        // Confirm and Exit share one handler, and both close the popup.
        mConfirmBtn.OnButtonClick.AddListener(OnClickExit);

        Refresh();
        Localize();

        ShowBonusReward();
    }

    public override bool OnVisible()
    {
        return true;
    }

    public override bool OnInvisible()
    {
        mExit.OnButtonClick.RemoveAllListeners();

        // DestroyImmediate removes the rows at once, and the list is cleared afterwards so it
        // holds no destroyed objects.
        for (int i = 0; i < mScrollView.listItem.Count; i++)
        {
            GameObject.DestroyImmediate(mScrollView.listItem[i]);
        }

        mScrollView.listItem.Clear();

        return true;
    }

    public override void OnUpdateUGUI(float dt)
    {
    }

    void OnClickExit(PointerEventData arg0)
    {
        ParentPanel.SetActive(false);
        State = CUGUIManager.UGUIState.OnExit;
    }

    void Refresh()
    {
    }

    private void ShowBonusReward()
    {
        // One prefab is loaded here and instantiated once for each row.
        UnityEngine.Object rewardGo = CDlcUtility.GetPrefab("Prefabs/UGUI/vipBonusReward", ".prefab");
        if (mRewardInfo != null)
        {
            // Only positive amounts get a row, and rows appear in this order; the avatar key is
            // "ava_" followed by the currency name.
            if (mRewardInfo.Gold > 0)
            {
                CreateRewardObject("ava_Gold", mRewardInfo.Gold, rewardGo);
            }
            if (mRewardInfo.AGold > 0)
            {
                CreateRewardObject("ava_AGold", mRewardInfo.AGold, rewardGo);
            }
            if (mRewardInfo.MGold > 0)
            {
                CreateRewardObject("ava_MGold", mRewardInfo.MGold, rewardGo);
            }
            if (mRewardInfo.Diamond > 0)
            {
                CreateRewardObject("ava_Diamond", mRewardInfo.Diamond, rewardGo);
            }
            if (mRewardInfo.Energy > 0)
            {
                CreateRewardObject("ava_Energy", mRewardInfo.Energy, rewardGo);
            }
            if (mRewardInfo.GuildPoint > 0)
            {
                CreateRewardObject("ava_GuildPoint", mRewardInfo.GuildPoint, rewardGo);
            }
            if (mRewardInfo.RaidTicket > 0)
            {
                CreateRewardObject("ava_RaidTicket", mRewardInfo.RaidTicket, rewardGo);
            }
            if(mRewardInfo.ListItem != null && mRewardInfo.ListItem.Count > 0)
            {
                // Counts how often each item ID appears: IDs A, B, A give {A: 2, B: 1}, which
                // produces two rows labelled "x2" and "x1".
                Dictionary<string, int> rewardPool = new Dictionary<string, int>();
                for (int i = 0; i < mRewardInfo.ListItem.Count; i++)
                {
                    if (!rewardPool.ContainsKey(mRewardInfo.ListItem[i].ID))
                        rewardPool.Add(mRewardInfo.ListItem[i].ID, 1);
                    else
                        rewardPool[mRewardInfo.ListItem[i].ID] += 1;
                }

                CreateRewardItemObject(rewardPool, rewardGo);
            }

            // Lays out the rows only after all of them are added, then scrolls back to the first
            // row.
            mScrollView.Reposition(true);
            mScrollView.MoveToStart();
        }
    }

    /// <summary>
    /// The amount label has no space after the x, so 30 is shown as "x30".
    /// </summary>
    void CreateRewardObject(string avatarID, int quantity, UnityEngine.Object rewardGo)
    {
        GameObject            item = UnityEngine.Object.Instantiate(rewardGo) as GameObject;
        Image               icon = CGameUtility.FindObject(item, "Icon").GetComponent<Image>();  
        Text                text = CGameUtility.FindObject(item, "Text").GetComponent<Text>();

        icon.sprite = CUGUIAssetManager.LoadAvatar(avatarID);
        text.text = "x" + quantity;

        mScrollView.AddItem(item);
    }

    void CreateRewardItemObject(Dictionary<string, int> itemInfoDic, UnityEngine.Object rewardGo)
    {
        foreach(KeyValuePair<string, int> item in itemInfoDic)
        {
            GameObject obj = UnityEngine.Object.Instantiate(rewardGo) as GameObject;
            Image icon = CGameUtility.FindObject(obj, "Icon").GetComponent<Image>();
            Text text = CGameUtility.FindObject(obj, "Text").GetComponent<Text>();

            icon.sprite = CUGUIAssetManager.LoadAvatar(item.Key);
            text.text = "x" + item.Value;

            mScrollView.AddItem(obj);
        }
    }

    public void SetTitleInfo(string key)
    {
        mTitleInfo.gameObject.SetActive(true);
        mTitleReceived.gameObject.SetActive(false);
        mTitleInfo.text = CLanguageManager.LoadKey(key);
    }

    /// <summary>
    /// Each title setter shows its own text and hides the other one.
    /// </summary>
    public void SetTitleReceived(string key)
    {
        mTitleReceived.gameObject.SetActive(true);
        mTitleInfo.gameObject.SetActive(false);
        mTitleReceived.text = CLanguageManager.LoadKey(key);
    }

    public void SetRewardInfo(JRewardInfo rewardInfo)
    {
        mRewardInfo = rewardInfo;
    }

    /// <summary>
    /// Sums every entry of the profile's VIP bonus list into a new JRewardInfo, replaces
    /// mRewardInfo with it, and then clears the profile list so the same rewards are not totalled
    /// again. Values are parsed from their string form with int.Parse, which throws on a string
    /// that is not an integer. When the profile list is null, mRewardInfo is left unchanged.
    /// </summary>
    public void SetRewardReceived()
    {
        if (JUserProfile.Instance.ListVIPBonusReward != null)
        {
            List<Dictionary<string, object>> list = JUserProfile.Instance.ListVIPBonusReward;
            JRewardInfo rewards = new JRewardInfo();
            for (int i = 0; i < list.Count; i++)
            {
                Dictionary<string, object> dict = list[i];
                // Two entries with Gold 100 and Gold 50 give a Gold total of 150.
                if (dict.ContainsKey("Gold"))
                {
                    rewards.Gold += int.Parse(dict["Gold"].ToString());
                }
                if (dict.ContainsKey("AGold"))
                {
                    rewards.AGold += int.Parse(dict["AGold"].ToString());
                }
                if (dict.ContainsKey("MGold"))
                {
                    rewards.MGold += int.Parse(dict["MGold"].ToString());
                }
                if (dict.ContainsKey("Diamond"))
                {
                    rewards.Diamond += int.Parse(dict["Diamond"].ToString());
                }
                if (dict.ContainsKey("Energy"))
                {
                    rewards.Energy += int.Parse(dict["Energy"].ToString());
                }
                if (dict.ContainsKey("GuildPoint"))
                {
                    rewards.GuildPoint += int.Parse(dict["GuildPoint"].ToString());
                }
                if (dict.ContainsKey("RaidTicket"))
                {
                    rewards.RaidTicket += int.Parse(dict["RaidTicket"].ToString());
                }
                if (dict.ContainsKey("ListItem"))
                {
                    string listItemString = dict["ListItem"].ToString();
                    if (!listItemString.Equals(string.Empty) && listItemString != null)
                    {
                        // ListItem holds item IDs separated by '|'. Each ID is added as its own
                        // item, so repeated IDs become repeat counts when ShowBonusReward groups
                        // them.
                        string[] arr = dict["ListItem"].ToString().Split('|');
                        for (int j = 0; j < arr.Length; j++)
                        {
                            rewards.ListItem.Add(new JRewardInfo.Item(100, arr[j]));
                        }
                    }
                }
            }

            mRewardInfo = rewards;

            JUserProfile.Instance.ListVIPBonusReward.Clear();
        }
    }
}
