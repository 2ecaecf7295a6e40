/*
 * Shows a guild point popup whose only control is an Exit button. OnInit reuses the
 * PopupGuildPoint object under PopupPanel or creates it, and OnEnter shows it and wires Exit.
 * Escape closes it outside tutorials, and OnExit drops the Exit listener.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CGuildPointPopup : CUGUIBase
{
    private CUGUIButton mExit;

    public CGuildPointPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
    {
    }

    public override void OnInit()
    {
        base.OnInit();

        ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupGuildPoint");
        if (ParentPanel == null)
        {
            OnCreate("PopupGuildPoint");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupGuildPoint");
        }

        GameObject panel = CGameUtility.FindObjectChild(ParentPanel, "Panel");
        mExit = CGameUtility.FindObjectChild(panel, "Exit").GetComponent<CUGUIButton>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);

        mExit.OnButtonClick.AddListener(OnClickClose);
    }

    public override void OnExit()
    {
        mExit.OnButtonClick.RemoveAllListeners();
    }

    public override void OnUpdateUGUI(float deltaTime)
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
        // Closing only sets State to OnExit; nothing is hidden here.
        State = CUGUIManager.UGUIState.OnExit;
    }
}
