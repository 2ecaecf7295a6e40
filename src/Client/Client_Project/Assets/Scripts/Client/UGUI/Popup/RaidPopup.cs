/*
 * Shows the results of a raid: total account experience, total gold and a count per reward item,
 * read from the reward JSON list on the user profile. OnEnter parses each reward, reports its gold
 * to analytics, sums the totals and fills the scroll view with pooled item cells. OnExit empties
 * the view and removes the close handlers. Both the background layer and the exit button close the
 * popup, and OnInvisible returns true at once because no closing animation is waited on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class CRaidPopup : CUGUIBase
{
    CUGUIButtonBasic layerImage;
    CUGUIButton exit;
    Text RaidTitle;
    Text title;
    Text amountExp;
    Text amountGold;
    CUGUIScrollView scrollView;

    /// <summary>
    /// Maps an item ID to the number of times it appeared across all rewards; it is cleared on each
    /// entry so counts never carry over.
    /// </summary>
    Dictionary<string, int> rewardItems = new Dictionary<string, int>();

    public CRaidPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state)
    {
    }

    public override void OnInit()
    {
        base.OnInit();
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupRaidTicket");
        if (ParentPanel == null)
        {
            OnCreate("PopupRaidTicket");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupRaidTicket");
        }

        layerImage = CGameUtility.FindObject(ParentPanel, "layerImage").GetComponent<CUGUIButtonBasic>();
        exit = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();
        RaidTitle = CGameUtility.FindObject(ParentPanel, "RaidTitle").GetComponent<Text>();
        title = CGameUtility.FindObject(ParentPanel, "Title").GetComponent<Text>();
        amountExp = CGameUtility.FindObject(ParentPanel, "AmountExp").GetComponent<Text>();
        amountGold = CGameUtility.FindObject(ParentPanel, "AmountGold").GetComponent<Text>();
        scrollView = CGameUtility.FindObject(ParentPanel, "Battle").GetComponent<CUGUIScrollView>();
    }

    void Localize()
    {
        RaidTitle.text = CLanguageManager.LoadKey("_nodeinfo_txtRaidResultTitle");
    }

    public override void OnEnter()
    {
        Localize();
        ParentPanel.SetActive(true);

        layerImage.OnButtonClick.AddListener(OnClickClose);
        exit.OnButtonClick.AddListener(OnClickClose);

        int exp = 0;
        int gold = 0;
        rewardItems.Clear();
        for (int i = 0; i < JUserProfile.Instance.ListRewardJson.Count; i++)
        {
            JReward reward = new JReward();
            reward.LoadJSON(JUserProfile.Instance.ListRewardJson[i]);
            SendCoinInRewardAnalyticReport(reward);
            // Experience is added only when the reward carries an account-experience block, and
            // gold only when it is positive.
            if (reward.AccountExp != null)
            {
                exp += reward.AccountExp.IncExp;
            }
            if (reward.Gold > 0)
            {
                gold += reward.Gold;
            }

            if (reward.ListItemInfo != null)
            {
                int ri_length = reward.ListItemInfo.Count;
                for (int j = 0; j < ri_length; j++)
                {
                    string item_id = reward.ListItemInfo[j]._ID;
                    // Counts occurrences, not quantities: rewards listing items [A, B] and [A]
                    // give A = 2 and B = 1.
                    if (rewardItems.ContainsKey(item_id))
                    {
                        rewardItems[item_id]++;
                    }
                    else
                    {
                        rewardItems.Add(item_id, 1);
                    }
                }
            }
        }

        foreach (KeyValuePair<string, int> entry in rewardItems)
        {
            // One pooled 'RewardItem' cell per distinct item; its first Image child gets the item
            // avatar and its first Text child gets the count.
            GameObject go_CharInfo = CPoolerManager.Instance.UseUGUI("RewardItem");
            go_CharInfo.GetComponentInChildren<Image>().sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GetItemInfo(entry.Key).AvatarID);
            Text txt_CharInfo = go_CharInfo.GetComponentInChildren<Text>();
            int value = entry.Value;


            txt_CharInfo.text = value.ToString();
            scrollView.AddItem(go_CharInfo);
        }
        amountExp.text = exp.ToString();
        amountGold.text = gold.ToString();
    }

    public override bool OnVisible()
    {
        return true;
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!JUserProfile.Instance.IsTutorial())
                OnClickClose(null);
        }
    }

    public override void OnExit()
    {
        // Removing the cells here keeps the next OnEnter from stacking new cells on top of the old
        // ones.
        scrollView.RemoveAllItem();

        layerImage.OnButtonClick.RemoveAllListeners();
        exit.OnButtonClick.RemoveAllListeners();
    }

    public override bool OnInvisible()
    {
        return true;
    }

    void OnClickClose(PointerEventData arg0)
    {
        State = CUGUIManager.UGUIState.OnExit;
    }

    /// <summary>
    /// Sets the 'Title' text, not the localized 'RaidTitle' heading; it can be called any time
    /// after OnInit has found it.
    /// </summary>
    public void SetTitle(string value)
    {
        title.text = value;
    }

    void SendCoinInRewardAnalyticReport(JReward curReward)
    {
        // Rewards without gold produce no report.
        if (curReward.Gold > 0)
        {
            var eventName = "Currency_CoinIn";
            var type = "Reward";
            var location = "Campaign";
            long value = curReward.Gold;
            // Level is zero-padded to three digits: 5 gives '005', 42 gives '042', and 150 stays
            // '150'. VIP rank is padded to two: 3 gives '03'.
            string Level = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
            Level = (JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100) ? ("0" + JUserProfile.Instance.Level.ToString()) : Level;
            string VIP_Rank = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
            string trackingID = curReward.TrackingID;
            CCoinInRewardReportData reportData = new CCoinInRewardReportData(
                eventName,
                type,
                location,
                value,
                Level,
                VIP_Rank,
                trackingID);
            // The report rule and its data go into two parallel lists in the same call, keeping
            // their positions paired.
            CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCoinInReward);
            CAnalyticReportManager.Instance.AnalyticReportDataList.Add(reportData);
        }
    }
}
