/*
 * A general two-button dialog. Callers set the title, the content and the button labels with
 * SetContent, and the callbacks with SetAction. Either button runs its callback, if one is set,
 * and then closes the dialog. OnExit removes the listeners that OnEnter added.
 */
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CDialog2ButtonsPopup : CUGUIBase
{
	private Text mTitle;

	private Text mContent;

	private CUGUIButton mButton1;

	private CUGUIButton mButton2;

	/// <summary>
	/// The callbacks stay set after the dialog closes until SetAction replaces them. A reused
	/// dialog keeps the old ones unless SetAction is called again.
	/// </summary>
	private Action mAction1;

	private Action mAction2;

	public CDialog2ButtonsPopup(int id, string name, CUGUIManager.UGUIState state, string msg = "") : base(id, name, state, string.Empty)
	{

	}

	public override void OnInit()
	{
		base.OnInit();
		this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "Dialog2Buttons");
		if (this.ParentPanel == null)
		{
			this.OnCreate("Dialog2Buttons");
			this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "Dialog2Buttons");
		}
		this.mTitle = CGameUtility.FindObject(this.ParentPanel, "Title").GetComponent<Text>();
		this.mContent = CGameUtility.FindObject(this.ParentPanel, "Content").GetComponent<Text>();
		this.mButton1 = CGameUtility.FindObject(this.ParentPanel, "Button_1").GetComponent<CUGUIButton>();
		this.mButton2 = CGameUtility.FindObject(this.ParentPanel, "Button_2").GetComponent<CUGUIButton>();
	}

	public override void OnEnter()
	{
		this.ParentPanel.SetActive(true);
		this.mButton1.OnButtonClick.AddListener(new UnityAction<PointerEventData>(this.OnClickButton_1));
		this.mButton2.OnButtonClick.AddListener(new UnityAction<PointerEventData>(this.OnClickButton_2));
	}

	public override void OnExit()
	{
		this.mButton1.OnButtonClick.RemoveAllListeners();
		this.mButton2.OnButtonClick.RemoveAllListeners();
	}

	private void OnClickButton_1(PointerEventData arg0)
	{
		// The callback runs before State is set to OnExit.
		if (this.mAction1 != null)
		{
			this.mAction1();
		}
		this.HidePopup();
	}

	private void OnClickButton_2(PointerEventData arg0)
	{
		if (this.mAction2 != null)
		{
			this.mAction2();
		}
		this.HidePopup();
	}

	public void SetContent(string title, string content, string nameButton1, string nameButton2)
	{
		this.mTitle.text = title;
		this.mContent.text = content;
		// Each label is written to the Text child of its button.
		CGameUtility.FindObject(this.mButton1.gameObject, "Text").GetComponent<Text>().text = nameButton1;
		CGameUtility.FindObject(this.mButton2.gameObject, "Text").GetComponent<Text>().text = nameButton2;
	}

	public void SetAction(Action button_1, Action button_2)
	{
		this.mAction1 = button_1;
		this.mAction2 = button_2;
	}

	private void HidePopup()
	{
		this.State = CUGUIManager.UGUIState.OnExit;
	}
}
