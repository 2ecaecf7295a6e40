/*
 * Dialog with a title, a message and one labelled button; the button, or Escape outside the
 * tutorial, closes it and then runs the stored action. SetContent, SetEffect and SetAction
 * configure the next showing. OnEnter passes the effect flags to the animator's Firework and
 * GradeUp parameters. OnExit resets both effects and the action, so each showing must configure
 * them again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CDialog1ButtonPopup : CUGUIBase
{
    private Text mTitle;
    private Text mContent;
    private CUGUIButton mButton;
    private Animator mAnimator;

    private Action mAction;

    private bool mIsFirework;
    private bool mIsGradeUp;

    public CDialog1ButtonPopup(int id, string name, CUGUIManager.UGUIState state, string msg = "") : base(id, name, state) { }

    public override void OnInit()
    {
        base.OnInit();
        ParentPanel = CGameUtility.FindObject(PopupPanel, "Dialog1Button");
        if (ParentPanel == null)
        {
            OnCreate("Dialog1Button");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "Dialog1Button");
        }

        mTitle = CGameUtility.FindObject(ParentPanel, "Title").GetComponent<Text>();
        mContent = CGameUtility.FindObject(ParentPanel, "Content").GetComponent<Text>();
        mButton = CGameUtility.FindObject(ParentPanel, "Button_1").GetComponent<CUGUIButton>();

        mAnimator = ParentPanel.GetComponent<Animator>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        
        // Listeners are removed on exit, so this single add does not accumulate.
        mButton.OnButtonClick.AddListener(OnClickButton);

        mAnimator.SetBool("Firework", mIsFirework);
        mAnimator.SetBool("GradeUp", mIsGradeUp);
    }

    public override void OnExit()
    {
        mButton.OnButtonClick.RemoveAllListeners();
        
        SetEffect(false, false);
        SetAction(null);
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            OnClickButton(null);
        }
    }

    /// <summary>
    /// The state is set to OnExit before the action runs.
    /// </summary>
    private void OnClickButton(PointerEventData arg0)
    {
        Hide();
        if (mAction != null)
        {
            mAction();
        }
    }

    public void SetContent(string title, string content, string nameButton)
    {
        mTitle.text = title;
        mContent.text = content;
        // The button label is looked up on each call from the button's Text child.
        CGameUtility.FindObject(mButton.gameObject, "Text").GetComponent<Text>().text = nameButton;
    }

    public void SetEffect(bool isFirework = false, bool isGradeUp = false)
    {
        mIsFirework = isFirework;
        mIsGradeUp = isGradeUp;
    }

    public void SetAction(Action action = null)
    {
        mAction = action;
    }

    private void Hide()
    {
        State = CUGUIManager.UGUIState.OnExit;
        
    }
}
