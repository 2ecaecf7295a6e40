/*
 * Toast message that closes itself one second after it appears, or earlier on a dim tap or on
 * Escape outside the tutorial. OnEnter restarts the countdown and plays the appear animation;
 * OnUpdateUGUI ticks the timer and closes the toast when it finishes. Closing sets the state to
 * OnExit and runs the stored action. OnInvisible holds the popup until the fade-out animation
 * ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using JCore;


public class CDialog0ButtonToastPopup : CUGUIBase
{
    private Text mContent;
    private CUGUIButton mDim;
    private Animator mAnim;
    private Action mAction;
    private JTimer mtimer;
    /// <summary>
    /// Seconds before auto-close, applied on each OnEnter.
    /// </summary>
    private float mtime = 1.0f;

    public CDialog0ButtonToastPopup(int id, string name, CUGUIManager.UGUIState state, string msg=""):
        base(id, name, state)
    {
    }

    public override void OnInit()
    {
        base.OnInit();

        ParentPanel = CGameUtility.FindObject(PopupPanel, "Dialog0ButtonToast");

        if (ParentPanel == null)
        {
            OnCreate("Dialog0ButtonToast");

            ParentPanel = CGameUtility.FindObject(PopupPanel, "Dialog0ButtonToast");
        }

        mAnim = ParentPanel.GetComponent<Animator>();
        mDim = CGameUtility.FindObject(ParentPanel, "Dim").GetComponent<CUGUIButton>();

        GameObject _BG = CGameUtility.FindObject(ParentPanel, "BG");
        mContent = CGameUtility.FindObject(_BG, "Content").GetComponent<Text>();

        // One timer instance is created here and reset by every OnEnter.
        mtimer = new JTimer();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        mDim.OnButtonClick.RemoveAllListeners();
        mDim.OnButtonClick.AddListener(OnClickClose);

        mAnim.Play("PopupCommonAppear");
      
        mtimer.SetCountDown(mtime);
}

    public override void OnUpdateUGUI(float deltaTime)
    {
        if(Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            OnClickClose(null);
        }

        mtimer.Update(deltaTime);
        if (mtimer.IsJustDone())
        {
            OnClickClose(null);
        }
    }

    public override void OnExit()
    {
        mDim.OnButtonClick.RemoveAllListeners();
        mAnim.Play("PopupCommonFadingOut");
    }

    public override bool OnInvisible()
    {
        if(CGameUtility.CheckAnimationDone(mAnim, "PopupCommonFadingOut"))
        {
            return true;
        }
        return false;
    }

    private void OnClickClose(PointerEventData arg0)
    {
        State = CUGUIManager.UGUIState.OnExit;
        // The action stays set after closing and runs again on later closes until it is replaced.
        if(mAction != null)
        {
            mAction();
        }
    }

    public void SetContent(string content)
    {
        mContent.text = content;
    }

    public void SetAction(Action button)
    {
        mAction = button;
    }

}
