/*
 * Shows the chosen character's story. OnInit finds the StoryText label on Board_Story, and OnEnter
 * fills it with the localized text for the character's Story key.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CHeroInfoStoryBoard : CHeroInfoBaseBoard
{
	private CHeroInfoPanel pHeroInfoV2;
	private Text txtDisplay;
	
	public CHeroInfoStoryBoard(GameObject parent, CHeroInfoPanel heroInfoV2) : base(parent, heroInfoV2)
	{
		pHeroInfoV2 = heroInfoV2;
	}
	
	//--------------------------------------------------------------------------------
	public override void OnInit()
	{
		base.OnInit();
		
		Board = CGameUtility.FindObject(ParentPanel, "Board_Story");
		txtDisplay = CGameUtility.FindObject(Board, "StoryText").GetComponent<Text>();
	}
	
	public override void OnEnter()
	{
		_Refresh();
	}
		
	public override void SetActive(bool val)
	{
		base.SetActive(val);
	}
	
	private void _Refresh()
	{
		// The character's Story field is a language key, not display text.
		txtDisplay.text = CLanguageManager.LoadKey(GetChosenChar().Info.Story);
	}
	
};
