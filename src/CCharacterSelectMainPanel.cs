/*
 * Builds the character grid of the selection screen from pooled UI tiles, one tile per owned
 * character and one per unowned character that passes the filters. Refresh clears the grid, fills
 * the owned and unowned lists, merges them and sorts them by FormulaSortID in descending order,
 * then adds them to the scroll view in that order. The hero/pet tabs and the owned-only checkbox
 * change isHeroes and isShowOnlyOwner and rebuild with the last filter. Clicking an owned tile
 * opens the hero info panel. Clicking a summonable unowned tile asks for confirmation, sends a
 * summon action and swaps the tile in place for an owned one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CCharacterSelectMainPanel
{
	/// <summary>
	/// Base for both tile kinds: root is the pooled tile object and FormulaSortID is the key
	/// Refresh sorts on, highest first.
	/// </summary>
	private class CharacterItem
	{
		public GameObject root;
		public float FormulaSortID;
	}

	private class OwnedCharacterItem : CharacterItem
	{
		private Image mUnityQuality;
		private Image mChar;
		private Image mElement;
		private Text mGradeText;
		private Text mName;
		private Text mLevel;
		private Text mPower;
		private GameObject mNotify;
		private GameObject mLock;
		private CCharacterSelectMainPanel mParent;
		private CUGUIGridLayoutGroup mStarGrid;
		private CUGUIGridLayoutGroup mStatusGrid;
		private CUGUIButton mButton;
		private List<GameObject> mListStars = new List<GameObject>();
		private JCharacter mCharacter;
		private bool mShowNotify = false;
		private GameObject mStarsFX;

		/// <summary>
		/// Copies the view references from the tile's COwnedCharItem and always takes its first
		/// seven star objects, so ListStars must hold at least seven.
		/// </summary>
		public void Init(JCharacter character, CCharacterSelectMainPanel parent)
		{
			mCharacter = character;
			mParent = parent;

			COwnedCharItem tmpComponent = root.GetComponent<COwnedCharItem>();

			mUnityQuality = tmpComponent.UnityQuality;
			mChar = tmpComponent.Char;
			mElement = tmpComponent.Element;
			mGradeText = tmpComponent.GradeText;
			mName = tmpComponent.Name;
			mLevel = tmpComponent.Level;
			mPower = tmpComponent.Power;
			mNotify = tmpComponent.Notify;
			mLock = tmpComponent.Lock;
			mStarGrid = tmpComponent.StarGrid;
			mStatusGrid = tmpComponent.StatusGrid;
			mButton = tmpComponent.Button;

			mListStars.Clear();

			for(int i = 0; i < 7; i++)
			{
				mListStars.Add(tmpComponent.ListStars[i]);
			}

			mStarsFX = CGameUtility.FindObject(root, "FxStart");
		}

		public void PlayStarsFX()
		{
			CPoolerManager.Instance.UseParticle(mStarsFX.transform, "311");
		}

		/// <summary>
		/// The status grid is shown even when there is no character data, in which case nothing
		/// else on the tile is updated.
		/// </summary>
		public void Refresh()
		{
			mStatusGrid.gameObject.SetActive(true);

			if(mCharacter == null || mCharacter.Info == null)
				return;

			mName.text = mCharacter.Info.Name;
			mLevel.text = mCharacter.Level.ToString();
			mCharacter.UpdatePower();
			mPower.text = mCharacter.Power.ToString();
			mUnityQuality.sprite = CUGUIAssetManager.LoadQuality("UnitQuality_" + mCharacter.Quality.ToString());
			mChar.sprite = CUGUIAssetManager.LoadAvatar(mCharacter.Info.AvatarID);
			mElement.sprite = CUGUIAssetManager.LoadAvatarElement(mCharacter.LevelData._elemental);
			mGradeText.text = "+" + mCharacter.Grade;
			
			// Pets show the lock overlay and hide the grade box; heroes get the reverse.
			if(mCharacter.IsPet())
			{
				mLock.SetActive(true);
				mGradeText.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				mLock.SetActive(false);
				mGradeText.transform.parent.gameObject.SetActive(true);
			}

			// Hides all seven stars, then lights the first Star of them, so Star must not exceed
			// seven.
			for(int i = 0; i < 7; i++)
			{
				mListStars[i].SetActive(false);
			}

			for(int i = 0; i < mCharacter.Star; i++)
			{
				mListStars[i].SetActive(true);
			}

			// The notify dot is reset here from CanStarUp only. RefreshSlotsItem may switch it on
			// afterwards, so it has to run after Refresh or its equip notice is lost.
			mShowNotify = false;

			if(mCharacter.CanStarUp)
				mShowNotify = true;

			mNotify.SetActive(mShowNotify);

			// Owned tiles sort by current power, which UpdatePower recalculated above.
			FormulaSortID = mCharacter.Power;
		}

		public void Show()
		{
			Refresh();
			mButton.OnButtonClick.AddListener(OnButtonClick);
		}

		public void Hide()
		{
			mButton.OnButtonClick.RemoveAllListeners();
		}

		/// <summary>
		/// Updates the first six children of the status grid, child i showing item slot i.
		/// </summary>
		public void RefreshSlotsItem(bool isPet)
		{
			// NOTE: Warning this script has magic number

			for(int i = 0; i < 6; i++)
			{
				var go = mStatusGrid.gameObject.transform.GetChild(i).gameObject;

				UpdateSlotStatus(go, i, isPet);				
			}
		}
		
		/// <summary>
		/// Clears all three markers first, so a pet, or a status other than the three handled,
		/// leaves the slot blank. A CanEquip slot also turns the tile's notify dot on.
		/// </summary>
		private void UpdateSlotStatus(GameObject go, int index, bool isPet)
		{
			GameObject okgo = CGameUtility.FindObject(go, "OK");
			GameObject needupgo = CGameUtility.FindObject(go, "NeedupLV");
			GameObject donego = CGameUtility.FindObject(go, "Done");

			okgo.SetActive(false);
			needupgo.SetActive(false);
			donego.SetActive(false);

			if(isPet)
				return;

			JCharacter.EItemSlotStatus status = mCharacter.GetItemSlotStatus(index);

			if(status == JCharacter.EItemSlotStatus.HasItem)
			{
				donego.SetActive(true);
				return;
			}

			if(status == JCharacter.EItemSlotStatus.CanEquip)
			{
				okgo.SetActive(true);

				mShowNotify = true;
				mNotify.SetActive(mShowNotify);
			}

			if(status == JCharacter.EItemSlotStatus.NeedLevelUp)
			{
				needupgo.SetActive(true);
			}
		}

		/// <summary>
		/// Stores a position in heroes followed by pets: with 10 heroes, the pet at index 2 of
		/// ListPet is stored as 12.
		/// </summary>
		private void OnButtonClick(PointerEventData arg)
		{
			CUserCache.MemCache_CharacterSelectionIndex = JUserProfile.Instance.ListHero.IndexOf(mCharacter);
			
			if(CUserCache.MemCache_CharacterSelectionIndex < 0)
				CUserCache.MemCache_CharacterSelectionIndex = JUserProfile.Instance.ListHero.Count + JUserProfile.Instance.ListPet.IndexOf(mCharacter);
			
			CUGUIManager.Instance.ShowPanelOfScene("HeroInfoPanel", true);
		}
	}

	/// <summary>
	/// Tile for a character the player does not own yet, showing its default look and soul stone
	/// progress toward summoning.
	/// </summary>
	private class UnownedCharacterItem : CharacterItem
	{
		private Image mUnityQuality;
		private Image mChar;
		private Image mElement;
		private Text mGradeText;
		private Image mSoulImage;
		private List<GameObject> mListStars = new List<GameObject>();
		private Text mName;
		private Text mLevel;
		private Text mSoulText;
		private CUGUIGridLayoutGroup mStar;
		private CUGUIButton mButton;
		private CCharacterSelectMainPanel mParent;
		private JCharacterInfo mCharacterInfo;
		private GameObject mFXMarkBorder;
		private Animator animator;

		/// <summary>
		/// The animator is turned off and each tile gets its own greyscale material, started with
		/// SetBWImage(false). The level and grade boxes stay hidden for unowned tiles.
		/// </summary>
		public void Init(JCharacterInfo characterInfo, CCharacterSelectMainPanel parent)
		{
			mCharacterInfo = characterInfo;
			mParent = parent;

			CUnownedCharItem tmpComponent = root.GetComponent<CUnownedCharItem>();
			animator = root.GetComponent<Animator>();
			animator.enabled = false;

			mButton = tmpComponent.Button;
			mStar = tmpComponent.Star;
			mUnityQuality = tmpComponent.UnityQuality;
			mChar = tmpComponent.Char;
			mElement = tmpComponent.Element;
			mGradeText = tmpComponent.GradeText;
			mName = tmpComponent.Name;
			mLevel = tmpComponent.Level;
			mSoulImage = tmpComponent.SoulImage;
			mSoulText = tmpComponent.SoulText;
			mFXMarkBorder = tmpComponent.FXMarkBorder;

			Material tmpMat = new Material(Shader.Find("MOBA/2DGreyScale"));
			mChar.material = tmpMat;
			SetBWImage(false);

			mListStars.Clear();

			for(int i = 0; i < 7; i++)
			{
				mListStars.Add(tmpComponent.ListStars[i]);
			}

			mLevel.transform.parent.gameObject.SetActive(false);
			mGradeText.transform.parent.gameObject.SetActive(false);
		}

		public void Refresh()
		{
			if(mCharacterInfo == null)
				return;

			mName.text = mCharacterInfo.Name;
			mLevel.text = "1";
			mUnityQuality.sprite = CUGUIAssetManager.LoadQuality("UnitQuality_" + mCharacterInfo.DefaultQuality.ToString());
			mChar.sprite = CUGUIAssetManager.LoadAvatar(mCharacterInfo.AvatarID);
			mElement.sprite = CUGUIAssetManager.LoadAvatarElement(mCharacterInfo.LogicData._elemental);
			mGradeText.text = "+" + mCharacterInfo.DefaultGrade;

			for(int i = 0; i < 7; i++)
			{
				mListStars[i].SetActive(false);
			}

			for(int i = 0; i < mCharacterInfo.DefaultStar; i++)
			{
				mListStars[i].SetActive(true);
			}
			// Progress bar example: 30 soul stones against a SummonSoul of 50 gives fillAmount 0.6
			// and the text "30 / 50". With no item both stay at 0, and the border effect lights
			// once the amount reaches SummonSoul.
			JItem jItem = JUserProfile.Instance.GetItem(mCharacterInfo.SoulStoneID);
			JCharacterStarInfo jcsi = CDataManager.Instance.GetCharacterStarInfo(mCharacterInfo.DefaultStar);
			int availableCharacters = 0;
			int soulAmount = 0;
			if(jItem != null)
			{
				soulAmount = jItem.Quantity;
				availableCharacters = soulAmount / jcsi.SummonSoul;
			}
			mSoulImage.fillAmount = (float)soulAmount / (float)jcsi.SummonSoul;
			mSoulText.text =  soulAmount + " / " + jcsi.SummonSoul;

			if(soulAmount >= jcsi.SummonSoul)
			{
				mFXMarkBorder.SetActive(true);
			}
			else
			{
				mFXMarkBorder.SetActive(false);
			}
		}

		public void Show()
		{
			Refresh();
			mButton.OnButtonClick.AddListener(OnButtonClick);
		}

		public void Hide()
		{
			mButton.OnButtonClick.RemoveAllListeners();
		}

		/// <summary>
		/// Does nothing unless the player holds at least SummonSoul soul stones. The popup text is
		/// picked by whether the ID contains "h" (hero) or "p" (pet), and only the second action,
		/// _OnClickYes, starts the summon.
		/// </summary>
		private void OnButtonClick(PointerEventData arg)
		{
			JItem jSoul = JUserProfile.Instance.GetItem(mCharacterInfo.SoulStoneID);
			JCharacterStarInfo jcsi = CDataManager.Instance.GetCharacterStarInfo(mCharacterInfo.DefaultStar);
			if(jSoul != null && jSoul.Quantity >= jcsi.SummonSoul)
			{
				CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup");
				if(mCharacterInfo._ID.Contains("h"))
				{
					popup.SetContent(
					                 CLanguageManager.LoadKey("_main_txtNewHero"),
					                 CLanguageManager.LoadKey("_main_txtSummonHero"),
					                 CLanguageManager.LoadKey("_main_btnNo"),
					                 CLanguageManager.LoadKey("_main_btnYes"));
				}
				else if(mCharacterInfo._ID.Contains("p"))
				{
					popup.SetContent(
					                 CLanguageManager.LoadKey("_main_txtNewPet"),
					                 CLanguageManager.LoadKey("_main_txtSummonPet"),
					                 CLanguageManager.LoadKey("_main_btnNo"),
					                 CLanguageManager.LoadKey("_main_btnYes"));
				}
				
				popup.SetAction(null, _OnClickYes);

				if(JUserProfile.Instance.IsTutorial ())
				{
					CTutorialManager.Instance.LoadTutorialMenu (mParent.mParentScript);
				}
			}
				
		}

		/// <summary>
		/// Re-reads the soul stone item at confirmation time; OnCharacterSummon uses only the
		/// character ID.
		/// </summary>
		private void _OnClickYes()
		{
			JItem jSoul = JUserProfile.Instance.GetItem(mCharacterInfo.SoulStoneID);
			OnCharacterSummon(mCharacterInfo._ID, jSoul._ID);
		}

		/// <summary>
		/// Shows a loading popup that _OnCharacterSummonComplete hides. Tutorial steps 70000 to
		/// 70004 are moved on to checkpoint 70005 before the summon action is queued and flushed.
		/// </summary>
		internal void OnCharacterSummon( string charID, string itemID )
		{
			CUGUIManager.Instance.ShowPopup("LoadingPopup");
			if(JUserProfile.Instance.IsTutorial() && (JUserProfile.Instance.Tutorial >= 70000 && JUserProfile.Instance.Tutorial < 70005))
			{
				CTutorialManager.Instance.SaveTutorialCheckPoint(70005);
				CTutorialManager.Instance.LoadTutorialMenu(mParent.mParentScript);
			}
			JOnlineAction onlineAction = new JOnlineAction();
			onlineAction.Action = EOnlineAction.CharacterSummon;
			onlineAction.Data["charID"] = charID;
			JAccount.Instance.AddOnlineAction(onlineAction);

			JAccount.Instance.FlushAction(tempSave);
		}

		/// <summary>
		/// Runs the completion whatever isOk reports.
		/// </summary>
		void tempSave(bool isOk)
		{
			// NOTE: If you choose to do something after the action has been saved, put it here!
			_OnCharacterSummonComplete();
		}

		/// <summary>
		/// Replaces this tile in place: it builds an owned tile for the summoned character and
		/// moves it between the lists. The new tile takes the old one's sibling index, position and
		/// size before the old root is removed. The character must already be in the profile when
		/// this runs.
		/// </summary>
		void _OnCharacterSummonComplete()
		{
			CUGUIManager.Instance.HideLoading();
			SendCharSoulStoneSummonAnalyticReport();
			JCharacter jChar = JUserProfile.Instance.GetCharacter(mCharacterInfo._ID);

			CCharacterSelectMainPanel.OwnedCharacterItem item = new CCharacterSelectMainPanel.OwnedCharacterItem();
			item.root = CPoolerManager.Instance.UseUGUI("OwnedCharItem");
			item.Init(jChar, mParent);
			item.Show();
			item.RefreshSlotsItem(jChar.IsPet());

			mParent.mListOwnedCharacter.Add(item);
			mParent.mListUnownedCharacter.Remove(this);

			mParent.mScrollView.AddItem(item.root);
			
			int sIdx = root.transform.GetSiblingIndex();
			item.root.transform.SetSiblingIndex(sIdx);

			item.root.transform.position = root.transform.position;
			item.root.GetComponent<RectTransform>().sizeDelta = root.GetComponent<RectTransform>().sizeDelta;
			item.PlayStarsFX();

			mParent.mScrollView.RemoveItem(root);
		}

		/// <summary>
		/// Queues one summon report; the action and data lists are appended together so their
		/// entries stay paired.
		/// </summary>
		private void SendCharSoulStoneSummonAnalyticReport()
		{
			string ActionID = "CharSoulStone_" + mCharacterInfo._ID;
			string Source = "Summon";
			string CharStar = mCharacterInfo.DefaultStar.ToString() ;
			JCharacterStarInfo jcsi = CDataManager.Instance.GetCharacterStarInfo(mCharacterInfo.DefaultStar);
			long SoulAmount = jcsi.SummonSoul;
			string heroID = mCharacterInfo._ID;
			string heroStar = mCharacterInfo.DefaultStar.ToString();
			// Zero-pads the level to three digits (7 becomes "007", 42 becomes "042"); the VIP
			// level below is padded to two (5 becomes "05").
			string userLevel = ((JUserProfile.Instance.Level < 10)?(("00"+ JUserProfile.Instance.Level.ToString())):((JUserProfile.Instance.Level < 100)?("0"+ JUserProfile.Instance.Level.ToString()):(JUserProfile.Instance.Level.ToString())));
			string userVip =  ((JUserProfile.Instance.VIP._VIP < 10)?("0"+ JUserProfile.Instance.VIP._VIP.ToString()):(JUserProfile.Instance.VIP._VIP.ToString()));
			JItem jSoulSto = JUserProfile.Instance.GetItem(mCharacterInfo.SoulStoneID);
			string CharacterSoulStone = jSoulSto._ID;
			
			CCharSoulStoneSummonReportData ccssrd = new CCharSoulStoneSummonReportData(
			             ActionID,
			             Source,
			             CharStar,
			             SoulAmount,
			             heroID,
			             heroStar,
			             userLevel,
			             userVip,
			             CharacterSoulStone);
			
			CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCharSoulStoneSummon);
			CAnalyticReportManager.Instance.AnalyticReportDataList.Add(ccssrd);
		}
		
		/// <summary>
		/// Writes _Control on this tile's own material, 1 for black-and-white and 0 otherwise.
		/// </summary>
		public void SetBWImage (bool value)
		{
			if(value)
				mChar.material.SetFloat("_Control", 1.0f);
			else
				mChar.material.SetFloat("_Control", 0.0f);
		}
	}

	/// <summary>
	/// Ascending order by FormulaSortID; Refresh reverses the result to put the highest first.
	/// </summary>
	private class CompareFormulaSortID : IComparer<CharacterItem>
	{
		public int Compare (CharacterItem x, CharacterItem y)
		{
			return x.FormulaSortID.CompareTo(y.FormulaSortID);
		}
	}

	private CCharacterSelectionPanel mParentScript;
	private GameObject mParentPanel;

	private GameObject mCharacterContainer;
	private CUGUIScrollView mScrollView;
	private CUGUIGridLayoutGroup mGrid;

	/// <summary>
	/// Null until the first Refresh; SetTab reads it whenever the tab actually changes, so Refresh
	/// must have run before a tab switch.
	/// </summary>
	private string currentFilter;

	private CUGUIButtonBasic mHeroes;
	private GameObject mHeroesNoti;
	private CUGUIButtonBasic mPets;
	private GameObject mPetsNoti;
	private CUGUIButtonBasic mBoxCheck;
	private Image mTick;

	private List<OwnedCharacterItem> mListOwnedCharacter = new List<OwnedCharacterItem>();
	List<UnownedCharacterItem> mListUnownedCharacter = new List<UnownedCharacterItem>();
	List<CharacterItem> mListCharacterItem = new List<CharacterItem>();

	/// <summary>
	/// When true, unowned characters appear only if the player already holds enough soul stones to
	/// summon them. isHeroes keeps the last tab across OnEnter calls.
	/// </summary>
	bool isShowOnlyOwner = true;
	bool isHeroes = true;

	public CCharacterSelectMainPanel(GameObject parent, CCharacterSelectionPanel parentPanel)
	{
		mParentScript = parentPanel;
		mParentPanel = parent;
	}

	public void OnInit()
	{
		GameObject PanelChar = CGameUtility.FindObject(mParentPanel, "PanelChar");
		mCharacterContainer = CGameUtility.FindObject(PanelChar, "Scroll");
		mScrollView = CGameUtility.FindObject(PanelChar, "Scroll").GetComponent<CUGUIScrollView>();
		mGrid = CGameUtility.FindObject(PanelChar, "Grid").GetComponent<CUGUIGridLayoutGroup>();

		mHeroes = CGameUtility.FindObject(PanelChar, "HEROES").GetComponent<CUGUIButtonBasic>();
		mHeroesNoti = CGameUtility.FindObject(mHeroes.gameObject, "Noti");
		mPets = CGameUtility.FindObject(PanelChar, "PETS").GetComponent<CUGUIButtonBasic>();
		mPetsNoti = CGameUtility.FindObject(mPets.gameObject, "Noti");
		mBoxCheck = CGameUtility.FindObject(PanelChar.gameObject, "BoxCheck").GetComponent<CUGUIButtonBasic>();
		mTick = CGameUtility.FindObject(mBoxCheck.gameObject, "Tick").GetComponent<Image>();
	}

	/// <summary>
	/// Resets the owned-only option on each entry. SetTab with the unchanged tab updates only the
	/// tab visuals and does not rebuild the grid.
	/// </summary>
	public void OnEnter()
	{
		mHeroes.OnButtonClick.AddListener(OnClickHeroes);
		mPets.OnButtonClick.AddListener(OnClickPets);
		mBoxCheck.OnButtonClick.AddListener(OnClickBoxCheck);

		isShowOnlyOwner = true;
		mTick.gameObject.SetActive(true);
		
		SetTab(isHeroes);
	}

	/// <summary>
	/// Drops the tab and checkbox listeners and empties the grid, which also removes every tile's
	/// click listener.
	/// </summary>
	public void OnInvisible()
	{
		mHeroes.OnButtonClick.RemoveAllListeners();
		mPets.OnButtonClick.RemoveAllListeners();
		mBoxCheck.OnButtonClick.RemoveAllListeners();

		Clear();
	}

	/// <summary>
	/// Flips the owned-only option and rebuilds with the same filter.
	/// </summary>
	private void OnClickBoxCheck(PointerEventData arg0)
	{
		if(isShowOnlyOwner) 
			isShowOnlyOwner = false;
		else
			isShowOnlyOwner = true;
		
		Refresh(currentFilter);
		
		mTick.gameObject.SetActive(isShowOnlyOwner);
	}

	private void OnClickHeroes(PointerEventData arg0)
	{
		SetTab(true);
	}

	private void OnClickPets(PointerEventData arg0)
	{
		SetTab(false);
	}

	/// <summary>
	/// The selected tab gets the active sprite and is made non-interactable so it can't be clicked
	/// again. The grid is rebuilt only when the tab changes, with an empty filter treated as "All".
	/// The tutorial menu is reloaded on every call.
	/// </summary>
	private void SetTab(bool isHeroesTab)
	{
		if(isHeroesTab)
		{
			mHeroes.GetComponent<CUGUIButtonSpriteActive>().SetActive(true);
			mHeroes.interactable = false;
			mPets.GetComponent<CUGUIButtonSpriteActive>().SetActive(false);
			mPets.interactable = true;
		}
		else
		{
			mHeroes.GetComponent<CUGUIButtonSpriteActive>().SetActive(false);
			mHeroes.interactable = true;
			mPets.GetComponent<CUGUIButtonSpriteActive>().SetActive(true);
			mPets.interactable = false;
		}
		
		if(isHeroes != isHeroesTab)
		{
			isHeroes = isHeroesTab;

			if(currentFilter.Equals(string.Empty))
				Refresh("All");
			else
				Refresh(currentFilter);
		}

		if(JUserProfile.Instance.IsTutorial ())
		{
			CTutorialManager.Instance.LoadTutorialMenu (mParentScript);
		}
	}

	/// <summary>
	/// Order matters: Clear first, then the tab notify dots, then owned and unowned tiles are
	/// merged into mListCharacterItem. They are sorted ascending, reversed and added to the scroll
	/// view. Each root is given sibling index i and renamed to i so the display order matches the
	/// sort.
	/// </summary>
	public void Refresh(string filter = "All")
	{
		currentFilter = filter;
		Clear();
		CheckNotiSummonChar();
		List<JCharacter> filteredCharacter = new List<JCharacter>();
		if (isHeroes)
			JUserProfile.Instance.FilterHeroByRole(filter, filteredCharacter);
		else
			JUserProfile.Instance.FilterPetByRole(filter, filteredCharacter);
		
		_LoadOwnedCharacters(filteredCharacter, mGrid.transform);
		
		List<JCharacterInfo> filteredCharacterInfo = new List<JCharacterInfo>();
		if (isHeroes)
			CDataManager.Instance.FilterHeroInfoByRole(filter, filteredCharacterInfo);
		else
			CDataManager.Instance.FilterPetInfoByRole(filter, filteredCharacterInfo);
		
		_LoadUnownedCharacters(filteredCharacterInfo, mGrid.transform);

		for(int i = 0; i < mListOwnedCharacter.Count; i++)
			mListCharacterItem.Add(mListOwnedCharacter[i]);

		for(int i = 0; i < mListUnownedCharacter.Count; i++)
			mListCharacterItem.Add(mListUnownedCharacter[i]);

		IComparer<CharacterItem> comparer = new CompareFormulaSortID();
		mListCharacterItem.Sort(comparer);
		mListCharacterItem.Reverse();

		for(int i = 0; i < mListCharacterItem.Count; i++)
		{
			mScrollView.AddItem(mListCharacterItem[i].root);
			mListCharacterItem[i].root.transform.SetSiblingIndex(i);
			mListCharacterItem[i].root.name = i.ToString();
		}

		mScrollView.Reposition(true);
		mScrollView.MoveToStartInstance();
	}

	/// <summary>
	/// Lights a tab's dot when any unowned character of that kind, across the whole character list
	/// and not only the current filter, has enough soul stones to summon.
	/// </summary>
	private void CheckNotiSummonChar()
	{
		mHeroesNoti.SetActive(false);
		mPetsNoti.SetActive(false);
		List<JCharacterInfo> tmpLstInfo = CDataManager.Instance.ListCharacterInfo;
		for(int charIdx = 0; charIdx < tmpLstInfo.Count; charIdx++)
		{
			if(JUserProfile.Instance.GetCharacter(tmpLstInfo[charIdx]._ID)!=null)
				continue;
			JItem jItem = JUserProfile.Instance.GetItem(tmpLstInfo[charIdx].SoulStoneID);
			JCharacterStarInfo jcsi = CDataManager.Instance.GetCharacterStarInfo(tmpLstInfo[charIdx].DefaultStar);
			if(jItem!=null && jItem.Quantity >= jcsi.SummonSoul)
			{
				if(tmpLstInfo[charIdx]._ID.Contains("h"))
				{
					mHeroesNoti.SetActive(true);
				}else if(tmpLstInfo[charIdx]._ID.Contains("p"))
				{
					mPetsNoti.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Hide removes each tile's click listener before the lists and the scroll view are emptied.
	/// </summary>
	private void Clear()
	{
		for(int i = 0; i < mListOwnedCharacter.Count; i++)
			mListOwnedCharacter[i].Hide();

		for(int i = 0; i < mListUnownedCharacter.Count; i++)
			mListUnownedCharacter[i].Hide();

		mListOwnedCharacter.Clear();
		mListUnownedCharacter.Clear();
		mListCharacterItem.Clear();

		mScrollView.RemoveAllItem();
	}

	/// <summary>
	/// Each tile is shown before RefreshSlotsItem, so equip notices added there survive the reset
	/// in Refresh.
	/// </summary>
	private void _LoadOwnedCharacters(List<JCharacter> filteredCharacter, Transform parent)
	{
		for(int i = 0; i < filteredCharacter.Count; i++)
		{
			JCharacter chara = filteredCharacter[i];

			OwnedCharacterItem item = new OwnedCharacterItem();

			item.root = CPoolerManager.Instance.UseUGUI("OwnedCharItem");

			item.Init(chara, this);
			item.Show();
			item.RefreshSlotsItem(chara.IsPet());

			mListOwnedCharacter.Add(item);
		}
	}

	/// <summary>
	/// Skips characters the player already owns, and with isShowOnlyOwner also any without enough
	/// soul stones.
	/// </summary>
	private void _LoadUnownedCharacters(List<JCharacterInfo> filteredCharacter, Transform parent)
	{
		for(int i = 0; i < filteredCharacter.Count; i++)
		{
			JCharacter jChar = JUserProfile.Instance.GetCharacter(filteredCharacter[i]._ID);
			
			if(jChar == null)
			{
				JCharacterStarInfo jSC = CDataManager.Instance.GetCharacterDefaultStarInfo(filteredCharacter[i]._ID);
				int soulReqRoSummon = jSC.SummonSoul;
				
				JItem jSoul = JUserProfile.Instance.GetSoulStoneOfCharacter(filteredCharacter[i]._ID);			
				if (isShowOnlyOwner)
				{
					if (jSoul == null)
					{
						continue;
					}
					else
					{
						if (jSoul.Quantity < soulReqRoSummon)
						{
							continue;
						}
					}
				}
				
				UnownedCharacterItem item = new UnownedCharacterItem();
				item.root = CPoolerManager.Instance.UseUGUI("UnownedCharItem");

				item.Init(filteredCharacter[i], this);
				item.Show();

				mListUnownedCharacter.Add(item);

				// Summonable tiles get a large key so they sort above owned tiles whose power is
				// below 3000000. Example: DefaultStar 3, 60 stones, ID "h12" gives 3000000 + 600 +
				// 60 + 1/12 (integer division, 0) = 3000660. Tiles that cannot be summoned keep 0.
				if(jSoul != null)
				{
					if(jSoul.Quantity >= soulReqRoSummon)
						item.FormulaSortID = 3000000 + (filteredCharacter[i].DefaultStar * 200) + jSoul.Quantity + (1 / int.Parse(filteredCharacter[i]._ID.Substring(1, filteredCharacter[i]._ID.Length - 1)));
					else
						item.FormulaSortID = 0;
				}
			}
		}
	}
}
