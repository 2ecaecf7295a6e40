/*
 * Shows a crusade ancient popup that the player closes. OnEnter attaches the close handler to the
 * dim background and the exit button, and Escape also closes it outside tutorials. OnExit removes
 * those listeners so that the next OnEnter does not add duplicates.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CCrusadeAncientPopup : CUGUIBase
{
	private CUGUIButtonBasic dim;

	private CUGUIButton exit;

	private Text ancientDes;

	public CCrusadeAncientPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{

	}

	public override void OnInit()
	{
		base.OnInit();
		this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "PopupCrusadeAncient");
		if (this.ParentPanel == null)
		{
			this.OnCreate("PopupCrusadeAncient");
			this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "PopupCrusadeAncient");
		}
		this.dim = CGameUtility.FindObject(this.ParentPanel, "Dim").GetComponent<CUGUIButtonBasic>();
		this.exit = CGameUtility.FindObject(this.ParentPanel, "Exit").GetComponent<CUGUIButton>();
		this.ancientDes = CGameUtility.FindObject(this.ParentPanel, "txtAncient").GetComponent<Text>();
	}

	public override void OnEnter()
	{
		this.ParentPanel.SetActive(true);
		this.dim.OnButtonClick.AddListener(new UnityAction<PointerEventData>(this.OnClickClose));
		this.exit.OnButtonClick.AddListener(new UnityAction<PointerEventData>(this.OnClickClose));
	}

	public override bool OnVisible()
	{
		return true;
	}

	public override void OnUpdateUGUI(float deltaTime)
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
		{
			this.OnClickClose(null);
		}
	}

	public override void OnExit()
	{
		this.dim.OnButtonClick.RemoveAllListeners();
		this.exit.OnButtonClick.RemoveAllListeners();
	}

	public override bool OnInvisible()
	{
		return true;
	}

	/// <summary>
	/// Closing only sets State to OnExit. The dim, exit and Escape paths all end here.
	/// </summary>
	private void OnClickClose(PointerEventData arg0)
	{
		this.State = CUGUIManager.UGUIState.OnExit;
	}
}
