/*
 * Daily sign-in reward popup. OnEnter starts the appear animation and a 0.5-second timer; when the
 * timer fires, Refresh builds one pooled reward item per sign-in entry, marks items up to the
 * user's current day and shows the days left until reset. Closing plays the disappear animation,
 * and OnUpdateUGUI moves the popup to OnExit once that animation has finished. Set1stTime, if
 * called before the timer fires, makes the current day's item play its highlight animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using JCore;

public class CDailyPopup : CUGUIBase
{    
    private Text dayLeft;
    private CUGUIButton close;
    private CUGUIButton exit;
    private CUGUIScrollView scroll;
    private Animator anim;
    private List<JDailySignInInfo> listDaily = new List<JDailySignInInfo>();
    private List<MOBARewardItem> listMOBARewardItem = new List<MOBARewardItem>();
    /// <summary>
    /// Created anew on each OnEnter, so Refresh runs once per showing.
    /// </summary>
    private JTimer timer;

    /// <summary>
    /// Set by Set1stTime and cleared on close; only Refresh reads it.
    /// </summary>
    private bool is1stTime;

    public CDailyPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state)
    {}

    public override void OnInit()
    {
        base.OnInit();
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupDaily");
        if (ParentPanel == null)
        {
            OnCreate("PopupDaily");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupDaily");
        }
        dayLeft = CGameUtility.FindObject(ParentPanel, "Dayleft").GetComponent<Text>();
        close = CGameUtility.FindObject(ParentPanel , "Dim").GetComponent<CUGUIButton>();
        exit = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();
        scroll = CGameUtility.FindObject(ParentPanel, "Scroll").GetComponent<CUGUIScrollView>();

        anim = ParentPanel.GetComponent<Animator>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        close.OnButtonClick.AddListener(OnClickClose);
        exit.OnButtonClick.AddListener(OnClickClose);

        anim.Play("FXPopupDaily_Appear");
        timer = new JTimer();
        timer.SetCountDown(0.5f);
    }

    public override bool OnVisible()
    {
        return true;
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        timer.Update(deltaTime);
        if(timer.IsJustDone())
        {
            Refresh();
        }

        // Hide 시에 실행
        if (CGameUtility.CheckAnimationDone(anim, "FXPopupDaily_Disappear"))
        {
            State = CUGUIManager.UGUIState.OnExit;
        }
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            OnClickClose(null);
        }
    }

    public override void OnExit()
    {
        close.OnButtonClick.RemoveAllListeners();
        exit.OnButtonClick.RemoveAllListeners();
    }

    public override bool OnInvisible()
    {
        return true;
    }

    private void OnClickClose(PointerEventData arg0)
    {
        // Clears the first-time flag so a later Refresh plays the plain animation, then starts the
        // disappear animation. The popup exits only when OnUpdateUGUI sees that animation finish.
        is1stTime = false;        
        anim.Play("FXPopupDaily_Disappear");
        for (int i = 0; i < listMOBARewardItem.Count; ++i )
        {
            listMOBARewardItem[i].root.GetComponent<Animator>().Play("FXMobaRewardItem -1");
            // Passing false hides each item's Dim child.
            listMOBARewardItem[i].SetActive(false);
        }
    }

    public void Refresh()
    {
        listDaily.Clear();
        // The list is replaced by the data manager's result, not filled in place.
        listDaily = CDataManager.Instance.ListDailySignInInfo();

        listMOBARewardItem.Clear();
        scroll.RemoveAllItem();

        for (int i = 0; i < listDaily.Count; ++i)
        {
            GameObject obj = CPoolerManager.Instance.UseUGUI("RewardItem");
            MOBARewardItem pMOBARewardItem = new MOBARewardItem();
            pMOBARewardItem.root = obj;

            // RewardID is parsed as an integer; a non-numeric ID throws a FormatException.
            JRewardInfo pRewardInfo = CDataManager.Instance.GetRewardInfo(int.Parse(listDaily[i].RewardID));
            // Item rewards take priority. When the reward has an item quantity, its first item
            // avatar and that quantity are shown; otherwise the first general reward is shown.
            if(pRewardInfo.GetQuantityItem() > 0)
            {
                pMOBARewardItem.SetAvatar(pRewardInfo.GetFirstAvatarItemReward());
                pMOBARewardItem.SetQuantity(pRewardInfo.GetQuantityItem());
            }
            else
            {
                pMOBARewardItem.SetAvatar(pRewardInfo.GetFirstAvatarReward());
                pMOBARewardItem.SetQuantity(pRewardInfo.GetFirstQuantityReward());
            }
            pMOBARewardItem.SetActive(false);
            listMOBARewardItem.Add(pMOBARewardItem);
            scroll.AddItem(obj);
        }

        // Index of the current day's item: the daily bonus count wrapped by the number of entries,
        // so 7 entries and a count of 9 give 2. At least one entry is needed, since the modulo
        // divides by the count.
        int check = (CUserCache.GetDailyBonus()) % listMOBARewardItem.Count;
        
        // Items 0 through check, inclusive, get their Dim child shown.
        for (int i = 0; i <= check; ++i )
        {
            listMOBARewardItem[i].SetActive(true);
        }

        for (int j = 0; j < listMOBARewardItem.Count; ++j)
        {
            // Only the current day's item gets the daily highlight, and only on a first-time
            // showing.
            if (j == check && is1stTime)
            {
                listMOBARewardItem[j].root.GetComponent<Animator>().Play("FXMobaRewardItem_Daily");
            }
            else
            {
                listMOBARewardItem[j].root.GetComponent<Animator>().Play("FXMobaRewardItem 1");
            }
            
        }

        scroll.Reposition(true);
        scroll.MoveToStartInstance();

        DateTime timeToReset = CDataManager.Instance.GeneralInfo.ResetDailySignIn;
        // left.Days counts whole days only, so 2 days 23 hours shows 2.
        TimeSpan left = timeToReset - DateTime.Now;

        dayLeft.text = string.Format(CLanguageManager.LoadKey("_main_txtDayleft"), left.Days);
    }

    public void Set1stTime(bool value = true)
    {
        is1stTime = value;
    }

    /// <summary>
    /// Wraps one pooled reward object; every setter finds its child by name on each call.
    /// </summary>
    private class MOBARewardItem
    {
        public GameObject root;

        public void SetQuantity(int quantity)
        {
            CGameUtility.FindObject(root, "Value").GetComponent<Text>().text = quantity.ToString();
        }

        public void SetActive(bool value)
        {
            CGameUtility.FindObject(root, "Dim").SetActive(value);
        }

        public void SetActiveEffect(bool value)
        {
            CGameUtility.FindObject(root, "Effect").SetActive(value);
        }

        public void SetAvatar(string avatarID)
        {
            root.GetComponent<Image>().sprite = CUGUIAssetManager.LoadAvatar(avatarID);
        }
    }
}
