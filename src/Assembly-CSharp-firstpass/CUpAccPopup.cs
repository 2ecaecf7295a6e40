/*
 * Shows the level-up popup. It compares the previous level's team level, energy, max energy and
 * hero level cap with the current values, and adds an unlock note for the player's level. OnEnter
 * fills the texts and picks the background sprite by the current scene. The dim button, the exit
 * button and Escape all close it through HidePopup, which also resets the stored level-up value
 * through CUserCache.SetUserLevelUp(0). During a tutorial, the tutorial menu is loaded both on
 * enter and in OnInvisible.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CUpAccPopup : CUGUIBase
{
	/// <summary>
	/// The plain texts show the previous level's values through language keys. The matching ...Next
	/// texts show the current values as plain numbers.
	/// </summary>
	private Text mTeamLvUp;

	private Text mTeamLvUpNext;

	private Text mCurrentEnergy;

	private Text mCurrentEnergyNext;

	private Text mMaxEnergy;

	private Text mMaxEnergyNext;

	private Text mHeroesMaxLv;

	private Text mHeroesMaxLvNext;

	private Text mNode;

	private CUGUIButton mDim;

	private CUGUIButton mExit;

    /// <summary>
    /// Image on the same Dim object that holds mDim. Its sprite changes with the scene.
    /// </summary>
    private Image Dim;

    private Image BG;

    private Sprite Sprite;

    public CUpAccPopup(int id, string name, CUGUIManager.UGUIState state, string msg = "") : base(id, name, state, string.Empty)
	{

	}

	public override void OnInit()
	{
		base.OnInit();
		this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "PopupUpAcc");
		if (this.ParentPanel == null)
		{
			this.OnCreate("PopupUpAcc");
			this.ParentPanel = CGameUtility.FindObject(this.PopupPanel, "PopupUpAcc");
		}
		this.mTeamLvUp = CGameUtility.FindObject(this.ParentPanel, "TeamLvUp").GetComponent<Text>();
		this.mTeamLvUpNext = CGameUtility.FindObject(this.ParentPanel, "TeamLvUpNext").GetComponent<Text>();
		this.mCurrentEnergy = CGameUtility.FindObject(this.ParentPanel, "CurrentEnergy").GetComponent<Text>();
		this.mCurrentEnergyNext = CGameUtility.FindObject(this.ParentPanel, "CurrentEnergyNext").GetComponent<Text>();
		this.mMaxEnergy = CGameUtility.FindObject(this.ParentPanel, "MaxEnergy").GetComponent<Text>();
		this.mMaxEnergyNext = CGameUtility.FindObject(this.ParentPanel, "MaxEnergyNext").GetComponent<Text>();
		this.mHeroesMaxLv = CGameUtility.FindObject(this.ParentPanel, "HeroesMaxLv").GetComponent<Text>();
		this.mHeroesMaxLvNext = CGameUtility.FindObject(this.ParentPanel, "HeroesMaxLvNext").GetComponent<Text>();
		this.mNode = CGameUtility.FindObject(this.ParentPanel, "Node").GetComponent<Text>();
		this.mDim = CGameUtility.FindObject(this.ParentPanel, "Dim").GetComponent<CUGUIButton>();
		this.mExit = CGameUtility.FindObject(this.ParentPanel, "Exit").GetComponent<CUGUIButton>();
        this.Dim = CGameUtility.FindObject(this.ParentPanel, "Dim").GetComponent<Image>();
        this.BG = CGameUtility.FindObject(this.ParentPanel, "BG").GetComponent<Image>();
    }

	public override void OnEnter()
	{
		this.ParentPanel.SetActive(true);
		this.mDim.OnButtonClick.AddListener(new UnityAction<PointerEventData>(this.OnClickButton));
		this.mExit.OnButtonClick.AddListener(new UnityAction<PointerEventData>(this.OnClickButton));
		// Previous level info, read for the level minus one with a floor of 0. For example, level
		// 5 reads level 4's info.
		JUserProfileLevelInfo userProfileLevelInfo = CDataManager.Instance.GetUserProfileLevelInfo((ushort)Math.Max(0, JUserProfile.Instance.Level - 1));
		JUserProfileLevelInfo levelInfo = JUserProfile.Instance.LevelInfo;
		this.mTeamLvUpNext.text = levelInfo._Level.ToString();
		this.mCurrentEnergyNext.text = JUserProfile.Instance.Energy.Quantity.ToString();
		this.mMaxEnergyNext.text = levelInfo.MaxEnergy.ToString();
		this.mHeroesMaxLvNext.text = levelInfo.LimitHeroLevel.ToString();
		this.mTeamLvUp.text = string.Format(CLanguageManager.LoadKey("_main_txtTeamlevelup"), userProfileLevelInfo._Level.ToString());
		// The energy before leveling is the current energy minus the previous level's BonusEnergy.
		// For example, 60 with a bonus of 20 shows 40.
		this.mCurrentEnergy.text = string.Format(CLanguageManager.LoadKey("_main_txtCurrentenergy"), (JUserProfile.Instance.Energy.Quantity - userProfileLevelInfo.BonusEnergy).ToString());
		this.mMaxEnergy.text = string.Format(CLanguageManager.LoadKey("_main_txtMaxenergy"), userProfileLevelInfo.MaxEnergy.ToString());
		this.mHeroesMaxLv.text = string.Format(CLanguageManager.LoadKey("_main_txtHeroesmaxlevel"), userProfileLevelInfo.LimitHeroLevel.ToString());
		// Rich text is turned on so that the color tag in the unlock note is rendered.
		this.mNode.supportRichText = true;
		this.mNode.text = string.Empty;
		JUnlockProgression unlockProgression = CDataManager.Instance.GetUnlockProgression((int)JUserProfile.Instance.Level);
		if (unlockProgression != null)
		{
			// The localized feature text, followed by the unlock-level phrase in white.
			string text = CLanguageManager.LoadKey(unlockProgression.Info) + " <color=#FFFFFFFF>" + string.Format(CLanguageManager.LoadKey("_main_contentUnlockat"), unlockProgression.Level) + "</color>";
			this.mNode.text = text;
		}

        // The main menu and startup scenes use Bottom_bar, and every other scene uses
        // Bottom_bar_ap. The sprite goes on Dim, and on BG when BG exists.
        if (CUGUIManager.Instance.GetCurrentUGUIScene().Name.Equals("MainMenuScene") || CUGUIManager.Instance.GetCurrentUGUIScene().Name.Equals("StartingupScene"))
        {
            this.Sprite = null;
            this.Sprite = CUGUIAssetManager.LoadAtlas_General("Bottom_bar");
            this.Dim.sprite = Sprite;
            if (this.BG != null)
                this.BG.sprite = Sprite;
        }
        else
        {
            this.Sprite = null;
            this.Sprite = CUGUIAssetManager.LoadAtlas_General("Bottom_bar_ap");
            this.Dim.sprite = Sprite;
            if (this.BG != null)
                this.BG.sprite = Sprite;
        }

        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }
	}

	public override void OnUpdateUGUI(float deltaTime)
	{
		// Escape closes the popup unless a tutorial is running.
		if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
		{
			this.OnClickButton(null);
		}
	}

    /// <summary>
    /// Clears the sprites on Dim and BG and drops all three references.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        this.Sprite = null;

        if (this.Dim != null)
        {
            this.Dim.sprite = null;
            this.Dim = null;
        }

        if (this.BG != null)
        {
            this.BG.sprite = null;
            this.BG = null;
        }
    }
    /// <summary>
    /// The listeners are removed in this hide step, and OnEnter adds them again on the next
    /// showing.
    /// </summary>
    public override bool OnInvisible()
    {
		this.mDim.OnButtonClick.RemoveAllListeners();
		this.mExit.OnButtonClick.RemoveAllListeners();
		if (JUserProfile.Instance.IsTutorial())
		{
			CTutorialManager.Instance.LoadTutorialMenu(this);
		}
		return true;
    }

	private void OnClickButton(PointerEventData arg0)
	{
		this.HidePopup();
	}

	/// <summary>
	/// Besides asking for OnExit, sets the stored level-up value to 0.
	/// </summary>
	private void HidePopup()
	{
		this.State = CUGUIManager.UGUIState.OnExit;
		CUserCache.SetUserLevelUp(0);
	}
}
