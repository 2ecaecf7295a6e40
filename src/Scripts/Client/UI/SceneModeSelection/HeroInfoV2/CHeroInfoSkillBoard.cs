/*
 * Shows a hero's skills on the Board_Skill panel and lets the player spend skill points to level
 * them up. Each of the four slots is a CSkillDisplay that holds its UI references and the JSkill
 * it shows. OnInit builds the slots, and OnEnter binds skills, sets lock state, wires the level-up
 * buttons and resets the flush counter. Pets get the lock-all view in place of the skill point
 * area. A timer in OnUpdateUGUI keeps the regenerating skill point count current. Level-ups are
 * sent to the account through FlushAction once a counter runs out.
 */
using UnityEngine;

using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using JCore;

public class CHeroInfoSkillBoard : CHeroInfoBaseBoard
{
	/// <summary>
	/// UI references for one skill slot, plus the skill it shows. isUnlocked must be set before
	/// Refresh, because Refresh reads it to choose which level-up button appears.
	/// </summary>
	public class CSkillDisplay
	{
		public GameObject Root;
		
		public GameObject PopupInfo;
		public Image Img;
		public Text Name;
		public Text Lock;
		public Text Level;
		public Text Price;
		
		public CUGUIButton LvUpButton;
		public CUGUIButton DisLvUpButton;
		public CUGUIButton InfoButton;
		
		public JSkill SkillLogic;
		private string strDec = null;
		public bool isUnlocked = false;
		public Text Dec;
		public Animator Animator;
		
		/// <summary>
		/// Needs SkillLogic set first. The press and release listeners are cleared before they are
		/// added, so repeated Init calls keep one of each. They keep the description popup open
		/// only while the slot is held.
		/// </summary>
		public void Init()
		{
			Img.sprite = CUGUIAssetManager.LoadSkillIcon(SkillLogic.Info._ID);
			Refresh();
			InfoButton.OnButtonPress.RemoveAllListeners();
			InfoButton.OnButtonRelease.RemoveAllListeners();
			InfoButton.OnButtonPress	.AddListener(OnSkillPress);
			InfoButton.OnButtonRelease	.AddListener(OnSkillRelease);
			Animator.gameObject.SetActive(false);
		}
		
		public bool IsActive()
		{
			return Root.activeSelf;
		}
		public void SetActive(bool value)
		{
			Root.SetActive(value);
		}
		
		public void SetPopupActive(bool value)
		{
			PopupInfo.SetActive(value);
		}
		
		/// <summary>
		/// The disabled level-up button is shown by default. It is swapped for the live one only
		/// when the skill is unlocked, can level up, and the player's level reaches
		/// MiniumLevelSkillPoint. The popup is closed on every refresh.
		/// </summary>
		public void Refresh()
		{
			UpdateSkillDescription();
			DisLvUpButton.gameObject.SetActive(true);
			if(isUnlocked)
			{
				if(SkillLogic.CanLevelUp())
				{
					if(JUserProfile.Instance.Level >= CDataManager.Instance.GameplayConfig.MiniumLevelSkillPoint)
					{
						LvUpButton.gameObject.SetActive(true);
						DisLvUpButton.gameObject.SetActive(false);
					}
					else
					{
						LvUpButton.gameObject.SetActive(false);
					}
					
				}
				else
				{
					LvUpButton.gameObject.SetActive(false);
				}
			}
			else
			{
				LvUpButton.gameObject.SetActive(false);
			}
			
			Name.text = SkillLogic.Info.Name;
			Level.text = "Level: " + SkillLogic.Level.ToString();
			Price.text = SkillLogic.LevelUpPrice().ToString();
			Dec.text = strDec;
			
			SetPopupActive(false);
		}
		
		/// <summary>
		/// Picks the config's base level entry, raises it to the skill's level, and uses its values
		/// to fill the macros in the description. If any lookup returns null, a fixed placeholder
		/// is used. The skill ID must be numeric, because uint.Parse throws otherwise.
		/// </summary>
		void UpdateSkillDescription()
		{
			uint skillID = uint.Parse(SkillLogic.Info._ID);
			Dictionary<string, object> pSkillConfig = CDataManager.Instance.GetSkillConfig(skillID);
			if(pSkillConfig == null)
			{
				strDec = "OoO";
				return;
			}
			
			Dictionary<string, object> pBaseLevel = CDataManager.Instance.ChoiceBaseSkillLevel(pSkillConfig, SkillLogic.Level);
			if(pBaseLevel == null)
			{
				strDec = "OoO";
				return;
			}
			pBaseLevel = CDataManager.Instance.SkillLevelup(pSkillConfig, pBaseLevel, SkillLogic.Level);
			if(pBaseLevel == null)
			{
				strDec = "OoO";
				return;
			}
			strDec = JTextHelper.ExpandStringMacro(SkillLogic.Info.Description, pBaseLevel);
		}
		
		void OnSkillPress(PointerEventData arg0)
		{
			SetPopupActive(true);
		}
		void OnSkillRelease(PointerEventData arg0)
		{
			SetPopupActive(false);
		}
		
		public void SetSkillLock(bool value)
		{
			if(value)
			{
				// A locked slot shows the name of the grade the skill needs in place of its level.
				Lock.text = CDataManager.Instance.GetCharacterGradeInfo(SkillLogic.Info.Grade).Name;
				Lock.gameObject.SetActive(true);
				Level.gameObject.SetActive(false);
			}
			else
			{
				Lock.gameObject.SetActive(false);
				Level.gameObject.SetActive(true);
			}
		}
	}
	
	private CHeroInfoPanel mParentScript;
	
	private List<CSkillDisplay> mSkillDisplay = new List<CSkillDisplay>();
	private Text mSkillPoint;
	private GameObject mRemain;
	private GameObject mNumber;
	private GameObject mSkillSlot;
	private GameObject mLockAll;
	private int MAX_SKILL_DISPLAY = 4;
	
	/// <summary>
	/// Level-ups left before the pending actions are flushed. The value is set by
	/// _CalculateAvailableSkill.
	/// </summary>
	private int mCountSkillToFlush = 0;
	
	private JTimer mTimer = new JTimer();
	
	public CHeroInfoSkillBoard(GameObject parent, CHeroInfoPanel heroInfoV2) : base(parent, heroInfoV2)
	{
		mParentScript = heroInfoV2;
	}
	
	//--------------------------------------------------------------------------------
	public override void OnInit()
	{
		base.OnInit();
		Board = CGameUtility.FindObject(ParentPanel, "Board_Skill");
		
		// The same Number object is kept twice: as Text for the point count, and as a GameObject
		// for ShowHideLock.
		mSkillPoint = CGameUtility.FindObject(Board, "Number").GetComponent<Text>();
		mRemain 	= CGameUtility.FindObject(Board, "Remain");
		mNumber 	= CGameUtility.FindObject(Board, "Number");
		mSkillSlot 	= CGameUtility.FindObject(Board, "SkillSlot");
		mLockAll 	= CGameUtility.FindObject(Board, "LockAll");
		
		for(int i = 0; i < MAX_SKILL_DISPLAY; ++i)
		{
			string	lookup = string.Format("Skill_{0}", i + 1);
			GameObject goRoot = CGameUtility.FindObject(Board, lookup);

			CSkillDisplay pEntry	= new CSkillDisplay();
			pEntry.Root				= goRoot;
			pEntry.Img				= CGameUtility.FindObject(goRoot, "Skill_img"	 ).GetComponent<Image>();
			pEntry.Name				= CGameUtility.FindObject(goRoot, "SkillName"	 ).GetComponent<Text>();
			pEntry.Level			= CGameUtility.FindObject(goRoot, "SkillLevel"	 ).GetComponent<Text>();
			pEntry.Price			= CGameUtility.FindObject(goRoot, "SkillPrice"	 ).GetComponent<Text>();
			pEntry.Lock				= CGameUtility.FindObject(goRoot, "Lock"	 	 ).GetComponent<Text>();
			pEntry.LvUpButton		= CGameUtility.FindObject(goRoot, "UpSkill_img"	 ).GetComponent<CUGUIButton>();
			pEntry.DisLvUpButton	= CGameUtility.FindObject(goRoot, "DisSkill_img" ).GetComponent<CUGUIButton>();
			pEntry.InfoButton		= goRoot										 .GetComponent<CUGUIButton>();
			
			pEntry.Animator			= CGameUtility.FindObject(goRoot, "FXUpSkillPoint").GetComponent<Animator>();
			
			pEntry.PopupInfo		= CGameUtility.FindObject(goRoot, "Popup_info" );
			pEntry.Dec				= CGameUtility.FindObject(pEntry.PopupInfo, "Text" ).GetComponent<Text>();
			mSkillDisplay.Add(pEntry);
		}
	}
	/// <summary>
	/// Order matters. _Refresh binds the slots to skills, _UpdateSkillTabStatus then sets
	/// visibility and locks, and only after that are listeners added to the slots that ended up
	/// active.
	/// </summary>
	public override void OnEnter()
	{
		base.OnEnter();
		
		mTimer.SetCountDown(0);
		
		_Refresh();
		
		_CalculateAvailableSkill();
		
		_UpdateSkillTabStatus();
		
		_AddSkillButtonListener();

		if(JUserProfile.Instance.IsTutorial())
		{
			CTutorialManager.Instance.LoadTutorialMenu(mParentScript, false, false, true);
		}
	}
	public override void OnUpdateUGUI(float dt)
	{
		mTimer.Update(dt);
		// Each time the countdown completes, the skill points are recomputed and a countdown of 1
		// starts again.
		if(mTimer.IsJustDone())
		{
			RefreshSkillPoint();
			mTimer.SetCountDown(1);
		}
	}
	public override void OnInvisible()
	{
		base.OnInvisible();
		
		_RemoveSkillButtonListener();
	}
	
	/// <summary>
	/// Showing the board rebinds skills and lock state, but it does not re-add the level-up
	/// listeners.
	/// </summary>
	public override void SetActive(bool val)
	{
		base.SetActive(val);
		if(val) 
		{
			_Refresh();
			_UpdateSkillTabStatus();
			
		}
	}
	
	/// <summary>
	/// For a non-hero, the lock-all view is shown and no skills are bound. For a hero, a slot with
	/// no skill or no skill info is hidden. Filled slots are made visible later, by
	/// _UpdateSkillTabStatus.
	/// </summary>
	public void _Refresh()
	{
		JCharacter pChar = GetChosenChar();
		
		if(pChar.IsHero())
		{
			ShowHideLock(true);
		}
		else
		{
			ShowHideLock(false);
			return;
		}
		
		//SET SKILLS
		for(int i = 0; i < MAX_SKILL_DISPLAY; ++i)
		{
			JSkill skill = pChar.GetSkillByIndex(i);
			if(skill == null || skill.Info == null)
			{
				mSkillDisplay[i].SetActive(false);
				continue;
			}
			
			mSkillDisplay[i].SkillLogic = skill;
			mSkillDisplay[i].Init();
		}
	}
	
	/// <summary>
	/// ListSkill[i] is read for every slot, so the list needs at least four entries. A hero's skill
	/// unlocks when the hero's grade is at least the skill's grade: a grade 3 hero with a grade 4
	/// skill gets a locked slot.
	/// </summary>
	public void _UpdateSkillTabStatus()
	{
		JCharacter pChar = GetChosenChar();
		
		if(pChar.IsPet())
		{
			for(int i = 0; i < mSkillDisplay.Count; ++i)
				mSkillDisplay[i].SetActive( pChar.ListSkill[i].Info != null );
		}
		else
		{
			for(int i = 0; i < mSkillDisplay.Count; ++i)
			{
				if(pChar.ListSkill[i].Info == null)
					continue;
				
				mSkillDisplay[i].SetActive(true);
				if(pChar.Grade >= pChar.ListSkill[i].Info.Grade)
				{
					mSkillDisplay[i].SetSkillLock(false);
					mSkillDisplay[i].isUnlocked = true;
				}
				else
				{
					mSkillDisplay[i].SetSkillLock(true);
					mSkillDisplay[i].isUnlocked = false;
				}
				
				mSkillDisplay[i].Refresh();
			}
		}
	}
	
	public void _AddSkillButtonListener()
	{
		for(int i = 0; i < mSkillDisplay.Count; ++i)
		{
			if(!mSkillDisplay[i].IsActive())
				continue;
			
			mSkillDisplay[i].LvUpButton.OnButtonClick.RemoveAllListeners();
			mSkillDisplay[i].LvUpButton.OnButtonClick.AddListener(OnSkillLvUpClick);
			// The slot is stored on its button, so that the shared click handler knows which skill
			// to level.
			mSkillDisplay[i].LvUpButton.SetCustomData(mSkillDisplay[i]);
		}
	}
	
	public void _RemoveSkillButtonListener()
	{
		for(int i = 0; i < mSkillDisplay.Count; ++i)
			mSkillDisplay[i].LvUpButton.OnButtonClick.RemoveAllListeners();
	}
	
	/// <summary>
	/// The checks run in this order: the player's level against Unlock_Skillup, which shows a
	/// notice and stops; then the tutorial; then the skill point count, which opens the exchange
	/// shop and stops; and last the level-up itself.
	/// </summary>
	void OnSkillLvUpClick(PointerEventData arg0)
	{
		{
			JUnlockProgression pSkill = CDataManager.Instance.GetUnlockProgression("Unlock_Skillup");
			if(JUserProfile.Instance.Level < pSkill.Level)
			{
				CDialog0ButtonPopup pData = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
				pData.SetContent
					(
					CLanguageManager.LoadKey(pSkill.Info) +
					" <color=#FFFFFFFF>" + 
					string.Format(CLanguageManager.LoadKey("_main_contentUnlockat"), pSkill.Level)+
					"</color>"
					, false);
				return;
			}
		}
		
		if(JUserProfile.Instance.IsTutorial())
		{
			CTutorialManager.Instance.HideTutorial();
			
			// A tutorial step from 80000 to 89999 is moved on to checkpoint 90000.
			if(JUserProfile.Instance.Tutorial >= 80000 && JUserProfile.Instance.Tutorial < 90000)
			{
				CTutorialManager.Instance.SaveTutorialCheckPoint(90000, false);
			}
		}
		
		CUGUIButton pButton = arg0.pointerPress.GetComponent<CUGUIButton>();
		if(pButton == null)
			return;
		
		if(JUserProfile.Instance.SkillPoint.Quantity <= 0)
		{
			CShopChangeCurrencyPopup pPopup = (CShopChangeCurrencyPopup)CUGUIManager.Instance.ShowPopup("ShopChangeCurrencyPopup", string.Empty);
			pPopup.SetCatelog("exchangeSkillPoint", null);
			pPopup.SetBuyOnebyOne(true);
			return;
		}
		
		CSkillDisplay skillDisplay = pButton.GetCustomData() as CSkillDisplay;
		string strErrorString = string.Empty;
		if(skillDisplay.SkillLogic.LevelUp(out strErrorString) == true)
		{
			if(!skillDisplay.Animator.gameObject.activeSelf)
			{
				skillDisplay.Animator.gameObject.SetActive(true);
			}
			// Layer -1 and normalized time 0 restart the effect from its beginning on each
			// level-up.
			skillDisplay.Animator.Play("FXHeroInfoPanel_BoardSkill", -1, 0);
			skillDisplay.Refresh();
			RefreshSkillPoint();
			
			--mCountSkillToFlush;
			// A flush is sent once the counter reaches zero or below. OnFlushActionComplete then
			// resets the counter and hides the loading popup.
			if(mCountSkillToFlush <= 0)
			{
				CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
				JAccount.Instance.FlushAction(OnFlushActionComplete);
			}
		}
		else
		{
			CDialog1ButtonPopup pMessage = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
			pMessage.SetContent("Error", strErrorString, CLanguageManager.LoadKey("Close"));
		}
	}
	
	private void OnFlushActionComplete(bool res)
	{
		_CalculateAvailableSkill();
		CUGUIManager.Instance.HideLoading();
	}
	/// <summary>
	/// Server times are in milliseconds and regen is in seconds. At or above the cap, BeginTime is
	/// held at now, so regen starts fresh once points are spent. For example, with RegenSecond 300
	/// and 700 s elapsed, 2 points are added up to the cap. BeginTime then moves to now minus 100
	/// s, which keeps the partial period, and the text shows 200 s left.
	/// </summary>
	private void RefreshSkillPoint()
	{
		JVIPInfo pInfo = JUserProfile.Instance.VIP.Info;
		if(JUserProfile.Instance.SkillPoint.Quantity >= pInfo.MaxSkillPoint)
		{
			mSkillPoint.text = JUserProfile.Instance.SkillPoint.Quantity + "/" + pInfo.MaxSkillPoint;
			JUserProfile.Instance.SkillPoint.BeginTime = JTimeManager.GetServerTimeNow();
		}
		else
		{
			long delta = (JTimeManager.GetServerTimeNow() - JUserProfile.Instance.SkillPoint.BeginTime) / 1000;
			int value1 = (int)(delta / JUserProfile.Instance.SkillPoint.Info.RegenSecond);
			int value2 = (int)(delta % JUserProfile.Instance.SkillPoint.Info.RegenSecond);
			if(value1 > 0)
			{
				JUserProfile.Instance.SkillPoint.Quantity		+= value1;
				JUserProfile.Instance.SkillPoint.Quantity 		 = Mathf.Min(JUserProfile.Instance.SkillPoint.Quantity, pInfo.MaxSkillPoint);
				JUserProfile.Instance.SkillPoint.BeginTime		= JTimeManager.GetServerTimeNow() - value2 * 1000L;
			}
			mSkillPoint.text = JUserProfile.Instance.SkillPoint.Quantity + "/" + pInfo.MaxSkillPoint + " (" + CGameUtility.ConvertTime(JUserProfile.Instance.SkillPoint.Info.RegenSecond - value2) + ")";
		}
	}
	
	public void ShowHideLock(bool value)
	{
		mRemain	.SetActive(value);
		mNumber	.SetActive(value);
		mSkillSlot.SetActive(value);
		
		mLockAll.SetActive(!value);
	}
	
	/// <summary>
	/// This is 90% of the VIP cap, truncated. A cap of 10 allows 9 level-ups before a flush. A cap
	/// of 1 gives 0, so the first level-up flushes at once.
	/// </summary>
	private void _CalculateAvailableSkill()
	{
		mCountSkillToFlush = (int)(JUserProfile.Instance.VIP.Info.MaxSkillPoint * 0.9f);
	}
};
