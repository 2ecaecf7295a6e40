/*
 * Drives the left-hand tab bar of the achievement screen, with four buttons (Daily, Quest,
 * Collect, Event) that each have a "Noti" badge, and reports the selected board through
 * OnRequestChangeBoard. The calls run in order: OnInit finds the buttons, OnEnter attaches click
 * handlers and may select the default board, RefreshNotify lights badges, and OnInvisible detaches
 * the handlers. Every selection, whether from a click, the default or a badge auto-switch, goes
 * through _RequestChangeBoard. That method raises the event and moves the highlighted icon only
 * when the board actually changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using System;

public class CAchievementLeftPanel
{
    public event Action<EBoardType> OnRequestChangeBoard;
    /// <summary>
    /// The member order matters: _UpdateActiveIcon compares (int)CurrentBoardType with positions in
    /// ListButtons, which OnInit fills in this same order.
    /// </summary>
    public enum EBoardType
    {
        Daily,
        Quest,
        Collect,
        Event,
    }

    private GameObject ParentPanel;

    private CUGUIButton EventButton;
    private GameObject EventButtonNotify;

    private CUGUIButton DailyButton;
    private GameObject DailyButtonNotify;

    private CUGUIButton QuestButton;
    private GameObject QuestButtonNotify;

    private CUGUIButton CollectButton;
    private GameObject CollectButtonNotify;

    /// <summary>
    /// Filled by OnInit in enum order (Daily, Quest, Collect, Event), so each index equals the
    /// matching EBoardType value.
    /// </summary>
    private List<CUGUIButton> ListButtons = new List<CUGUIButton>();
    public EBoardType CurrentBoardType { get; private set; }

    private EBoardType DefaultBoard;
    public CAchievementLeftPanel(GameObject parent, EBoardType defaultBoard = EBoardType.Daily)
    {
        ParentPanel = parent;
        // Both start at the given board. Later, OnEnter(true) resets CurrentBoardType back to
        // DefaultBoard.
        CurrentBoardType = DefaultBoard = defaultBoard;
    }

    public void OnInit()
    {
        GameObject LeftBar = CGameUtility.FindObject(ParentPanel, "LeftBar");

        EventButton = CGameUtility.FindObject(LeftBar, "Event").GetComponent<CUGUIButton>();
        DailyButton = CGameUtility.FindObject(LeftBar, "Daily").GetComponent<CUGUIButton>();
        QuestButton = CGameUtility.FindObject(LeftBar, "Quest").GetComponent<CUGUIButton>();
        CollectButton = CGameUtility.FindObject(LeftBar, "Collect").GetComponent<CUGUIButton>();

        EventButtonNotify = CGameUtility.FindObject(EventButton.gameObject, "Noti");
        DailyButtonNotify = CGameUtility.FindObject(DailyButton.gameObject, "Noti");
        QuestButtonNotify = CGameUtility.FindObject(QuestButton.gameObject, "Noti");
        CollectButtonNotify = CGameUtility.FindObject(CollectButton.gameObject, "Noti");

        // The add order must match EBoardType: Daily=0, Quest=1, Collect=2, Event=3.
        ListButtons.Add(DailyButton);
        ListButtons.Add(QuestButton);
        ListButtons.Add(CollectButton);
        ListButtons.Add(EventButton);
    }

    public void OnEnter(bool setDefaultPanel = true)
    {
        DailyButton.OnButtonClick.AddListener(OnDailyButtonClick);
        QuestButton.OnButtonClick.AddListener(OnQuestButtonClick);
        CollectButton.OnButtonClick.AddListener(OnCollectButtonClick);
        EventButton.OnButtonClick.AddListener(OnEventButtonClick);

        if (setDefaultPanel)
        {
            CurrentBoardType = DefaultBoard;
            // The event is invoked without a null check, so a subscriber must already be attached.
            // CAchievementPanel subscribes in its OnInit, before it calls OnEnter.
            OnRequestChangeBoard(CurrentBoardType);
            _UpdateActiveIcon();
        }

        // With autoSwitch on, this can replace the default board just chosen if some task type is
        // done.
        RefreshNotify();
    }

    public void RefreshNotify(bool autoSwitch = true)
    {
        // All badges are hidden first, so only types present in the current TaskDoneType list stay
        // lit.
        DailyButtonNotify.SetActive(false);
        QuestButtonNotify.SetActive(false);
        CollectButtonNotify.SetActive(false);
        EventButtonNotify.SetActive(false);

        bool hasCheck = false;
        // Every recognised type lights its badge, but only the first one in list order switches
        // the board. For example, ["collect","daily"] lights both badges and selects Collect.
        // Unrecognised strings are skipped.
        foreach (string taskType in JQuestManager.Instance.TaskDoneType)
        {
            if (taskType == "daily")
            {
                DailyButtonNotify.SetActive(true);

                if (autoSwitch && !hasCheck)
                {
                    _RequestChangeBoard(EBoardType.Daily);
                    hasCheck = true;
                }
            }
            else if (taskType == "achievement")
            {
                QuestButtonNotify.SetActive(true);

                if (autoSwitch && !hasCheck)
                {
                    _RequestChangeBoard(EBoardType.Quest);
                    hasCheck = true;
                }

            }
            else if (taskType == "collect")
            {
                CollectButtonNotify.SetActive(true);

                if (autoSwitch && !hasCheck)
                {
                    _RequestChangeBoard(EBoardType.Collect);
                    hasCheck = true;
                }

            }
            else if (taskType == "event")
            {
                EventButtonNotify.SetActive(true);

                if (autoSwitch && !hasCheck)
                {
                    _RequestChangeBoard(EBoardType.Event);
                    hasCheck = true;
                }

            }
        }
    }


    public void OnInvisible()
    {
        // RemoveAllListeners clears every click listener on these buttons, not only the ones
        // OnEnter added.
        for (int i = 0; i < ListButtons.Count; i++)
        {
            ListButtons[i].OnButtonClick.RemoveAllListeners();
        }
    }

    private void _RequestChangeBoard(EBoardType type)
    {
        // Re-selecting the current board is a no-op, so no event is raised and the icons are not
        // redrawn.
        if (type != CurrentBoardType)
        {
            CurrentBoardType = type;
            OnRequestChangeBoard(CurrentBoardType);
            _UpdateActiveIcon();
        }
    }

    private void _UpdateActiveIcon()
    {
        int active = (int)CurrentBoardType;
        // Buttons without a CUGUIButtonSpriteActive component are skipped. For example, with
        // CurrentBoardType Collect (2), only ListButtons[2] is set active.
        for (int i = 0; i < ListButtons.Count; i++)
        {
            CUGUIButtonSpriteActive comActive = ListButtons[i].GetComponent<CUGUIButtonSpriteActive>();
            if (comActive == null) { continue; }

            if (active == i)
            {
                comActive.SetActive(true);
            }
            else
            {
                comActive.SetActive(false);
            }
        }

    }


    #region  Some call back
    private void OnDailyButtonClick(PointerEventData arg0)
    {
        _RequestChangeBoard(EBoardType.Daily);
    }

    private void OnQuestButtonClick(PointerEventData arg)
    {
        _RequestChangeBoard(EBoardType.Quest);
    }

    private void OnCollectButtonClick(PointerEventData arg)
    {
        _RequestChangeBoard(EBoardType.Collect);
    }

    private void OnEventButtonClick(PointerEventData arg)
    {
        _RequestChangeBoard(EBoardType.Event);
    }
    #endregion
}
