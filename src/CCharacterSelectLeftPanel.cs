/*
 * Drives the left-hand role filter bar of the character selection screen. It finds five role
 * buttons under LeftBar/BG_Left and turns a click on one into a board type. It then raises
 * OnRequestChangeBoard with that type and highlights the matching button. Call OnInit once to look
 * up the buttons, OnEnter to attach click listeners and OnInvisible to drop them. CurrentBoardType
 * is the state that every step reads and writes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CCharacterSelectLeftPanel
{
	/// <summary>
	/// Filled in enum order, so a button's index equals the value of its EBoardType, which
	/// _UpdateActiveIcon relies on; Unowned has no button.
	/// </summary>
	private List<CUGUIButton> ListButtons = new List<CUGUIButton>();
	private GameObject ParentPanel;
	private CUGUIButton mAllItem;
	private CUGUIButton mTanker;
	private CUGUIButton mSupporter;
	private CUGUIButton mNuker;
	private CUGUIButton mDamageDealer;
	private EBoardType DefaultBoard;
	public event Action<EBoardType> OnRequestChangeBoard;
	public EBoardType CurrentBoardType { get; private set; }

	public enum EBoardType
	{
		All,
		Tanker,
		Supporter,
		Nuker,
		DamageDealer,
		Unowned
	}

	public CCharacterSelectLeftPanel(GameObject parent, EBoardType defaultBoard = EBoardType.All)
	{
		CurrentBoardType = DefaultBoard = defaultBoard;
		ParentPanel = parent;
	}

	public void OnInit()
	{
		GameObject leftBar = CGameUtility.FindObject(ParentPanel, "LeftBar");
		GameObject BG_Left = CGameUtility.FindObject(leftBar, "BG_Left");

		mAllItem = CGameUtility.FindObject(BG_Left, "All").GetComponent<CUGUIButton>();
		mTanker = CGameUtility.FindObject(BG_Left, "Tanker").GetComponent<CUGUIButton>();
		mSupporter = CGameUtility.FindObject(BG_Left, "Supporter").GetComponent<CUGUIButton>();
		mNuker = CGameUtility.FindObject(BG_Left, "Nuker").GetComponent<CUGUIButton>();
		mDamageDealer = CGameUtility.FindObject(BG_Left, "DamageDealer").GetComponent<CUGUIButton>();

		ListButtons.Add(mAllItem);
		ListButtons.Add(mTanker);
		ListButtons.Add(mSupporter);
		ListButtons.Add(mNuker);
		ListButtons.Add(mDamageDealer);
	}

	public void OnEnter(bool setDefaultPanel = true)
	{
		mAllItem.OnButtonClick.AddListener(OnAllClick);
		mTanker.OnButtonClick.AddListener(OnTankerClick);
		mSupporter.OnButtonClick.AddListener(OnSupporterClick);
		mNuker.OnButtonClick.AddListener(OnNukerClick);
		mDamageDealer.OnButtonClick.AddListener(OnDamDealerClick);

		// Resetting to the default raises OnRequestChangeBoard even when the board has not
		// changed. The event is invoked directly, so a handler must be subscribed before this
		// call.
		if(setDefaultPanel)
		{
			CurrentBoardType = DefaultBoard;
			OnRequestChangeBoard(CurrentBoardType);
			_UpdateActiveIcon();
		}
	}

	public void OnInvisible()
	{
		for(int i = 0; i < ListButtons.Count; i++)
			ListButtons[i].OnButtonClick.RemoveAllListeners();
	}

	/// <summary>
	/// Shared by all five click handlers: it stores the new type, notifies listeners and then
	/// redraws the highlights.
	/// </summary>
	void _RequestChangeBoard(EBoardType type)
	{
		// NOTE: No need to change.
		if(type == CurrentBoardType)
			return;

		CurrentBoardType = type;
		OnRequestChangeBoard(CurrentBoardType);
		_UpdateActiveIcon();
	}

	void _UpdateActiveIcon()
	{
		// Example: Nuker has value 3, so only the fourth button, mNuker, is highlighted. For
		// Unowned (5) no index matches and every highlight is switched off. Buttons without a
		// CUGUIButtonSpriteActive are skipped.
		int activeIndex = (int)CurrentBoardType;

		for(int i = 0; i < ListButtons.Count; i++)
		{
			var spriteChanger = ListButtons[i].GetComponent<CUGUIButtonSpriteActive>();

			if(spriteChanger == null)
				continue;

			if(activeIndex == i)
				spriteChanger.SetActive(true);
			else
				spriteChanger.SetActive(false);
		}
	}

	#region Board button event
	private void OnAllClick(PointerEventData arg0)
	{
		_RequestChangeBoard(EBoardType.All);
	}

	private void OnDamDealerClick(PointerEventData arg0)
	{
		_RequestChangeBoard(EBoardType.DamageDealer);
	}

	private void OnNukerClick(PointerEventData arg0)
	{
		_RequestChangeBoard(EBoardType.Nuker);
	}

	private void OnSupporterClick(PointerEventData arg0)
	{
		_RequestChangeBoard(EBoardType.Supporter);
	}

	private void OnTankerClick(PointerEventData arg0)
	{
		_RequestChangeBoard(EBoardType.Tanker);
	}
	#endregion
}
