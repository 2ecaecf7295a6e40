/*
 * Runs the gem upgrade screen, where the player picks a gem to upgrade and spends a second "feed"
 * gem on it. OnInit finds the scene objects and wires the buttons. OnEnter loads the picked gem
 * from the ID in the user cache and sets the element filter. Reload then rebuilds the gem list,
 * the formula slots, the stat rows and the detail text. Choosing a feed gem sets m_pFeedGem and
 * refreshes the formula, the detail text and the selection highlight. The upgrade button sends
 * both gems to the artisan singleton, and its m_OnUpgradedGem callback re-fetches the picked gem
 * and shows the outcome in a popup.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CUpgradeGemPanel : CUGUIBase
{
	private CUGUIButton m_btnBack;
	private GameObject m_goCanvas;
	private GameObject m_goUpgradeGem;
	private GameObject m_goUpgradeView;
	
	/// <summary>
	/// m_pPickGem is the gem being upgraded and is reloaded from the profile after each upgrade;
	/// m_pFeedGem is the gem chosen from the list to be consumed, and stays null until
	/// ActionSelectFeed runs.
	/// </summary>
	private JGem m_pPickGem;
	private JGem m_pFeedGem;
	private CArtisan m_pArtisan;
	
	private GameObject m_goPickItem;
	private GameObject m_goFeedItem;
	private GameObject m_goTargetItem;
	private GameObject m_goSuccessRate;
	private GameObject m_goButtonUpgrade;
	private GameObject m_goPrice;
	private CButton m_btnUpgrade;
	
	/// <summary>
	/// The length 5 sets how many stat rows OnInit_Header looks up (Stat_01 to Stat_05), and
	/// Reload_StatUpgrade indexes all four arrays by ability index.
	/// </summary>
	private GameObject[] m_lsStat = new GameObject[5];
	private Text[] m_lsStatField = new Text[5];
	private Text[] m_lsStatLeftValue = new Text[5];
	private Text[] m_lsStatRightValue = new Text[5];
	
	private GameObject m_goGemView;
	private CUGUICustomScrollView m_scvGems;
	private CUGUICustomGridView m_grvGems;
	/// <summary>
	/// Filled by ReloadGem with one pooled list item per eligible gem; FilterGem shows a subset of
	/// these and moves that subset into the grid.
	/// </summary>
	private List<CItemSmall> m_pGemCollection = new List<CItemSmall>();
	
	private GameObject m_goFilterFire;
	private GameObject m_goFilterIce;
	private GameObject m_goFilterLightning;
	private GameObject m_goFilterPoison;
	private GameObject m_goFilterArcane;
	
	private CButton m_btnFilterFire;
	private CButton m_btnFilterIce;
	private CButton m_btnFilterLightning;
	private CButton m_btnFilterPoison;
	private CButton m_btnFilterArcane;
	
	private CUGUICustomScrollView m_scvGemDetail;
	private GameObject m_goGemDetail;
	private Text m_txtGemDetail;
	
	/// <summary>
	/// Defaults to Arcane. OnEnter overrides it from the picked gem's element, and each
	/// ActionFilter*Gem handler records its own type so that Reload_GemView can reapply the filter
	/// the player last chose.
	/// </summary>
	private MOBA.EFilterType m_eFilterType = MOBA.EFilterType.Arcane;
	
	public CUpgradeGemPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName)
		:base(id, name, state, prefabName)
	{
		m_pArtisan = CArtisan.Instance;
		// The panel subscribes to the artisan's upgrade result once, at construction, so
		// OnUpgradedGem receives each result that UpgradeGem reports.
		m_pArtisan.m_OnUpgradedGem += OnUpgradedGem;
	}
	
	public override void OnInit()
	{
		base.OnInit();
		m_btnBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();
		
		m_goCanvas = GameObject.Find("Canvas");
		
		m_goUpgradeGem = CGameUtility.FindObject(m_goCanvas, PrefabName);
		// ParentPanel and m_goUpgradeGem are the same prefab root under the Canvas; OnEnter
		// toggles ParentPanel.
		ParentPanel = CGameUtility.FindObject(m_goCanvas, PrefabName);
		
		Camera = m_goCanvas.GetComponent<Canvas>().worldCamera;
		
		m_goUpgradeView = CGameUtility.FindObject(m_goUpgradeGem, "UpgradeView");
		
		// All three helpers search below m_goUpgradeView, so it must be found before they run.
		OnInit_Header();
		OnInit_Footer();
		OnInit_Filter();
	}
	
	public override void OnEnter()
	{
		ParentPanel.SetActive(true);
		// Pushing this panel onto the flow is what lets OnClickBack pop back to the scene that
		// opened it.
		CUGUIManager.Instance.PushFlow(this);
		CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, true, true, true, false, false, false, false, false);
		CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);
		
		SetProjectionCamera(true);
		
		// The back listener is added on every OnEnter and removed in OnInvisible, so the two calls
		// must stay paired or clicks will fire more than once.
		m_btnBack.OnButtonClick.AddListener(OnClickBack);
		
		// When the cached ID matches no gem, the method returns before Reload, and the panel keeps
		// whatever it showed last; the feed slot is cleared in either case.
		string gemID = CUserCache.GetArtisanGemUpgrade();
		m_pPickGem = JUserProfile.Instance.GetItem(gemID) as JGem;
		m_pFeedGem = null;
		
		if (m_pPickGem == null)
			return;
			
		// Starting the list on the picked gem's element means the first gems offered as feed share
		// its element. Any element outside these five leaves the previous filter in place.
		switch (m_pPickGem.eElemental)
		{
		case MOBA.EElemental.Fire: 		 m_eFilterType = MOBA.EFilterType.Fire; 		break;
		case MOBA.EElemental.Ice: 		 m_eFilterType = MOBA.EFilterType.Ice; 			break;
		case MOBA.EElemental.Lightning:  m_eFilterType = MOBA.EFilterType.Lightning; 	break;
		case MOBA.EElemental.Poison:     m_eFilterType = MOBA.EFilterType.Poison; 		break;
		case MOBA.EElemental.Arcane: 	 m_eFilterType = MOBA.EFilterType.Arcane; 		break;
		}
			
		Reload();
		ActionFilter(m_eFilterType);
	}

	public override bool OnVisible()
	{
		return true;
	}
	
	public override bool OnInvisible()
	{
		m_btnBack.OnButtonClick.RemoveAllListeners();
		return true;
	}
	
	/// <summary>
	/// Repositions the grid and its scroll view on every frame, so items added or hidden by
	/// FilterGem are laid out without an explicit call.
	/// </summary>
	public override void OnUpdateUGUI(float dt)
	{
		if (m_grvGems != null)
		{
			m_grvGems.Reposition();
		}
		
		if (m_scvGems != null)
		{
			m_scvGems.Reposition();
		}
	}
	
	/// <summary>
	/// Upgrading changes the gem in the profile, so the picked gem is looked up again by its ID and
	/// the feed choice is dropped. This needs m_pPickGem to be non-null.
	/// </summary>
	private void Reset()
	{
		m_pPickGem = JUserProfile.Instance.GetItem(m_pPickGem._ID) as JGem;
		m_pFeedGem = null;
	}
	
	private void OnClickBack(PointerEventData arg0)
	{
		// The popped flow entry names the scene to return to. NodeInfoPanel also needs its node
		// info and stars restored, which the callback does once that panel is shown.
		string scene = CUGUIManager.Instance.GetPopFlow();
		if (scene.Equals("NodeInfoPanel"))
		{
			JCampaignNode node = JUserProfile.Instance.Campaign.GetNode(CUserCache.GetCampaignCurrentNodeID());
			CUGUIManager.Instance.ShowPanelOfScene(scene, () => {
				CNodeInfoPanel panel = (CNodeInfoPanel)(CUGUIManager.Instance.GetPanel("NodeInfoPanel"));
				panel.SetNodeInfo(node.Info);
				panel.SetStars(node.Star);
			}, true);
		}
		else
		{
			CUGUIManager.Instance.ShowPanelOfScene(scene, true);
		}
	}
	
	/// <summary>
	/// Caches the three formula slots, the success rate label and the price object, wires the
	/// upgrade button, and stores the five stat rows together with their label Text components.
	/// </summary>
	private void OnInit_Header()
	{
		GameObject goHeader = null;
		GameObject goFormular = null;
		GameObject goStat = null;
		
		goHeader = CGameUtility.FindObject(m_goUpgradeView, "Header");
		
		goFormular = CGameUtility.FindObject(goHeader, "Formular");
		m_goPickItem = CGameUtility.FindObject(goFormular, "Pick");
		m_goFeedItem = CGameUtility.FindObject(goFormular, "Feed");
		m_goTargetItem = CGameUtility.FindObject(goFormular, "Target");
		m_goSuccessRate = CGameUtility.FindObject(goFormular, "SuccessRate");
		m_goButtonUpgrade = CGameUtility.FindObject(goFormular, "btnUpGrade");
		m_goPrice = CGameUtility.FindObject(goFormular, "Price");
		
		m_btnUpgrade= new CButton(m_goButtonUpgrade, "AUV_btnUpgrade");
		m_btnUpgrade.AddListener();
		m_btnUpgrade.OnSelect += ActionUpgrade;
		
		goStat = CGameUtility.FindObject(goHeader, "StatUpgrade");
		
		for (int i = 0; i < m_lsStat.Length; ++i)
		{
			// For i from 0 to 4, "Stat_0" + (i+1) produces Stat_01 through Stat_05.
			GameObject goStatOption = CGameUtility.FindObject(goStat, "Stat_0" + (i+1));
			
			m_lsStatField[i] = CGameUtility.FindObject(goStatOption, "Stat").GetComponent<Text>();
			m_lsStatLeftValue[i] = CGameUtility.FindObject(goStatOption, "LeftValue").GetComponent<Text>();
			m_lsStatRightValue[i] = CGameUtility.FindObject(goStatOption, "RightValue").GetComponent<Text>();
			
			m_lsStat[i] = goStatOption;
		}
	}
	
	private void OnInit_Footer()
	{
		GameObject goFooter = null;
		GameObject goGemView = null;
		GameObject goGemDetailView = null;
		
		goFooter = CGameUtility.FindObject(m_goUpgradeView, "Footer");
		goGemView = CGameUtility.FindObject(goFooter, "GemView");
		m_scvGems = goGemView.AddComponent<CUGUICustomScrollView>();
		// The grid lives on a pooled "ArtisanListItem" object placed inside the GemView scroll
		// view; FilterGem later fills this grid with gem items.
		m_goGemView = CPoolerManager.Instance.UseUGUI("ArtisanListItem");
		m_grvGems = m_goGemView.AddComponent<CUGUICustomGridView>();
		m_grvGems.SetConstraint(4);
		m_scvGems.Add(m_goGemView);
		m_scvGems.Reposition();
		m_scvGems.BackToTop();
		
		goGemDetailView = CGameUtility.FindObject(goFooter, "GemDetailView");
		// The feed gem's ability text gets a scroll view of its own; Reload_GemDetailView resets
		// it after each change of text.
		m_scvGemDetail = goGemDetailView.AddComponent<CUGUICustomScrollView>();
		m_goGemDetail = CGameUtility.FindObject(goGemDetailView, "Text");
		m_txtGemDetail = m_goGemDetail.GetComponent<Text>();
		m_scvGemDetail.Add(m_goGemDetail);
		m_scvGemDetail.Reposition();
		m_scvGemDetail.BackToTop();
		
	}
	
	private void OnInit_Filter()
	{
		GameObject goFooter = null;
		GameObject goFilter = null;
		
		goFooter = CGameUtility.FindObject(m_goUpgradeView, "Footer");
		goFilter = CGameUtility.FindObject(goFooter, "Filter");
		
		// Each element filter button is wrapped in a CButton whose OnSelect is bound to the
		// handler for its element.
		m_goFilterFire = CGameUtility.FindObject(goFilter, "Fire");
		m_btnFilterFire = new CButton(m_goFilterFire, "AUV_btnFire");
		m_btnFilterFire.AddListener();
		m_btnFilterFire.OnSelect += ActionFilterFireGem;
		
		m_goFilterIce = CGameUtility.FindObject(goFilter, "Ice");
		m_btnFilterIce = new CButton(m_goFilterIce, "AUV_btnIce");
		m_btnFilterIce.AddListener();
		m_btnFilterIce.OnSelect += ActionFilterIceGem;
		
		m_goFilterLightning = CGameUtility.FindObject(goFilter, "Lightning");
		m_btnFilterLightning = new CButton(m_goFilterLightning, "AUV_btnLightning");
		m_btnFilterLightning.AddListener();
		m_btnFilterLightning.OnSelect += ActionFilterLightningGem;
		
		m_goFilterPoison = CGameUtility.FindObject(goFilter, "Poison");
		m_btnFilterPoison = new CButton(m_goFilterPoison, "AUV_btnPoison");
		m_btnFilterPoison.AddListener();
		m_btnFilterPoison.OnSelect += ActionFilterPoisonGem;
		
		m_goFilterArcane = CGameUtility.FindObject(goFilter, "Arcane");
		m_btnFilterArcane = new CButton(m_goFilterArcane, "AUV_btnArcane");
		m_btnFilterArcane.AddListener();
		m_btnFilterArcane.OnSelect += ActionFilterArcaneGem;
	}
	
	
	/// <summary>
	/// Needs a picked gem that has Info. ReloadGem must run before Reload_GemView, because the
	/// filter only shows items already in m_pGemCollection.
	/// </summary>
	public void Reload()
	{
		if (m_pPickGem == null)
			return;
			
		if (m_pPickGem.Info == null)
			return;
			
		ReloadGem();
		
		Reload_Formular();
        Reload_StatUpgrade();
        Reload_GemView();
		Reload_GemDetailView();
	}
	
	/// <summary>
	/// Does nothing unless all three slot objects were found. The target slot shows the picked gem
	/// one level higher, i.e. the result of the upgrade.
	/// </summary>
	private void Reload_Formular()
	{
		if (m_goPickItem == null)
			return;

        if (m_goFeedItem == null)
            return;
			
		if (m_goTargetItem == null)
			return;
		
		Reload_FormularSlot(m_goPickItem, m_pPickGem);
		Reload_FormularSlot(m_goFeedItem, m_pFeedGem);
        Reload_FormularSlot(m_goTargetItem, m_pPickGem, 1);
		Reload_FormularSuccessRate(m_pPickGem, m_pFeedGem);
		Reload_FormularPrice(m_pPickGem);
	}
	
	/// <summary>
	/// A null gem hides the avatar, rarity and level. With a levelOffset above zero, the rarity is
	/// worked out again for the new level: a Lv.3 gem with offset 1 shows "Lv.4" and the sprite
	/// "RareGem" + CalculateRare(4).
	/// </summary>
	private void Reload_FormularSlot(GameObject goSlot, JGem gem, ushort levelOffset = 0)
	{
		if (goSlot == null)
			return;
		
        GameObject goAvatar = null;
        GameObject goRare = null;
        GameObject goLevel = null;

        goAvatar = CGameUtility.FindObject(goSlot, "Avatar");
        goRare = CGameUtility.FindObject(goSlot, "Rare");
        goLevel = CGameUtility.FindObject(goSlot, "Level");
			
		if (gem == null)
		{
			goAvatar.SetActive(false);
			goRare.SetActive(false);
            goLevel.SetActive(false);
		}
		else
		{
            ushort levelGem = (ushort)(gem.Level + levelOffset);

			goAvatar.SetActive(true);
			goRare.SetActive(true);
            goLevel.SetActive(true);

            Image imgAvatar = goAvatar.GetComponent<Image>();
            Image imgRare = goRare.GetComponent<Image>();
			
            imgAvatar.sprite = CUGUIAssetManager.LoadAvatar(gem.Info.AvatarID);

            if (levelOffset > 0)
            {
                imgRare.sprite = CUGUIAssetManager.LoadAvatar("RareGem" + gem.CalculateRare(levelGem));
            }
            else
            {
                imgRare.sprite = CUGUIAssetManager.LoadAvatar("RareGem" + gem.Rare);
            }

            // goLevel is reassigned here to its "Lv" child, which holds the level Text.
            goLevel = CGameUtility.FindObject(goLevel, "Lv");
			Text txtLevel = goLevel.GetComponent<Text>();
			
            txtLevel.text = "Lv." + levelGem;
		}
	}
	
	/// <summary>
	/// The label is cleared first, so a missing gem leaves it empty.
	/// </summary>
	private void Reload_FormularSuccessRate(JGem pickGem, JGem feedGem)
	{
		Text txtSuccessRate = CGameUtility.FindObject(m_goSuccessRate, "Text").GetComponent<Text>();
		txtSuccessRate.text = string.Empty;
		
		if (pickGem == null)
			return;
			
		if (feedGem == null)
			return;
		
		// Rate = max(0, offset rate for level(pick) − level(feed), minus the reduced rate at the
		// pick's level) + the feed's rarity bonus + the pick's own bonus. Example: 0.5 and 0.2
		// give 0.3, plus 0.1 and 0.05, gives 0.45, shown as "Success Rate: 45%". The value is
		// rounded and then capped at 100. A key missing from any table makes the dictionary
		// indexer throw.
		float offsetRate = JGemOffsetRate.Instance.GemOffsetRateDictionary()[(pickGem.Level - feedGem.Level)].Rate;
		float reducedRate = JGemLevelUp.Instance.GemLevelUpDictionary()[pickGem.Level].ReducedRate;
		float currentBonusRate = Mathf.Max(0f, offsetRate - reducedRate);;
		float bonusRate = JGemRare.Instance.GemRareDictionary()[feedGem.Rare].BonusRate;
		
		float pickBonusRate = pickGem.BonusRate;
		
		float successRate = 1f;
		successRate = successRate * (currentBonusRate + bonusRate + pickBonusRate);
		
		successRate = Mathf.RoundToInt(successRate * 100);
		successRate = Mathf.Min(successRate, 100);
		
		txtSuccessRate.text = "Success Rate: " + successRate + "%";
		
		// The pick's own bonus is also shown on its own, rounded in the same way; 0.004 rounds to
		// 0 and is not appended.
		pickBonusRate = Mathf.RoundToInt(pickBonusRate * 100);
		pickBonusRate = Mathf.Min(pickBonusRate, 100);
		
		if (pickBonusRate > 0)
			txtSuccessRate.text += "\t( +" + pickBonusRate + "% Bonus)";
	}
	
	private void Reload_FormularPrice(JGem pickGem)
	{
		Text txtPrice = CGameUtility.FindObject(m_goPrice, "txtPrice").GetComponent<Text>();
		Image imgPrice = CGameUtility.FindObject(m_goPrice, "imgPrice").GetComponent<Image>();
		
		// Shows "0" gold by default; with a picked gem, the price and currency come from the
		// level-up table at its current level, and the icon loads as "ava_" + currency.
		txtPrice.text = "0";
		imgPrice.sprite = CUGUIAssetManager.LoadAvatar("ava_Gold");
		
		if (pickGem == null)
			return;
			
        string upgradeCurrency = JGemLevelUp.Instance.GemLevelUpDictionary()[pickGem.Level].UpgradeCurrency;
        float upgradePrice = JGemLevelUp.Instance.GemLevelUpDictionary()[pickGem.Level].UpgradePrice;

        txtPrice.text = upgradePrice.ToString();
        imgPrice.sprite = CUGUIAssetManager.LoadAvatar("ava_" + upgradeCurrency);
	}
	
	/// <summary>
	/// Shows the picked gem's abilities. isUnlock (Level + 1 reaches UNLOCK_ABILITY[i]) drives the
	/// lock icon and so reflects the level after this upgrade; isOpen uses the current level.
	/// Example: at Lv.3 with a threshold of 4, the ability is unlocked but not open, so the values
	/// are greyed and the arrow is shown.
	/// </summary>
	private void Reload_StatUpgrade()
	{
        CAbility ability = null;
		
		if (CArtisan.Instance.Character == null)
			return;
			
		if (m_goPickItem == null)
			return;
			
		uint[] abilities = m_pPickGem.Abilities;
		ushort[] abilityOffsets = m_pPickGem.AbilityOffsets;
		
		for (int i = 0; i < abilities.Length; ++i)
		{
			GameObject goMode = CGameUtility.FindObject(m_lsStat[i], "LeftToRight");
			GameObject goScrollbar = CGameUtility.FindObject(goMode, "Enable");
			GameObject goArrow = CGameUtility.FindObject(goMode, "Disable");
            GameObject goBlock = CGameUtility.FindObject(m_lsStat[i], "Lock");
            GameObject goOn = CGameUtility.FindObject(goBlock, "On");
            GameObject goOff = CGameUtility.FindObject(goBlock, "Off");

            bool isUnlock = m_pPickGem.Level + 1 >= (ushort)JGem.UNLOCK_ABILITY[i];
            goOn.SetActive(isUnlock);
            goOff.SetActive(!isUnlock);

            // The placeholder dots are set before the checks, so a row skipped for a missing or
            // non-"stat" skill stays visible with dots, while rows hidden below stay hidden.
            m_lsStat[i].SetActive(true);
            m_lsStatField[i].text = "...............";
            m_lsStatLeftValue[i].text = "...";
            m_lsStatRightValue[i].text = "...";

            // A row is hidden when its ability ID or its offset is 0 and the next level does not
            // unlock it; row index 4 is also hidden below Lv.12.
            if (abilities[i] <= 0 && !isUnlock)
            {
                m_lsStat[i].SetActive(false);
                continue;
            }

            if (abilityOffsets[i] <= 0 && !isUnlock)
            {
                m_lsStat[i].SetActive(false);
                continue;
            }

            if (i == 4 && m_pPickGem.Level < 12)
            {
                m_lsStat[i].SetActive(false);
                continue;
            }

            JSkillInfo skillInfo = CDataManager.Instance.GetSkillInfo(abilities[i].ToString());
			
            if (skillInfo == null)
				continue;
				
            if (skillInfo.Type != "stat")
				continue;

            bool isOpen = m_pPickGem.Level >= (ushort)JGem.UNLOCK_ABILITY[i];
            // Level + offset − 1, floored at 0: Lv.5 with offset 2 builds the ability at level 6.
            ushort level = (ushort)Mathf.Max(0, m_pPickGem.Level + abilityOffsets[i] - 1);

            ability = new CAbility(m_pArtisan.Character, abilities[i], level);
			
            goScrollbar.SetActive(isOpen);
            goArrow.SetActive(!isOpen);
			
            if (isOpen)
            {
                m_lsStatField[i].text = ability.Field;
                m_lsStatLeftValue[i].text = ability.LeftValue;
                m_lsStatRightValue[i].text = ability.RightValue;
            }
            else
            {
                m_lsStatField[i].text = "<color=#7A7A7AFF>" + ability.Field + "</color>";
                m_lsStatLeftValue[i].text = "<color=#7A7A7AFF>" + ability.LeftValue + "</color>";
                m_lsStatRightValue[i].text = "<color=#7A7A7AFF>" + ability.RightValue + "</color>";
            }
		}
	}
	
    private void Reload_GemView()
    {
        ActionFilter(m_eFilterType);
    }

    /// <summary>
    /// Builds the candidate feed list from profile gems sorted by level and then rarity. Gems with
    /// no quantity and the picked gem itself are skipped; equipped gems get an item, but it starts
    /// inactive.
    /// </summary>
    private void ReloadGem()
    {
		m_pGemCollection.Clear();

        GameObject goItem = null;
        CItemSmall itemSmall = null;
        List<JItem> gems = new List<JItem>();

        JUserProfile.Instance.FilterItemByType(gems, MOBA.EItemType.gem);
        SortGem(gems);

        if (m_pGemCollection == null)
            m_pGemCollection = new List<CItemSmall>();
        else
            m_pGemCollection.Clear();

        for (int i = 0; i < gems.Count; ++i)
        {
            JGem gem = gems[i] as JGem;

            if (gem == null)
                continue;

            if (gem.Quantity <= 0)
                continue;
				
			if (m_pPickGem != null && m_pPickGem._ID == gem._ID)
				continue;
				
			goItem = CPoolerManager.Instance.UseUGUI("GemSmall");
			itemSmall = new CGemSmall(goItem, gem);
			itemSmall.AddListener();
			itemSmall.OnSelectItem += ActionSelectFeed;
			m_pGemCollection.Add(itemSmall);
            // FilterGem later skips equipped gems, so they stay out of the grid whatever this
            // first active state is.
            goItem.SetActive(!gem.isEquiped);
        }
    }
	
	/// <summary>
	/// Matches by reference to m_pFeedGem, so at most the selected feed gem is shown as Selected.
	/// </summary>
	public void Reload_GemState()
	{
		for (int i = 0; i < m_pGemCollection.Count; ++i)
		{
			if (m_pGemCollection[i].Item == m_pFeedGem)
				m_pGemCollection[i].SetState(CItemSmall.EButtonState.Selected);
			else
				m_pGemCollection[i].SetState(CItemSmall.EButtonState.Enable);
		}
	}
	
	/// <summary>
	/// Lists the descriptions of the feed gem's "stat" abilities, greying those its level has not
	/// opened yet. Abilities with offset 0, or at index 4 below Lv.12, are left out. The text is
	/// empty when there is no character or no feed gem.
	/// </summary>
	private void Reload_GemDetailView()
	{
        CAbility ability = null;
		string description = string.Empty;
		
		m_txtGemDetail.text = description;
		
        if (CArtisan.Instance.Character == null)
            return;

        if (m_pFeedGem == null)
			return;

		uint[] abilities = m_pFeedGem.Abilities;
		ushort[] abilityOffsets = m_pFeedGem.AbilityOffsets;
		
		for (int i = 0; i < abilities.Length; ++i)
		{
			if (abilities[i] < 0)
				continue;
			
			if (abilityOffsets[i] <= 0)
				continue;

            if (i == 4 && m_pFeedGem.Level < 12)
                continue;
			
            JSkillInfo skillInfo = CDataManager.Instance.GetSkillInfo(abilities[i].ToString());

            if (skillInfo == null)
                continue;

            if (skillInfo.Type != "stat")
                continue;

            bool isOpen = m_pFeedGem.Level >= (ushort)JGem.UNLOCK_ABILITY[i];
            ushort level = (ushort)Mathf.Max(0, m_pFeedGem.Level + abilityOffsets[i] - 1);

            ability = new CAbility(m_pArtisan.Character, abilities[i], level);

            if (isOpen)
            {
                description += ability.Description + "\n";
            }
            else
            {
                description += "<color=#7A7A7AFF>" + ability.Description + "\n</color>";
            }
		}
		
		m_txtGemDetail.text = description;
		m_scvGemDetail.Reposition();
		m_scvGemDetail.BackToTop();
	}
	
    /// <summary>
    /// Groups gems by the key Level*100 + Rare and writes the groups back in ascending key order,
    /// keeping the original order within a group, with non-gem items last. Example: Lv.2 Rare 3
    /// (key 203) comes before Lv.3 Rare 1 (key 301). Only keys from 0 to 9999 are visited by the
    /// loops.
    /// </summary>
    private void SortGem(List<JItem> lsGem)
    {
        int elementNum = 100;
        int rareNum = 100;
        List<JItem> spare = new List<JItem>();
        Dictionary<int, List<JItem>> sortedGemByLevelAndRare = new Dictionary<int, List<JItem>>();

        for (int i = 0; i < lsGem.Count; ++i)
        {
            JGem gem = lsGem[i] as JGem;

            if (gem == null)
            {
                spare.Add(lsGem[i]);
                continue;
            }

            int index = (gem.Level * 100) + gem.Rare;

            if (!sortedGemByLevelAndRare.ContainsKey(index))
            {
                sortedGemByLevelAndRare.Add(index, new List<JItem>());
            }

            sortedGemByLevelAndRare[index].Add(gem);
        }

        lsGem.Clear();

        for (int element = 0; element < elementNum; ++element)
        {
            for (int rare = 0; rare < rareNum; ++rare)
            {
                int index = (element * 100) + rare;

                if (!sortedGemByLevelAndRare.ContainsKey(index))
                    continue;

                lsGem.AddRange(sortedGemByLevelAndRare[index].ToArray());
            }
        }

        lsGem.AddRange(spare.ToArray());

        sortedGemByLevelAndRare.Clear();
        spare.Clear();
    }

    
    /// <summary>
    /// Clears the grid, hides every item, then re-adds and shows only unequipped gems of the given
    /// element other than the picked gem. Item is cast to JGem without a check, which relies on
    /// ReloadGem only creating items for JGem.
    /// </summary>
    private void FilterGem(MOBA.EElemental type)
    {
        m_grvGems.RemoveAll();
        JGem gem = null;

        for (int i = 0; i < m_pGemCollection.Count; ++i)
        {
            m_pGemCollection[i].Root.SetActive(false);
            gem = m_pGemCollection[i].Item as JGem;

            if (gem.eElemental != type)
                continue;

            if (gem.isEquiped)
                continue;
				
			if (m_pPickGem != null && gem._ID == m_pPickGem._ID)
				continue;

            m_grvGems.Add(m_pGemCollection[i].Root);
            m_pGemCollection[i].Root.SetActive(true);
        }
    }
	
	public void ActionCancel(CButton btn)
	{
	}
	
	/// <summary>
	/// Does nothing until both gems are chosen. The loading overlay shown here is hidden in
	/// OnUpgradedGem when the artisan reports back.
	/// </summary>
	public void ActionUpgrade(CButton btn)
	{
		if (m_pPickGem == null)
			return;
			
		if (m_pFeedGem == null)
			return;
		
		CUGUIManager.Instance.ShowLoading();
		m_pArtisan.UpgradeGem(m_pPickGem, m_pFeedGem);
	}
	
	/// <summary>
	/// Items without Info are ignored. The stat rows are not refreshed here, since they depend only
	/// on the picked gem.
	/// </summary>
	public void ActionSelectFeed(JItem item)
	{
		JGem gem = item as JGem;
        if (gem == null)
            return;

        if (gem.Info == null)
            return;

		m_pFeedGem = gem;
		Reload_GemState();
		Reload_Formular();
		Reload_GemDetailView();
	}
	
	/// <summary>
	/// Passes null as the button, because the filter handlers never read their argument.
	/// </summary>
	private void ActionFilter(MOBA.EFilterType eCurrentFilter)
	{
		switch(eCurrentFilter)
		{
		case MOBA.EFilterType.Fire: 
			ActionFilterFireGem(null);
			break;
			
		case MOBA.EFilterType.Ice: 
			ActionFilterIceGem(null);
			break;
			
		case MOBA.EFilterType.Lightning: 
			ActionFilterLightningGem(null);
			break;

		case MOBA.EFilterType.Poison: 
			ActionFilterPoisonGem(null);
			break;
			
		case MOBA.EFilterType.Arcane: 
			ActionFilterArcaneGem(null);
			break;
		}
	}
		
	/// <summary>
	/// Each filter handler records its type, filters the list, then marks its own button Selected
	/// and the other four Enable.
	/// </summary>
	private void ActionFilterFireGem(CButton btn)
	{
		m_eFilterType = MOBA.EFilterType.Fire;
		FilterGem(MOBA.EElemental.Fire);
		
		m_btnFilterFire.SetState(CButton.EButtonState.Selected);
		m_btnFilterIce.SetState(CButton.EButtonState.Enable);
		m_btnFilterLightning.SetState(CButton.EButtonState.Enable);
		m_btnFilterPoison.SetState(CButton.EButtonState.Enable);
		m_btnFilterArcane.SetState(CButton.EButtonState.Enable);
	}

	private void ActionFilterIceGem(CButton btn)
	{
		m_eFilterType = MOBA.EFilterType.Ice;
		FilterGem(MOBA.EElemental.Ice);
		
		m_btnFilterFire.SetState(CButton.EButtonState.Enable);
		m_btnFilterIce.SetState(CButton.EButtonState.Selected);
		m_btnFilterLightning.SetState(CButton.EButtonState.Enable);
		m_btnFilterPoison.SetState(CButton.EButtonState.Enable);
		m_btnFilterArcane.SetState(CButton.EButtonState.Enable);
	}

	private void ActionFilterLightningGem(CButton btn)
	{
		m_eFilterType = MOBA.EFilterType.Lightning;
		FilterGem(MOBA.EElemental.Lightning);
		
		m_btnFilterFire.SetState(CButton.EButtonState.Enable);
		m_btnFilterIce.SetState(CButton.EButtonState.Enable);
		m_btnFilterLightning.SetState(CButton.EButtonState.Selected);
		m_btnFilterPoison.SetState(CButton.EButtonState.Enable);
		m_btnFilterArcane.SetState(CButton.EButtonState.Enable);
	}

	private void ActionFilterPoisonGem(CButton btn)
	{
		m_eFilterType = MOBA.EFilterType.Poison;
		FilterGem(MOBA.EElemental.Poison);
		
		m_btnFilterFire.SetState(CButton.EButtonState.Enable);
		m_btnFilterIce.SetState(CButton.EButtonState.Enable);
		m_btnFilterLightning.SetState(CButton.EButtonState.Enable);
		m_btnFilterPoison.SetState(CButton.EButtonState.Selected);
		m_btnFilterArcane.SetState(CButton.EButtonState.Enable);
	}

	private void ActionFilterArcaneGem(CButton btn)
	{
		m_eFilterType = MOBA.EFilterType.Arcane;
		FilterGem(MOBA.EElemental.Arcane);
		
		m_btnFilterFire.SetState(CButton.EButtonState.Enable);
		m_btnFilterIce.SetState(CButton.EButtonState.Enable);
		m_btnFilterLightning.SetState(CButton.EButtonState.Enable);
		m_btnFilterPoison.SetState(CButton.EButtonState.Enable);
		m_btnFilterArcane.SetState(CButton.EButtonState.Selected);
	}
	
	/// <summary>
	/// When value is false, the panel shows the cannot-upgrade popup and keeps its current state.
	/// When it is true, the picked gem is refreshed and the screen reloaded before the outcome is
	/// read.
	/// </summary>
	public void OnUpgradedGem(bool value)
	{
		CUGUIManager.Instance.HideLoading();
		
		if (!value)
		{
			CDialog0ButtonPopup dialog = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
			dialog.SetContent("You can not upgrade Gem.", false);
			return;
		}
		
		Reset();
		Reload();
		
		// The outcome flag is read from profile → m_Data → GemUpgradeRes in the last flushed
		// response. It chooses between the success and fail popups, and if any key is missing, no
		// outcome popup is shown.
		Dictionary<string, object> dicSource = JAccount.Instance.LastFlushActionResponse.DecodeDataAsDic();

		if (dicSource.ContainsKey("profile"))
		{
			dicSource = dicSource["profile"] as Dictionary<string, object>;

			if (dicSource.ContainsKey("m_Data"))
			{
				dicSource = dicSource["m_Data"] as Dictionary<string, object>;

				if (dicSource.ContainsKey("GemUpgradeRes"))
				{
					bool res = (bool)dicSource["GemUpgradeRes"];
					
					if (res)
					{
						CDialog0ButtonPopup dialog = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
						dialog.SetContent("Upgrade gem success.", true);
					}
					else
					{
						CDialog0ButtonPopup dialog = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup", string.Empty);
						dialog.SetContent("Upgrade gem fail.", false);
					}
				}
			}
		}
	}
}
