/*
 * Tracks which board of the mail popup is selected and drives the left button bar. OnInit finds
 * the buttons, OnEnter wires their clicks and can select the default board, and OnInvisible
 * unhooks the clicks. A board change raises OnRequestChangeBoard for the owner to swap content,
 * then refreshes the highlight.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CMailBoxLeftPanel
{
	public enum EBoardType
	{
		Maill = 0,
		Change, Chat,
	}

	public event System.Action<EBoardType> OnRequestChangeBoard;
	public EBoardType CurrentBoardType { get; private set; }

	GameObject ParentPanel;

	CUGUIButton MailButton;
	CUGUIButton RefreshButton;

	List<CUGUIButton> ListButtons = new List<CUGUIButton>();
	EBoardType DefaultBoard;

	public CMailBoxLeftPanel(GameObject parent, EBoardType defaultBoard = EBoardType.Maill)
	{
		ParentPanel = parent;
		CurrentBoardType = DefaultBoard = defaultBoard;
	}

	public void OnInit()
	{
		GameObject LefButtonBar = CGameUtility.FindObject (ParentPanel, "LeftBar");

		MailButton = CGameUtility.FindObject (LefButtonBar, "MailBox").GetComponent<CUGUIButton>();
		RefreshButton = CGameUtility.FindObject (LefButtonBar, "Refresh").GetComponent<CUGUIButton>();
	}

	public void OnEnter(bool setDefaultPanel = true)
	{
		MailButton.OnButtonClick.AddListener (OnMaillButtonClick);
		RefreshButton.OnButtonClick.AddListener (OnRefreshButtonClick);

		ListButtons.Clear ();

		ListButtons.Add (MailButton);

		// When false, CurrentBoardType keeps the board that was current before and no event is
		// raised.
		if (setDefaultPanel) 
		{
			CurrentBoardType = DefaultBoard;
			OnRequestChangeBoard (CurrentBoardType);
			_UpdateActiveIcon();
		}
	}

	public void OnInvisible()
	{
		for(int i = 0, count = ListButtons.Count; i < count; i++)
		{
			ListButtons [i].OnButtonClick.RemoveAllListeners ();
		}
	}

	void _RequestChangeBoard(EBoardType type)
	{
		// Choosing the board already shown does nothing; the refresh button is the path that
		// re-raises the same board.
		if (type != CurrentBoardType)
		{
			CurrentBoardType = type;
			OnRequestChangeBoard (CurrentBoardType);
			_UpdateActiveIcon ();
		}
	}

	void _UpdateActiveIcon ()
	{
		// The enum value is used as the ListButtons index, so the list must be filled in enum
		// order: Maill (0) highlights ListButtons[0], the mail button.
		int index = (int)CurrentBoardType;

		for(int i = 0, count = ListButtons.Count; i < count; i++)
		{
			CUGUIButtonSpriteSwitcher switcher = ListButtons [i].GetComponent<CUGUIButtonSpriteSwitcher>();
			if (switcher == null)
				continue;

			if (index == i) {
				switcher.SetActive (true);
			} else 
			{
				switcher.SetActive (false);
			}
		}
	}

	void OnMaillButtonClick (PointerEventData arg0)
	{
		_RequestChangeBoard (EBoardType.Maill);
	}

	void OnRefreshButtonClick (PointerEventData arg)
	{
		// Re-raises the event with the unchanged board, bypassing the equality check in
		// _RequestChangeBoard so the owner reloads the current content.
		if(OnRequestChangeBoard != null)
			OnRequestChangeBoard(CurrentBoardType);
	}
}
