/*
 * Runs the popup that feeds experience potions to heroes or pets. Opening or switching tabs
 * rebuilds two lists from the profile. One holds potion buttons, each a PoitionItem, filtered to
 * consumables that grant experience in the current mode. The other holds character cards, each a
 * CharacterItem, drawn from the pool. Clicking a card calls AddExp, which applies the selected
 * potion locally, lowers its count and counts the use in mActionCache under a potion|character
 * key. When the popup is hidden, the whole cache is sent as one serialized online action.
 * OnInvisible also holds the popup visible until a final account flush completes.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CInventoryUseExpPopup : CUGUIBase
{
    /// <summary>
    /// Raised in _SaveProfileComplete after any pending uses are sent, just before the state moves
    /// to OnExit.
    /// </summary>
    public event System.Action OnPopupClose;

	private CUGUIButton mHideLayer;
	private CUGUIButton mHeroButton;
	private CUGUIButton mPetButton;
	private CUGUIButton mExit;
    private Text mLimitHeroLevel;

	private CUGUIScrollView mScrollView;
	private CUGUIGridLayoutGroup mGridPotion;

	private List<JItem> mExpItems = new List<JItem>();
	/// <summary>
	/// Potion buttons and their selection. mSelectedPoition is cleared on every tab refresh and set
	/// again while the potion list loads.
	/// </summary>
	private List<PoitionItem> mPotionItemList = new List<PoitionItem>();
	private PoitionItem mSelectedPoition;
    /// <summary>
    /// Public so a caller can choose which potion starts selected. When it is null, the first
    /// listed potion is selected.
    /// </summary>
    public JItem mItemSelected;
	private List<JCharacter> mCharacters = new List<JCharacter>();
	private List<CharacterItem> mCharacterItemList = new List<CharacterItem>();
    /// <summary>
    /// Counts potion uses per "potionID|characterID" key until HidePopup sends them all in one
    /// action. Local character and item state already reflect these uses.
    /// </summary>
    private Dictionary<string, int> mActionCache = new Dictionary<string, int>();
	private EMode mMode;
    /// <summary>
    /// Drive OnInvisible: the first flag makes sure the flush starts once, the second lets the
    /// popup hide once that flush returns. OnEnter resets both.
    /// </summary>
    private bool isBeginFlushAction;
    private bool isFlushActionComplete;

    /// <summary>
    /// Set from outside this class. CharacterItem uses it to float the stat bonuses gained on a
    /// level-up.
    /// </summary>
    public CAutoCastCompoment mAutoCastComponent;

	private enum EMode
	{
		HeroMode,
		PetMode
	}


    public CInventoryUseExpPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state, string.Empty)
    {
    }
    public override void OnInit()
    {
        base.OnInit();
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupUseEXP");

        if (ParentPanel == null)
        {
            OnCreate("PopupUseEXP");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupUseEXP");
        }

		mHideLayer = CGameUtility.FindObject(ParentPanel, "layerImage").GetComponent<CUGUIButton>();
		mScrollView = CGameUtility.FindObject(ParentPanel, "Scroll").GetComponent<CUGUIScrollView>();
		mGridPotion = CGameUtility.FindObject(ParentPanel, "Grid").GetComponent<CUGUIGridLayoutGroup>();
		mHeroButton = CGameUtility.FindObject(ParentPanel, "HEROES").GetComponent<CUGUIButton>();
		mPetButton = CGameUtility.FindObject(ParentPanel, "PETS").GetComponent<CUGUIButton>();
		mExit = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();
        mLimitHeroLevel = CGameUtility.FindObject(ParentPanel, "LimitHeroLevel").GetComponent<Text>();
		
        // The preselected potion is cleared only here, so a value set later carries over to every
        // later tab refresh.
        mItemSelected = null;
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        mHideLayer.OnButtonClick.AddListener(this.OnHidePopupClick);
		mHeroButton.OnButtonClick.AddListener(this.OnSwithHeroTab);
		mPetButton.OnButtonClick.AddListener(this.OnSwithPetTab);
		mExit.OnButtonClick.AddListener(this.OnHidePopupClick);
		// Every opening starts on the hero tab. Listeners are added here without first removing
		// old ones; OnExit is where they are removed.
		_Refresh(EMode.HeroMode);
        mLimitHeroLevel.text = "Limit Hero Level: " + JUserProfile.Instance.LevelInfo.LimitHeroLevel;
        isBeginFlushAction = false;
        isFlushActionComplete = false;
    }
    public override void OnUpdateUGUI(float deltaTime)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!JUserProfile.Instance.IsTutorial())
            {
                this.OnHidePopupClick(null);
            }
        }
    }
    public override void OnExit()
    {
        mHideLayer.OnButtonClick.RemoveAllListeners();
		mHeroButton.OnButtonClick.RemoveAllListeners();
		mPetButton.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();
		_ClearPoitionUI();
		_ClearHeroUI();
    }
    public override bool OnInvisible()
    {
        // The first call shows loading and starts a flush. Every call returns false until
        // OnFlushActionComplete sets the completion flag, whatever the flush result, and then
        // returns true.
        if (!isBeginFlushAction)
        {
            CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
            isFlushActionComplete = false;
            isBeginFlushAction = true;
            JAccount.Instance.FlushAction(OnFlushActionComplete);
        }
        if (!isFlushActionComplete)
        {
            return false;
        }
        return true;
    }
    void OnFlushActionComplete(bool res)
    {
        isFlushActionComplete = true;
        CUGUIManager.Instance.HideLoading();
    }
	#region Callback
	private void OnHidePopupClick(PointerEventData arg)
	{
        HidePopup();
        // The hero info panel is refreshed right after HidePopup starts. When uses are pending,
        // the server flush has not returned yet, so the panel shows the locally updated values.
        CHeroInfoPanel panel = (CHeroInfoPanel)CUGUIManager.Instance.GetPanel("HeroInfoPanel");
        if (panel != null)
        {
            panel.RightPanel._Refresh();
        }
	}
	private void OnSwithHeroTab(PointerEventData arg)
	{
		// Clicking the active tab does nothing. Switching tabs rebuilds both lists for the other
		// mode, and pending cached uses are kept.
		if(mMode != EMode.HeroMode)
		{
			_ClearPoitionUI();
			_ClearHeroUI();
			_Refresh(EMode.HeroMode);
		}
	}
	private void OnSwithPetTab(PointerEventData arg)
	{
		if(mMode != EMode.PetMode)
		{
			_ClearPoitionUI();
			_ClearHeroUI();
			_Refresh(EMode.PetMode);
		}
	}
	#endregion
	#region OnExit

    public void HidePopup()
    {
        // With no cached uses the close path runs at once, with no server call or loading popup.
        if (mActionCache.Count <= 0)
        {
            _SaveProfileComplete(true);
            return;
        }
        JOnlineAction onlineAction = new JOnlineAction();
        onlineAction.Action = EOnlineAction.UserUseEXPPotion;
        // The cache becomes one JSON object sent in a single action. For example, two uses of a
        // potion on one hero give {"potionID|heroID":2}.
        onlineAction.Data["data"] = JCore.MiniJSON.Json.Serialize(mActionCache);
        JAccount.Instance.AddOnlineAction(onlineAction);
        // The cache is cleared before the flush, so calling HidePopup again does not send the same
        // uses twice.
        mActionCache.Clear();
        JAccount.Instance.FlushAction(_SaveProfileComplete);
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", string.Empty);
    }

    void _SaveProfileComplete(bool obj)
    {
        CUGUIManager.Instance.HideLoading();
        if (OnPopupClose != null)
        {
            OnPopupClose();
        }
        // Close listeners are notified before the state change starts the exit, which removes
        // listeners and clears both lists.
        State = CUGUIManager.UGUIState.OnExit;
    }

	private void SelectExpPoition(PoitionItem item)
	{
		for(int i = 0; i < mPotionItemList.Count; i++ )
		{
			mPotionItemList[i].selected.SetActive(false);
            // Each button goes back to the grid position given by the third '_'-separated part of
            // its item ID, e.g. an ID "a_b_4" goes to sibling index 4. The ID must have at least
            // three parts holding an integer there, or Split/Parse throws.
            mPotionItemList[i].root.transform.SetSiblingIndex(int.Parse(mPotionItemList[i].item._ID.Split('_')[2]));
		}
		mSelectedPoition = item;
		mSelectedPoition.selected.SetActive(true);
	}

	private void SetSelectExpPoition(JItem item)
	{
		for(int i = 0; i < mPotionItemList.Count; i++)
		{
			if(mPotionItemList[i].item == item)
			{
				// Items are matched by reference, so a preselected JItem not found in the freshly
				// filtered list leaves no potion selected.
				SelectExpPoition(mPotionItemList[i]);
				return;
			}
		}
	}


	/// <summary>
	/// Returns false when nothing happened: no selection, no item info, no stock (shows a dialog),
	/// or a potion giving no experience in this mode. Returns true when experience was applied, and
	/// also when character.AddExp refused it; in that case isFullLevel is true and no potion is
	/// used.
	/// </summary>
	public bool AddExp(JCharacter character, out bool isFullLevel)
	{
        isFullLevel = false;

		if (mSelectedPoition == null)
		{
			return false;
		}
		if (mSelectedPoition.item == null)
		{
			return false;
		}
		if (mSelectedPoition.item.Info == null)
		{
			return false;
		}
		// An empty stack still keeps its button, so this dialog is the only guard against selling
		// below zero.
		if (mSelectedPoition.item.Quantity <= 0)
		{
			CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", string.Empty);
			popup.SetContent(CLanguageManager.LoadKey("_main_txtNotenoughresource"), false);
			return false;
		}
		int addValue = 0;
		if (mMode == EMode.HeroMode)
		{
			addValue = mSelectedPoition.item.Info.ExpHero;
		}
		else
		{
			addValue = mSelectedPoition.item.Info.ExpPet;
		}
		if (addValue > 0)
		{
			if (character.AddExp(addValue))
			{
				// A potion is used and counted only when character.AddExp accepts the experience.
				mSelectedPoition.item.Add(-1);
				mSelectedPoition.RefreshNumber();
				IncCacheKey(character);
                // Past the profile's level cap, the character is marked full once its Exp reaches
                // the RequiredExp looked up for the profile level.
                JUserProfileLevelInfo userProfileLevelInfo = CDataManager.Instance.GetUserProfileLevelInfo(JUserProfile.Instance.Level);
                if (character.Level >= userProfileLevelInfo.LimitHeroLevel)
                {
                    JCharacterLevelInfo pCharacterLevelInfo = CDataManager.Instance.GetCharacterLevelInfo(JUserProfile.Instance.Level);
                    isFullLevel = character.Exp >= pCharacterLevelInfo.RequiredExp;
                }
                
                return true;
			}
			else
			{
                isFullLevel = true;
                mSelectedPoition.RefreshNumber();
                return true;
			}
		}
		return false;

	}

	private void IncCacheKey(JCharacter character)
	{
		// Repeated uses add to one key. For example, the same potion used three times on the same
		// character stores 3.
		string key = mSelectedPoition.item._ID + "|" + character._ID;
		if (mActionCache.ContainsKey(key))
		{
			mActionCache[key]++;
		}
		else
		{
			mActionCache[key] = 1;
		}
	}

	#endregion

	private void _Refresh(EMode mode)
	{
		mMode = mode;
		// The selection is cleared here because the potion buttons are destroyed and rebuilt right
		// after.
		mSelectedPoition = null;
		_FilterAvailableExpPoition(mode);
		_LoadPoitionUI();
		_LoadHeroUI(mode);
	}

	private void _FilterAvailableExpPoition(EMode mode)
	{
		mExpItems.Clear();
		for (int i = 0; i < JUserProfile.Instance.ListItem.Count; i++)
		{
			JItem item = JUserProfile.Instance.ListItem[i];
			if(item == null)
			{
				continue;
			}
			if(item.Info == null)
			{
				continue;
			}
			// Only consumables with positive experience for the current mode are listed, so a
			// potion for pets only is absent from the hero tab.
			if (item.Info.Type == MOBA.EItemType.consumable_item)
			{
				int addValue = 0;
				if (mode == EMode.HeroMode)
				{
					addValue = item.Info.ExpHero;
				}
				else
				{
					addValue = item.Info.ExpPet;
				}
                if (addValue > 0)
				{
					mExpItems.Add(item);
				}
			}
		}
	}

	private void _ClearPoitionUI()
	{
		for(int i = 0; i < mPotionItemList.Count; i++)
		{
			mPotionItemList[i].Hide();
		}
		mPotionItemList.Clear();
	}

	private void _LoadPoitionUI()
	{
		_ClearPoitionUI();

		// This early return means the list holds at least one button when entry 0 is selected
		// below.
		if (mExpItems.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < mExpItems.Count; i++)
		{
			PoitionItem item = new PoitionItem();
            // Potion buttons are built from the prefab each time and destroyed in
            // PoitionItem.Hide. Character cards come from the pool instead.
            item.root = GameObject.Instantiate(CDlcUtility.GetPrefab("Prefabs/UGUI/PopupUseEXP/Exp01", ".prefab") as GameObject);
            item.root.GetComponent<RectTransform>().SetParent(mGridPotion.transform, false);
            item.item = mExpItems[i];
			item.Parent = this;
			item.Init();
			item.Show();
			item.Refresh();
			mPotionItemList.Add(item);
		}

        if (mItemSelected == null)
        {
            SelectExpPoition(mPotionItemList[0]);
        }
        else
        {
            SetSelectExpPoition(mItemSelected);
        }
	}

	private void _ClearHeroUI()
	{
		mScrollView.RemoveAllItem();
		for (int i = 0; i < mCharacterItemList.Count; i++)
		{
			mCharacterItemList[i].Hide();
		}
		mCharacterItemList.Clear();
	}

	private void _LoadHeroUI(EMode mode)
	{
		if (mode == EMode.HeroMode)
		{
			// The tab's list is read again from the profile on every refresh, and the two tab
			// buttons switch their active sprites to match.
			mCharacters = JUserProfile.Instance.ListHero;
            mHeroButton.GetComponent<CUGUIButtonSpriteActive>().SetActive(true);
            mPetButton.GetComponent<CUGUIButtonSpriteActive>().SetActive(false);
		}
		else
		{
			mCharacters = JUserProfile.Instance.ListPet;
            mHeroButton.GetComponent<CUGUIButtonSpriteActive>().SetActive(false);
            mPetButton.GetComponent<CUGUIButtonSpriteActive>().SetActive(true);
		}

		for (int i = 0; i < mCharacters.Count; i++)
		{
            CharacterItem item = new CharacterItem();
            // Cards are taken from the pool under the "H1" key. CharacterItem.Hide only
            // deactivates and resets them, it does not destroy them.
            item.root = CPoolerManager.Instance.UseUGUI("H1");
			mScrollView.AddItem(item.root);
			item.item = mCharacters[i];
			item.Parent = this;
			item.Init();
			item.Show();
			item.Refresh();
			mCharacterItemList.Add(item);
		}
		// The list is laid out again and scrolled to the start after each rebuild.
		mScrollView.Reposition(true);
		mScrollView.MoveToStartInstance();
	}

	/// <summary>
	/// One potion button in the grid. Init must run before Show, Refresh or Hide, because they use
	/// the references it finds.
	/// </summary>
	private class PoitionItem
	{
		public GameObject root;
		public GameObject selected;
		public JItem item;
		public CInventoryUseExpPopup Parent;
		private Image mAvatar;
		private Text mText;
		private CUGUIButton mButton;

		public void Init()
		{
			mAvatar = CGameUtility.FindObject(root, "image").GetComponent<Image>();
			mText = CGameUtility.FindObject(root, "Text").GetComponent<Text>();
			selected = CGameUtility.FindObject(root, "Selected");
			mButton = root.GetComponent<CUGUIButton>();
		}
		public void Show()
		{
			mButton.OnButtonClick.AddListener(this.OnButtonClick);
		}
		public void Hide()
		{
			mButton.OnButtonClick.RemoveAllListeners();
			root.SetActive(false);
			// The button object is destroyed as well as hidden, so each PoitionItem is used for
			// one load only.
			GameObject.Destroy(root);
		}

		public void Refresh()
		{
			if(item == null)
			{
				return;
			}
			if(item.Info == null)
			{
				return;
			}
			mAvatar.sprite = CUGUIAssetManager.LoadAvatar(item.Info.AvatarID);
			RefreshNumber();
		}

		public void RefreshNumber()
		{
			mText.text = item.Quantity.ToString();
		}


		private void OnButtonClick(PointerEventData arg)
		{
			Parent.SelectExpPoition(this);
		}

	}

	/// <summary>
	/// One character card: level, power, name, experience bar and stars. Clicking the card applies
	/// the selected potion.
	/// </summary>
	private class CharacterItem
	{
		public GameObject root;
		public JCharacter item;
		private Text mLevel;
		private Text mPower;
		private Text mName;
		private Image mExpImage;
		private CUGUIButton mButton;
        public CUGUIButtonCharacter buttonCharacter;
		public CInventoryUseExpPopup Parent;
		private GameObject mFullExp;
		private List<GameObject> mStars;
		public Animator anim;
		

		public void Init()
		{
            buttonCharacter = CGameUtility.FindObject(root, "SampleHeroV2").GetComponent<CUGUIButtonCharacter>();
			mLevel = CGameUtility.FindObject(root, "Lv").GetComponent<Text>();
			mPower = CGameUtility.FindObject(root, "Power").GetComponent<Text>();
			GameObject goname = CGameUtility.FindObject(root, "Name");
			mName = CGameUtility.FindObject(goname, "Text").GetComponent<Text>();
			anim = root.GetComponent<Animator>();
			mStars = new List<GameObject>();
			GameObject gostar = CGameUtility.FindObject(root, "Star");
			for (int i = 0; i < gostar.transform.childCount; i++)
			{
				mStars.Add(CGameUtility.FindObject(gostar, (i + 1).ToString()));
			}

			mExpImage = CGameUtility.FindObject(CGameUtility.FindObject(root, "EXP"), "Image").GetComponent<Image>();
			mButton = root.GetComponent<CUGUIButton>();
			mFullExp = CGameUtility.FindObject(root, "FullExp");
            buttonCharacter.Init(false);
		}

		public void Refresh()
		{
            buttonCharacter.SetData(item);
            JUserProfileLevelInfo userProfileLevelInfo = CDataManager.Instance.GetUserProfileLevelInfo(JUserProfile.Instance.Level);
            JCharacterLevelInfo pCharacterLevelInfo = CDataManager.Instance.GetCharacterLevelInfo(userProfileLevelInfo.LimitHeroLevel);
            // The full marker shows once the character is at or past the profile's level cap and
            // its Exp reaches the RequiredExp for that cap level.
            if (item.Level >= userProfileLevelInfo.LimitHeroLevel
                && item.Exp >= pCharacterLevelInfo.RequiredExp)
            {
                mFullExp.SetActive(true);
            }
            else
            {
                mFullExp.SetActive(false);
            }
			mName.text = item.Info.Name;
			RefreshNumber();
		}

		private void RefreshNumber()
		{
            item.UpdatePower(true);
			mLevel.text = "Lv: " + item.Level;
			mPower.text = "Power: " + item.Power;
            JCharacterLevelInfo levelInfo = CDataManager.Instance.GetCharacterLevelInfo(item.Level);
            // The bar shows progress within the current level, e.g. 150 Exp against 600 required
            // fills 0.25.
            float value = item.Exp * 1.0f / levelInfo.RequiredExp;
			mExpImage.fillAmount = value;
			SetStar(item.Star);
		}

		private void SetStar(int star)
		{
			if (mStars != null)
			{
				// Star children are named "1", "2", … and only index star-1 is active. For
				// example, star 3 shows only child "3"; star 0 or a star past the child count
				// shows none.
				star--;
				for (int i = 0; i < mStars.Count; i++)
				{
					mStars[i].SetActive(i == star);
				}
			}
		}

		public void Show()
		{
			mButton.OnButtonClick.AddListener(this.OnButtonClick);
		}

		public void Hide()
		{
			mButton.OnButtonClick.RemoveAllListeners();
			root.SetActive(false);
			// The character reference is cleared and the animator reset to idle before the pooled
			// object is reused.
			item = null;
			anim.Play("FXPopupUseEXP_Idle");
		}

		public void ActiveFullLevel()
		{
			mFullExp.SetActive(true);
		}

		private void OnButtonClick(PointerEventData arg)
		{
            // A card showing the full marker ignores clicks, so no potion is used on a capped
            // character.
            if (mFullExp.activeSelf)
            {
                return;
            }
			
            bool isFullLevel;
            int prevLevel = item.Level;
            // Bonus data is read by star before the experience is added, so the gain text uses the
            // values that applied before the level-up.
            Dictionary<string, object> data = item.LevelData.GetLevelBonusData(item.Star);
            if (Parent.AddExp(item, out isFullLevel))
            {
                anim.Play("FXPopupUseEXP_upEXP", -1, 0.0f);
                Refresh();
                
            }
            if (prevLevel < item.Level)
            {
                anim.Play("FXPopupUseEXP_LvUP", -1, 0.0f);
                // Each shown attribute's per-level bonus is multiplied by the levels gained. For
                // example, a bonus of 12 with two levels gained shows "… 24".
                int temp = item.Level - prevLevel;
                int[] iArray = CGameUtility.GetAttributeDisplay(item.Info.Element);
                for (int i = 0; i < iArray.Length; i++)
                {
                    // The display list holds field numbers, which are cast to the enum to get the
                    // key used in the bonus data and in the language lookup.
                    MOBA.EEntityDataFields entityField = (MOBA.EEntityDataFields)(byte)iArray[i];
                    string key = entityField.ToString();
                    if (data.ContainsKey(key))
                    {
                        Parent.mAutoCastComponent.AddStatusText(root.transform.position, "Text", CLanguageManager.LoadKey("txt" + key.ToLower()) + " " + float.Parse(data[key].ToString()) * temp, Color.white, 4, "Text_White", "Text_White");
                    }
                }
                Refresh();
            }
		}
	}

}
