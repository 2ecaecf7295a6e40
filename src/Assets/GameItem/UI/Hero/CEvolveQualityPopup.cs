/*
 * Shows a popup that compares a character at its current quality with the same character one
 * quality higher, with owned versus required soul stones and diamonds, and on confirm sends an
 * evolve-quality online action. SetCharacter and SetHeroInfoEquipBoard must be called before
 * OnEnter, because OnEnter reads the character and the completion callback forwards the result to
 * the board. OnEnter adds the button listeners and OnExit removes them again.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CEvolveQualityPopup : CUGUIBase
{
	private CUGUIButton mExit;
	private CUGUIButton mEvolveQuality;
	
	private CUGUIButtonCharacter mCurrentQuality;
	private CUGUIButtonCharacter mNextQuality;

	private JCharacter mChar;
	private CHeroInfoEquipBoard mBoard;
	private Text mRequireSoul;
	private Text mRequireDiamond;

	public CEvolveQualityPopup(int id, string name, CUGUIManager.UGUIState state)
		: base(id, name, state, string.Empty)
	{}
	public override void OnInit()
	{
		base.OnInit();
		// If the panel is not yet under PopupPanel, it is created from the prefab and searched for
		// a second time.
		ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupEvolveQuality");
		if (ParentPanel == null)
		{
			base.OnCreate("PopupEvolveQuality");
			ParentPanel = CGameUtility.FindObject(PopupPanel,"PopupEvolveQuality");
		}
		mExit = CGameUtility.FindObject(ParentPanel,"Exit").GetComponent<CUGUIButton>();
		mEvolveQuality = CGameUtility.FindObject(ParentPanel, "EvolveQuality").GetComponent<CUGUIButton>();
		mCurrentQuality = CGameUtility.FindObject(ParentPanel ,"CurrentQuality").GetComponent<CUGUIButtonCharacter>();
		mNextQuality = CGameUtility.FindObject(ParentPanel,"NextQuality").GetComponent<CUGUIButtonCharacter>();
		GameObject aRequireType1 = CGameUtility.FindObject (ParentPanel,"Type1");
		mRequireSoul = CGameUtility.FindObject (aRequireType1,"txtRequired").GetComponent<Text> ();
		aRequireType1 = CGameUtility.FindObject (ParentPanel,"Type2");
		mRequireDiamond = CGameUtility.FindObject (aRequireType1,"txtRequired").GetComponent<Text> ();
	}
	public override void OnEnter ()
	{
		ParentPanel.SetActive(true);
		mExit.OnButtonClick.AddListener(OnClickExit);
		mEvolveQuality.OnButtonClick.AddListener (OnClickConfirm);
		mCurrentQuality.Init (false);
		mCurrentQuality.SetInfo (mChar.Info);
		mCurrentQuality.SetGrade (mChar.Grade);
		mCurrentQuality.SetQuality (mChar.Quality);
		mCurrentQuality.SetLevel (mChar.Level);
		mCurrentQuality.SetStar (mChar.Star);
		mNextQuality.Init (false);
		mNextQuality.SetInfo (mChar.Info);
		mNextQuality.SetGrade (mChar.Grade);
		// The next-quality preview copies every value from the current one except quality, which
		// is raised by one.
		mNextQuality.SetQuality (mChar.Quality + 1);
		mNextQuality.SetLevel (mChar.Level);
		mNextQuality.SetStar (mChar.Star);
		// Both texts read owned over required, for example "12/30".
		mRequireSoul.text = mChar.SoulStone.Quantity + "/" + mChar.QualityInfo.SoulQuantity;
		mRequireDiamond.text = JUserProfile.Instance.Diamond +"/"+ mChar.QualityInfo.DiamondQuantity;
	}
	public override bool OnVisible()
    {
		return true;
	}
	public override void OnUpdateUGUI (float deltaTime)
	{
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            this.HidePopup();
        }
	}
	public override void OnExit ()
	{
		mExit.OnButtonClick.RemoveAllListeners();
		mEvolveQuality.OnButtonClick.RemoveAllListeners ();
	}
	public override bool OnInvisible()
    {
		return true;
	}
	public void HidePopup()
    {
		ParentPanel.SetActive(false);
		State = CUGUIManager.UGUIState.OnExit;
	}
	private void OnClickExit(PointerEventData arg0)
    {
		this.HidePopup();
    }

	private void OnClickConfirm(PointerEventData arg0)
	{
        // The popup is hidden before any check, so the error dialog or loading popup that follows
        // appears without it.
        HidePopup();
		int currentDiamond = JUserProfile.Instance.Diamond;
		JCharacterStarInfo starInfo = mChar.StarInfo;
		if (starInfo == null) {
			CDialog0ButtonPopup aMaxStarPopup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup ("Dialog0ButtonPopup", string.Empty);
			aMaxStarPopup.SetContent (CLanguageManager.LoadKey ("_ch_txtSomethingWrong"), false);
			return;
		}
		// If SoulStone or QualityInfo is null, the method ends with no dialog and no action.
		if (mChar.SoulStone != null && mChar.QualityInfo != null) {
			// All three must hold. With MaxStar 5, star 5, 30 of 30 soul stones and 200 diamonds
			// against 150, it evolves; one star or one stone short shows the message instead.
			if (mChar.Star >= mChar.QualityInfo.MaxStar && mChar.SoulStone.Quantity >= mChar.QualityInfo.SoulQuantity && currentDiamond >= mChar.QualityInfo.DiamondQuantity) {
				// evolve
				this.OnEvolveQuality(mChar._ID);
			}else {
				CDialog0ButtonPopup aMaxStarPopup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop ("Dialog0ButtonPopup", string.Empty);
				aMaxStarPopup.SetContent (CLanguageManager.LoadKey ("_ch_txtNeedUpStarOrSoulStoneOrDiamonds"), false);
				return;
			}
		}     
	}

    /// <summary>
    /// Shows the loading popup, queues one evolve action keyed by heroID, then flushes the
    /// account's queued actions, with _OnActionEvolveQualityComplete as the callback.
    /// </summary>
    internal void OnEvolveQuality(string charID)
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        JOnlineAction action = new JOnlineAction();
        action.Action = EOnlineAction.CharacterEvolveQuality;
        action.Data["heroID"] = charID;
        JAccount.Instance.AddOnlineAction(action);
        JAccount.Instance.FlushAction(_OnActionEvolveQualityComplete);
    }
	/// <summary>
	/// Passes the success flag to the equip board that opened this popup.
	/// </summary>
	private void _OnActionEvolveQualityComplete(bool s)
	{
		mBoard._OnEvolveQualityComplete (s);
	}
	public void SetCharacter(JCharacter character)
	{
		mChar = character;
	}
	public void SetHeroInfoEquipBoard (CHeroInfoEquipBoard board)
	{
		mBoard = board;
	}
}
