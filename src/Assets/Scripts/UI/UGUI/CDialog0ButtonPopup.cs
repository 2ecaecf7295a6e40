/*
 * Message dialog with no buttons, closed by tapping the dim background or by pressing Escape
 * outside the tutorial. SetContent fills the text and can request the Bingo animation for the next
 * showing only; OnEnter plays it and clears the flag. Closing sets the state to OnExit and runs
 * the stored action. OnInvisible keeps the popup visible until the Disappear animation finishes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;


public class CDialog0ButtonPopup : CUGUIBase
{
    private Text m_txtContent;
    private CUGUIButton m_btnDim;
    private Animator m_pAnimator;
    private Action m_pAction;
    private bool m_isBingo = false;
    private UnityEngine.UI.Image m_imgDimBG;

    public CDialog0ButtonPopup(int id, string name, CUGUIManager.UGUIState state, string msg = "") 
        : base(id, name, state) {}

    public override void OnInit() {
        base.OnInit();

        ParentPanel = CGameUtility.FindObject(PopupPanel, "Dialog0Button");
        
        if (ParentPanel == null) {
            OnCreate("Dialog0Button");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "Dialog0Button");
        }

        m_pAnimator = ParentPanel.GetComponent<Animator>();
        m_btnDim = CGameUtility.FindObject(ParentPanel, "Dim").GetComponent<CUGUIButton>();

        GameObject _BG = CGameUtility.FindObject(ParentPanel, "BG");
        m_txtContent = CGameUtility.FindObject(_BG, "Content").GetComponent<Text>();
    }
    public override void OnEnter() {
        ParentPanel.SetActive(true);
        // Removing listeners first keeps repeated entries from stacking extra close handlers.
        m_btnDim.OnButtonClick.RemoveAllListeners();
        m_btnDim.OnButtonClick.AddListener(OnClickClose);

        if (m_isBingo) {
            m_pAnimator.Play("Bingo");
        }
        else {
            m_pAnimator.Play("Appear");
        }
        m_isBingo = false;
    }

    public override void OnUpdateUGUI(float deltaTime) {
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial()) {
            OnClickClose(null);
        }
    }

    public override void OnExit() {
        m_btnDim.OnButtonClick.RemoveAllListeners();
        m_pAnimator.Play("Disappear");
    }

    /// <summary>
    /// Returns false until Disappear has played out.
    /// </summary>
    public override bool OnInvisible() {
        if (CGameUtility.CheckAnimationDone(m_pAnimator, "Disappear")) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The action is not cleared here or on exit, so it runs on every later close until SetAction
    /// replaces it.
    /// </summary>
    private void OnClickClose(PointerEventData arg0) {
        State = CUGUIManager.UGUIState.OnExit;
        if (m_pAction != null) {
            m_pAction();
        }
    }

    public void SetContent(string content, bool isBingo = false) {
        m_txtContent.text = content;
        m_isBingo = isBingo;
    }

    public void SetAction(Action button) {
        m_pAction = button;
    }

}
