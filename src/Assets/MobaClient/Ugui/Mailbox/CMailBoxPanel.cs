/*
 * Hosts the mailbox screen by joining a left board list, fixed to the mail board, with a main
 * content panel under the canvas. OnEnter wires the HUD back button, sets up the HUD bars and
 * pushes this panel onto the navigation flow, while OnExit removes the listener and hides both sub
 * panels.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CMailBoxPanel : CUGUIBase
{
	private CUGUIButton mBack;

	private CMailBoxLeftPanel mLeftPanel;
	private CMailBoxMainPanel mMainPanel;

	public CMailBoxPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
		: base(id, name, state, prefabName)
	{

	}

	public override void OnInit()
	{
		base.OnInit();

		Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
		ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"), PrefabName);

		mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();

		mLeftPanel = new CMailBoxLeftPanel(ParentPanel, CMailBoxLeftPanel.EBoardType.Maill);
		mLeftPanel.OnInit();
		mLeftPanel.OnRequestChangeBoard += mLeftPanel_OnRequestChangeBoard;

		mMainPanel = new CMailBoxMainPanel(ParentPanel);
		mMainPanel.OnInit();
	}

	public override void OnEnter()
	{
		base.OnInit();

		ParentPanel.SetActive(true);

		// Removed in OnExit so repeated visits do not stack listeners.
		mBack.OnButtonClick.AddListener(new UnityEngine.Events.UnityAction<PointerEventData>(OnClickBack));

		mLeftPanel.OnEnter(true);

		mMainPanel.OnEnter();

		CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, true, true, false, false, false,
													   false, false, false);
		CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);

		// Adds this panel to the flow stack so the back action can return to the screen before it.
		CUGUIManager.Instance.PushFlow(this);

		CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");

		SetProjectionCamera(true);
	}

	public override void OnUpdateUGUI(float dt)
	{
		// Escape is ignored while a popup is open or a tutorial is running.
		if (Input.GetKeyDown(KeyCode.Escape) && !CUGUIManager.Instance.IsPopupOnScene() && !JUserProfile.Instance.IsTutorial())
		{
			OnClickBack(null);
		}
	}

	public override void OnExit()
	{
		mBack.OnButtonClick.RemoveAllListeners();
		mLeftPanel.OnInvisible();
		mMainPanel.OnInvisible();
	}

	public override bool OnInvisible()
	{
		return true;
	}

	private void OnClickBack(PointerEventData arg0)
	{
		CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.GetPopFlow(), true);
	}

	/// <summary>
	/// Only the mail board refreshes the main panel; change and chat requests return without
	/// action.
	/// </summary>
	void mLeftPanel_OnRequestChangeBoard(CMailBoxLeftPanel.EBoardType obj)
	{
		switch (obj)
		{
			case CMailBoxLeftPanel.EBoardType.Change:
				return;
			case CMailBoxLeftPanel.EBoardType.Chat:
				return;
			case CMailBoxLeftPanel.EBoardType.Maill:
				mMainPanel.Refresh();
				break;
			default:
				return;
		}
	}
}
