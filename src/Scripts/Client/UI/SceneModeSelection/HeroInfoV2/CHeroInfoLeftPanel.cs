/*
 * Runs the tab bar that switches between the hero info boards. The constructor only stores the
 * parent and the default board. OnInit finds the tab buttons under "TabBar" and maps each board
 * type to its button. OnEnter shows the bar, wires the click handlers and can announce the default
 * board. Each click goes through _RequestChangeBoard, which raises OnRequestChangeBoard and moves
 * the highlight, and OnInvisible removes the handlers. OnUpdate hides the artisan tab while the
 * chosen character is a pet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CHeroInfoLeftPanel
{
	/// <summary>
	/// Raised with the board to show, and the owner switches boards in response. It is invoked
	/// without a null check, so a handler must be subscribed before OnEnter or any tab click.
	/// </summary>
	public event Action< EBoardType > OnRequestChangeBoard;
	
	public enum EBoardType { Equip, Skill, Attribute, Story, Artisan };
	
	GameObject goParentPanel;
	
	GameObject goTabBar;
	CUGUIButton btnLeft_Equip;
	CUGUIButton btnLeft_Skill;
	CUGUIButton btnLeft_Attribute;
	CUGUIButton btnLeft_Story;
	CUGUIButton btnLeft_Artisan;
	
	EBoardType eDefaultBoard;
	/// <summary>
	/// Holds the board last requested, so that a click on the tab already shown raises nothing.
	/// </summary>
	EBoardType eCurrentBoardType;
	
	Dictionary< EBoardType, CUGUIButton> pButtonCollection = new Dictionary<EBoardType, CUGUIButton> ();
	
	public CHeroInfoLeftPanel(GameObject parent, EBoardType defaultBoard = EBoardType.Attribute)
	{
		goParentPanel = parent;
		eCurrentBoardType = eDefaultBoard = defaultBoard;
	}
	
	//--------------------------------------------------------------------------------	
	
	public void OnInit()
	{
		goTabBar					= CGameUtility.FindObject(goParentPanel, "TabBar");
		
		btnLeft_Equip				= CGameUtility.FindObject(goTabBar, "EQUIP").GetComponent<CUGUIButton>();
		btnLeft_Skill				= CGameUtility.FindObject(goTabBar, "SKILL").GetComponent<CUGUIButton>();
		btnLeft_Attribute			= CGameUtility.FindObject(goTabBar, "ATTRIBUTE").GetComponent<CUGUIButton>();
		btnLeft_Story				= CGameUtility.FindObject(goTabBar, "STORY").GetComponent<CUGUIButton>();
		btnLeft_Artisan				= CGameUtility.FindObject(goTabBar, "ARTISAN").GetComponent<CUGUIButton>();
		
		pButtonCollection[EBoardType.Equip] 		= btnLeft_Equip;
		pButtonCollection[EBoardType.Skill] 		= btnLeft_Skill;
		pButtonCollection[EBoardType.Attribute] 	= btnLeft_Attribute;
		pButtonCollection[EBoardType.Story]			= btnLeft_Story;
		pButtonCollection[EBoardType.Artisan]		= btnLeft_Artisan	;
	}

	/// <summary>
	/// Must follow OnInit, because the buttons are found there. The listeners added here stay until
	/// OnInvisible clears them, so enter and invisible calls are meant to alternate. With
	/// setDefaultPanel true, the default board is announced even when it is already current, unlike
	/// a click.
	/// </summary>
	public void OnEnter(bool setDefaultPanel = true)
	{
		SetActive(true);
		btnLeft_Equip	.OnButtonClick.AddListener 	(OnEquipClick);
		btnLeft_Skill	.OnButtonClick.AddListener 	(OnSkillClick);
		btnLeft_Attribute. OnButtonClick .AddListener (OnAttributeClick);
		btnLeft_Story	.OnButtonClick.AddListener 	(OnStoryClick);
		btnLeft_Artisan .OnButtonClick.AddListener 	(OnArtisanClick);
		
		if(setDefaultPanel)
		{
			eCurrentBoardType = eDefaultBoard;
			OnRequestChangeBoard(eCurrentBoardType);
			_UpdateActiveIcon();
		}
	}
	
	public void OnUpdate(float dt)
	{
		JCharacter pChar = GetChosenChar();
		if(pChar != null && pChar.Info != null)
		{
			// Pets are recognised by an ID containing "p". For them the artisan tab is hidden on
			// every update, and it is shown again for any other character.
			bool bIsPet = 	pChar.Info._ID.Contains("p");
			if(bIsPet)
			{
				if(btnLeft_Artisan != null)
					btnLeft_Artisan.SetActive(false);
	           
			}
			else
			{
				if(btnLeft_Artisan != null)
					btnLeft_Artisan.SetActive(true);
			}
		}
	}

	bool IsPet()
	{
		JCharacter pChar = GetChosenChar();
		if(pChar != null && pChar.Info != null)
		{
			bool bIsPet = 	pChar.Info._ID.Contains("p");
			return bIsPet;
		}
		return false;
	}
    
	public void OnInvisible()
	{
		btnLeft_Equip	.OnButtonClick.RemoveAllListeners();
		btnLeft_Skill	.OnButtonClick.RemoveAllListeners();
		btnLeft_Attribute	.OnButtonClick.RemoveAllListeners();
		btnLeft_Story	.OnButtonClick.RemoveAllListeners();
		btnLeft_Artisan .OnButtonClick.RemoveAllListeners();
	}
	
	void _RequestChangeBoard(EBoardType type)
	{
		//Make sure to change panel only once
		if(type != eCurrentBoardType)
		{
			eCurrentBoardType = type;
			
			OnRequestChangeBoard(eCurrentBoardType);
			_UpdateActiveIcon();
		}
	}
	
	/// <summary>
	/// Every tab button needs a CUGUIButtonSpriteActive. Only the current board's tab is set
	/// active, and all the others are cleared.
	/// </summary>
	void _UpdateActiveIcon()
	{
		foreach(KeyValuePair<EBoardType, CUGUIButton> pEntry in pButtonCollection)
		{
			CUGUIButtonSpriteActive pButton = pEntry.Value.GetComponent<CUGUIButtonSpriteActive>();
			if(pEntry.Key == eCurrentBoardType)
			{
				pButton.SetActive(true);
			}
			else
			{
				pButton.SetActive(false);
			}
		}
	}
	
	public void SetActive(bool value)
	{
		goTabBar.SetActive(value);
	}
	//-----------------
	//Event Handles
	//-----------------
		
	void OnEquipClick(PointerEventData arg0)
	{
		_RequestChangeBoard(EBoardType.Equip);
	}
	void OnSkillClick(PointerEventData arg0)
	{
		_RequestChangeBoard(EBoardType.Skill);
	}
	void OnAttributeClick(PointerEventData arg0)
	{
		_RequestChangeBoard(EBoardType.Attribute);
	}
	void OnStoryClick(PointerEventData arg0)
	{
		_RequestChangeBoard(EBoardType.Story);
	}
	void OnArtisanClick(PointerEventData arg0)
	{
		// While the profile is in tutorial mode, the artisan click also hides the tutorial before
		// the board changes.
		if(JUserProfile.Instance.IsTutorial())
		{
			CTutorialManager.Instance.HideTutorial();
		}
		
		_RequestChangeBoard(EBoardType.Artisan);
	}

	/// <summary>
	/// The selection index counts heroes first, then pets. With 3 heroes, index 2 returns
	/// ListHero[2] and index 4 returns ListPet[1].
	/// </summary>
	JCharacter GetChosenChar()
	{
		if(CUserCache.MemCache_CharacterSelectionIndex < JUserProfile.Instance.ListHero.Count)
			return JUserProfile.Instance.ListHero[CUserCache.MemCache_CharacterSelectionIndex];
		else
			return JUserProfile.Instance.ListPet[CUserCache.MemCache_CharacterSelectionIndex - JUserProfile.Instance.ListHero.Count];
	}
};
