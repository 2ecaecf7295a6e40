/*
 * Builds and manages the achievement quest list inside the achievement panel. Refresh walks the
 * profile's task list and creates one nested QuestItem for each displayed task whose type matches
 * the filter. Each item takes a pooled row from the scroll view and fills in its title, its
 * progress bar or claim button, and its reward icons. Claims are queued as online actions, either
 * one task from an item's button or every finished task through Claim All. The completion
 * callbacks rebuild the list and refresh the left panel's notify state. OnInit must run before
 * OnEnter or Refresh, and SetLeftPanel must be called before any claim completes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CAchievementMainPanel
{
    private CAchievementPanel ParentScript;
    private GameObject ParentPanel;


    private GameObject noQuest;
    private bool isRequesting = false;
    /// <summary>
    /// Filter used by the last Refresh; the Claim All callback reuses it to rebuild the same tab.
    /// </summary>
    private string CurrentFilter;
    private CUGUIButton ClaimAll;
    public CUGUIScrollView scrollView;

    /// <summary>
    /// Items currently on screen. ClearAll hides each one and empties the list, so it only holds
    /// rows for the active filter.
    /// </summary>
    private List<QuestItem> mListQuestItem = new List<QuestItem>();

    /// <summary>
    /// Set only through SetLeftPanel. Both claim callbacks call RefreshNotify on it, so it must be
    /// assigned before a claim finishes.
    /// </summary>
    private CAchievementLeftPanel mLeftPanel;

    public CAchievementMainPanel(GameObject parent, CAchievementPanel parentScript)
    {
        ParentPanel = parent;
        ParentScript = parentScript;
    }
    public void OnInit()
    {
        GameObject content = CGameUtility.FindObject(ParentPanel, "PanelAchievement");
        this.scrollView = CGameUtility.FindObject(content, "Scroll").GetComponent<CUGUIScrollView>();
        noQuest = CGameUtility.FindObject(content, "txtNoQuest");
        ClaimAll = CGameUtility.FindObject(content, "ClaimAll").GetComponent<CUGUIButton>();
        // Claim All starts disabled with the "N_BTT_grey_a" sprite; Refresh enables it only when a
        // listed task is done.
        ClaimAll.SetEnable(false);
        ClaimAll.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
    }

    public void OnEnter()
    {
        noQuest.SetActive(false);
        // Clearing listeners first keeps repeated OnEnter calls from attaching
        // OnClaimAllRewardClick more than once, which would queue every claim once per attached
        // handler.
        ClaimAll.OnButtonClick.RemoveAllListeners();
        ClaimAll.OnButtonClick.AddListener(OnClaimAllRewardClick);
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(ParentScript);
        }
    }

    public void OnInvisible()
    {
        // Empties the scroll view, then ClearAll hides each item, which also returns its reward
        // icons to the pool.
        scrollView.RemoveAllItem();
        ClearAll();
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(ParentScript);
        }
    }

    /// <summary>
    /// Rebuilds the list for one task type. The task type is lowercased before comparing but the
    /// filter is not, so the filter must be lowercase: a task of type "Daily" matches the default
    /// "daily", while a filter of "Daily" matches nothing. Tasks failing IsDisplayQuest are skipped
    /// before the type check.
    /// </summary>
    public void Refresh(string filter = "daily")
    {
        bool HasRewardInHand = false;
        CurrentFilter = filter;
        // Dropping the previous rows first keeps items from another filter out of the list and
        // resets Claim All to disabled.
        ClearAll();
        for (int i = 0; i < JUserProfile.Instance.ListTask.Count; i++)
        {
            JTask quest = JUserProfile.Instance.ListTask[i];
            if (!quest.IsDisplayQuest())
            {
                continue;
            }
            if (quest.Info.Type.ToLower().Equals(filter))
            {
                QuestItem item = new QuestItem();
                item.LoadItem(this, quest);
                item.Show();
                // One done task is enough to enable Claim All; once set, the flag stays true for
                // the rest of the loop.
                if (!HasRewardInHand && item.mTask.IsQuestDone())
                {
                    HasRewardInHand = true;

                }
                mListQuestItem.Add(item);
            }
        }
        // The "txtNoQuest" label shows only when no task matched the filter.
        if (mListQuestItem.Count > 0)
        {
            noQuest.SetActive(false);
        }
        else
        {
            noQuest.SetActive(true);
        }
        if (HasRewardInHand)
        {
            ClaimAll.SetEnable(true);
            ClaimAll.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_yellow_a"));
        }
        else
        {
            ClaimAll.SetEnable(false);
            ClaimAll.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
        }
        // Rows were added and removed above, so the layout is recomputed and the view scrolls back
        // to the first row.
        scrollView.Reposition(true);
        scrollView.MoveToStartInstance();
    }

    /// <summary>
    /// Hides every item, which returns its reward icons, detaches its row and clears its button
    /// listeners. It then forgets the items and puts Claim All back in its disabled state.
    /// </summary>
    void ClearAll()
    {
        for (int i = 0; i < mListQuestItem.Count; ++i)
        {
            mListQuestItem[i].Hide();
        }
        mListQuestItem.Clear();
        ClaimAll.SetEnable(false);
        ClaimAll.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
    }

   

    /// <summary>
    /// Queues one completion action for each done item among the current rows. Type "event" gives
    /// EventTaskComplete and any other type gives TaskComplete, by exact case-sensitive comparison,
    /// and each action carries the task's QuestID as "taskID". FlushAction is called once after the
    /// loop with OnClaimAllRewardComplete as its callback. With no done items nothing is queued,
    /// but the flush still runs.
    /// </summary>
    void OnClaimAllRewardClick(PointerEventData arg)
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup");

        int count = mListQuestItem.Count;
        for (int i = 0; i < count; ++i)
        {
            if (mListQuestItem[i].mTask.IsQuestDone())
            {

                JOnlineAction action = new JOnlineAction();
                if (mListQuestItem[i].mTask.Info.Type == "event")
                {
                    action.Action = EOnlineAction.EventTaskComplete;
                }
                else
                {
                    action.Action = EOnlineAction.TaskComplete;
                }


                action.Data["taskID"] = mListQuestItem[i].mTask.QuestID;
                JAccount.Instance.AddOnlineAction(action);
            }
        }
        JAccount.Instance.FlushAction(OnClaimAllRewardComplete);
        CUGUIManager.Instance.ShowPopup("LoadingPopup");

    }

    /// <summary>
    /// Chooses the success or error dialog from the bool result. Either way it then rebuilds the
    /// list for CurrentFilter from the profile, clears the left panel's notify state and hides the
    /// loading popup.
    /// </summary>
    void OnClaimAllRewardComplete(bool obj)
    {
        if (obj)
        {
            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
            popup.SetContent(CLanguageManager.LoadKey("_main_txtClaimAll"), CLanguageManager.LoadKey("_main_txtClaimAllSuccessful"), CLanguageManager.LoadKey("_main_btnClose"));
            popup.SetEffect(true, false);
        }
        else
        {
            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
            popup.SetContent(CLanguageManager.LoadKey("_main_txtClaimAll"), CLanguageManager.LoadKey("_main_txtClaimAllSuccessfulError"), CLanguageManager.LoadKey("_main_btnClose"));
        }
        Refresh(CurrentFilter);
        mLeftPanel.RefreshNotify(false);
        CUGUIManager.Instance.HideLoading();
    }

    internal void SetLeftPanel(CAchievementLeftPanel mLeftPanel)
    {
        this.mLeftPanel = mLeftPanel;
    }
    /// <summary>
    /// One row of the quest list. LoadItem must run before Show, and Hide must run before the item
    /// is dropped, because Hide is what returns the reward icons to the pool and removes the row
    /// from the scroll view.
    /// </summary>
    private class QuestItem
    {
        CAchievementMainPanel Parent;
        public GameObject Root;
        public JTask mTask;

        private Image mIcon;
        private Text mName;
        private Text mDes;

        private GameObject mCompleteGroup;
        private GameObject mDirectoryGroup;
        private GameObject mNoDirectoryGroup;

        private CUGUIButton mClaimRewardButton;

        CUGUIGridLayoutGroup mRewardGrid;
        /// <summary>
        /// Pooled reward icons created by _LoadReward or _LoadRawReward; Hide hands each one back
        /// to the pool.
        /// </summary>
        List<GameObject> mRewardPoolItem;

        public QuestItem()
        {

        }

        /// <summary>
        /// Takes a pooled "AchievementPanel" row, adds it to the parent's scroll view and caches
        /// its child widgets by name. The claim button sits under the "Complete" group. Nothing is
        /// filled in until Show runs.
        /// </summary>
        public void LoadItem(CAchievementMainPanel parent, JTask data)
        {
            Parent = parent;
            mTask = data;
            Root = CPoolerManager.Instance.UseUGUI("AchievementPanel");
            Parent.scrollView.AddItem(Root);

            mIcon = CGameUtility.FindObject(Root, "Icon").GetComponent<Image>();
            mName = CGameUtility.FindObject(Root, "Mission'sname").GetComponent<Text>();
            mDes = CGameUtility.FindObject(Root, "Des").GetComponent<Text>();
            mRewardGrid = CGameUtility.FindObject(Root, "ScrollReward").GetComponent<CUGUIGridLayoutGroup>();
            mCompleteGroup = CGameUtility.FindObject(Root, "Complete");
            mDirectoryGroup = CGameUtility.FindObject(Root, "Directory");
            mNoDirectoryGroup = CGameUtility.FindObject(Root, "NotDirectory");
            mClaimRewardButton = CGameUtility.FindObject(mCompleteGroup, "Button").GetComponent<CUGUIButton>();

            mRewardPoolItem = new List<GameObject>();
        }


        /// <summary>
        /// Hides all three state groups, then shows at most one. A time-condition task shows the
        /// claim group only inside its active range and otherwise shows no group at all. Any other
        /// task shows the claim group when done and the progress group when not. Rewards load in
        /// every case.
        /// </summary>
        public void Show()
        {
            mCompleteGroup.SetActive(false);
            mDirectoryGroup.SetActive(false);
            mNoDirectoryGroup.SetActive(false);
            mName.text = mTask.Info.Title;
            mDes.text = mTask.Info.Des;

            if (mTask.Info.IsTimeConditionTask())
            {
                if (mTask.Info.IsInTimeActiveRange())
                {
                    _LoadQuestDone();
                }
            }
            else
            {
                if (mTask.IsQuestDone())
                {
                    _LoadQuestDone();
                }
                else
                {
                    _LoadNoDirectory();
                }
            }

            _LoadReward();
        }

        void _LoadNoDirectory()
        {
            mNoDirectoryGroup.SetActive(true);
            Text proress = CGameUtility.FindObject(mNoDirectoryGroup, "propress").GetComponent<Text>();
            Image FillImage = CGameUtility.FindObject(mNoDirectoryGroup, "Fill").GetComponent<Image>();
            // Progress text as count over target, e.g. "3/10".
            proress.text = string.Format("{0}/{1}", mTask.Count, mTask.TargetCount);
            // Multiplying by 1.0f forces float division, so 3 of 10 gives a fill of 0.3 instead of
            // the integer result 0.
            FillImage.fillAmount = mTask.Count * 1.0f / mTask.TargetCount;
        }

        void _LoadQuestDone()
        {
            mCompleteGroup.SetActive(true);
            // Listeners added here are removed only by the RemoveAllListeners call in Hide.
            mClaimRewardButton.OnButtonClick.AddListener(OnClaimRewardClick);
        }

        /// <summary>
        /// Claims this one task. In the tutorial, while the tutorial step is at least 60000 and
        /// below 70000 and the player has no pets, the checkpoint is saved as 70000 first. The
        /// action type follows the same "event" rule as Claim All, and the single action is flushed
        /// at once with OnClaimRewardComplete as its callback.
        /// </summary>
        void OnClaimRewardClick(PointerEventData arg)
        {
            if (JUserProfile.Instance.IsTutorial() && (JUserProfile.Instance.Tutorial >= 60000 && JUserProfile.Instance.Tutorial < 70000) && JUserProfile.Instance.ListPet.Count == 0)
            {
                CTutorialManager.Instance.SaveTutorialCheckPoint(70000, false);
            }
            JOnlineAction action = new JOnlineAction();
            if (mTask.Info.Type == "event")
            {
                action.Action = EOnlineAction.EventTaskComplete;
            }
            else
            {
                action.Action = EOnlineAction.TaskComplete;
            }

            action.Data["taskID"] = mTask.QuestID;
            JAccount.Instance.AddOnlineAction(action);
            JAccount.Instance.FlushAction(OnClaimRewardComplete);
            CUGUIManager.Instance.ShowPopup("LoadingPopup");
        }

        /// <summary>
        /// Hides the loading popup before either outcome. On success it shows the first entry of
        /// the profile's ListRewardJson, rebuilds the parent list for this task's type and clears
        /// the left panel's notify state. On failure it only shows the error dialog and leaves the
        /// list as it was.
        /// </summary>
        void OnClaimRewardComplete(bool obj)
        {
            CUGUIManager.Instance.HideLoading();
            if (obj)
            {
                //show get reward
                CRewardPopup popup =(CRewardPopup) CUGUIManager.Instance.ShowPopup("RewardPopup");
                popup.SetReward(JUserProfile.Instance.ListRewardJson[0]);
                Parent.Refresh(mTask.Info.Type);
                Parent.mLeftPanel.RefreshNotify(false);
            }
            else
            {
                CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
                popup.SetContent(CLanguageManager.LoadKey("txt_error_title"), CLanguageManager.LoadKey("txt_claim_reward_error"), CLanguageManager.LoadKey("Close"));
                return;
            }
        }

        /// <summary>
        /// Looks up reward info by the task's reward id; when none exists, the task's raw reward
        /// data is used instead.
        /// </summary>
        void _LoadReward()
        {
            JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(mTask.Info.Reward);
            if (rewardInfo == null)
            {
                _LoadRawReward();
                return;
            }

            // allCount starts at 1 and is checked before each entry, so at most two icons are
            // created: after two shown entries it is 3, and the third entry returns. Entries with
            // quantity 0 are skipped without counting.
            int allCount = 1;
            foreach (KeyValuePair<string, int> pair in rewardInfo.MetaData)
            {
                if (allCount > 2)
                {
                    return;
                }

                string itemID = pair.Key;
                int quantity = pair.Value;

                if (quantity == 0)
                {
                    continue;
                }

                //query itemInfo
                Sprite spt = CUGUIAssetManager.LoadAvatar("ava_" + itemID);
                // When no sprite exists under "ava_" plus the item id, the item info's AvatarID is
                // loaded instead.
                if (spt == null)//looking for catalogue
                {
                    string avatarId = CDataManager.Instance.GetItemInfo(itemID).AvatarID;
                    spt = CUGUIAssetManager.LoadAvatar(avatarId);
                }

                GameObject itemReward = CPoolerManager.Instance.UseUGUI("RewardAchievement");
                // Passing false to SetParent keeps the pooled icon's local layout instead of its
                // world position, so the grid can place it.
                itemReward.GetComponent<RectTransform>().SetParent(mRewardGrid.transform, false);
                mRewardPoolItem.Add(itemReward);
                Image itemSpt = CGameUtility.FindObject(itemReward, "Reward").GetComponent<Image>();
                Text amount = CGameUtility.FindObject(itemReward, "amount").GetComponent<Text>();

                itemSpt.sprite = spt;
                amount.text = quantity.ToString();
                allCount++;
            }
        }

        /// <summary>
        /// Follows the same display rules as _LoadReward but reads RawReward as a string-to-object
        /// dictionary; a null RawReward shows no rewards.
        /// </summary>
        void _LoadRawReward()
        {
            if (mTask.Info.RawReward == null)
            {
                return;
            }
            Dictionary<string, object> rawData = (Dictionary<string, object>)mTask.Info.RawReward;
            int allCount = 1;
            foreach (KeyValuePair<string, object> pair in rawData)
            {
                if (allCount > 2)
                {
                    return;
                }

                string itemID = pair.Key;
                // "ListItem" packs several rewards into one string. Entries are split on '|', and
                // each entry on '@' into id and amount, with amount "1" when there is no '@';
                // "a@3|b" yields a with 3 and b with 1. The two-icon cap is checked only before
                // each outer entry, so one ListItem adds every item it lists.
                if (itemID == "ListItem")
                {
                    string strItem = pair.Value.ToString();
                    string[] array = strItem.Split('|');
                    for (int i = 0; i < array.Length; i++)
                    {
                        string[] items = array[i].Split('@');
                        string item_id = items[0];
                        string item_amount = "1";
                        if (items.Length > 1)
                        {
                            item_amount = items[1];
                        }
                        Sprite spt = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GetItemInfo(item_id).AvatarID);
                        GameObject itemReward = CPoolerManager.Instance.UseUGUI("RewardAchievement");
                        itemReward.GetComponent<RectTransform>().SetParent(mRewardGrid.transform, false);
                        mRewardPoolItem.Add(itemReward);
                        Image itemSpt = CGameUtility.FindObject(itemReward, "Reward").GetComponent<Image>();
                        Text amount = CGameUtility.FindObject(itemReward, "amount").GetComponent<Text>();

                        itemSpt.sprite = spt;
                        amount.text = item_amount;
                        allCount++;
                    }
                    continue;
                }
                int quantity = 0;
                // A value that does not parse as an int is skipped rather than shown.
                try
                {
                    quantity = int.Parse(pair.Value.ToString());
                }
                catch (Exception e)
                {
                    quantity = 0;
                    continue;
                }
                if (quantity == 0)
                {
                    continue;
                }

                //query itemInfo
                Sprite spt1 = CUGUIAssetManager.LoadAvatar("ava_" + itemID);
                if (spt1 == null)//looking for catalogue
                {
                    string avatarId = CDataManager.Instance.GetItemInfo(itemID).AvatarID;
                    spt1 = CUGUIAssetManager.LoadAvatar(avatarId);
                }

                GameObject itemReward1 = CPoolerManager.Instance.UseUGUI("RewardAchievement");
                itemReward1.GetComponent<RectTransform>().SetParent(mRewardGrid.transform, false);
                mRewardPoolItem.Add(itemReward1);
                Image itemSpt1 = CGameUtility.FindObject(itemReward1, "Reward").GetComponent<Image>();
                Text amount1 = CGameUtility.FindObject(itemReward1, "amount").GetComponent<Text>();

                itemSpt1.sprite = spt1;
                amount1.text = quantity.ToString();
                allCount++;
            }
        }

        /// <summary>
        /// Returns each pooled reward icon, removes the row from the scroll view and drops all
        /// claim-button listeners, including the one added by _LoadQuestDone.
        /// </summary>
        public void Hide()
        {
            int count = mRewardPoolItem.Count;
            for (int i = 0; i < count; ++i)
            {
                CPoolerManager.Instance.Return(mRewardPoolItem[i]);
            }
            Parent.scrollView.RemoveItem(Root);
            mClaimRewardButton.OnButtonClick.RemoveAllListeners();
        }
    }
}
