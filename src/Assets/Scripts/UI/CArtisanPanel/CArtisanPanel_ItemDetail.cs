/*
 * Drives the item detail view of the artisan panel for one selected gem or recipe. OnInit must run
 * first to find the header, footer and scrolling text objects and wire the buttons; Show then
 * stores the item and calls Reload to fill every part. The item is held as a JItem, and each
 * reload step is an overload pair fed with `as JGem` and `as JRecipe`, so only the overload
 * matching the item's runtime type does any work while the other gets null and returns. Footer
 * buttons lead to the Action methods, which check tablet or bag limits, hide this view, show the
 * tablet and ask the artisan to equip, remove or upgrade.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CArtisanPanel_ItemDetail
{
    /// <summary>
    /// The item being shown, either a JGem or a JRecipe. Only Show sets it; Reload and every Action
    /// method read it, so it stays set after Hide.
    /// </summary>
    JItem 		  m_pSelectedItem;
    CArtisanPanel m_pArtisanPanel;

    /// <summary>
    /// Root of the detail view. Show and Hide toggle it, and every lookup in the OnInit methods
    /// starts from it.
    /// </summary>
    GameObject m_goItemDetailView;

    //Header
    //item
    GameObject m_goGem;
    GameObject m_goRecipe;
    /// <summary>
    /// Created on the first gem header reload and refreshed on later ones, so one widget is reused
    /// for every gem shown. m_pRecipe follows the same rule for recipes.
    /// </summary>
    CGemSmall  m_pGem;
    CRecipeSmall m_pRecipe;
    Text m_txtItemName;

    //Footer
    GameObject m_goGrpBtnE_U;
    /// <summary>
    /// Two footer groups: E_U (equip plus upgrade) is for items not on the tablet, and R_U (remove,
    /// upgrade and the remove price) is for equipped items. Show and ReloadFooter set one of them
    /// active and the other inactive from isEquiped.
    /// </summary>
    GameObject m_goGrpBtnR_U;
    CButton    m_btnEquip;
    CButton    m_btnRemove;
    CButton    m_btnRUpgrade;
    CButton    m_btnEUpgrade;
    CButton    m_btnCancel;

    //Viewport
    CUGUICustomScrollView m_scvItemDetail;
    GameObject  m_goItemDetail;
    Text        m_txtItemDetail;


    #region UI basic Delegate
    public CArtisanPanel_ItemDetail(CArtisanPanel parent)
    {
        m_pArtisanPanel = parent;
    }

    /// <summary>
    /// Finds ItemDetailView under root and builds the viewport, header and footer from it. Every
    /// other method relies on the fields set here, so this must run before Show.
    /// </summary>
    public void OnInit(GameObject root)
    {
        m_goItemDetailView = CGameUtility.FindObject(root, "ItemDetailView");

        OnInit_Viewport();
        OnInit_Header();
        OnInit_Footer();
    }

    void OnInit_Viewport()
    {
        // Registers the detail Text as content of the new scroll view, so the Reposition call in
        // Reload can fit the scroll area to each new description.
        m_scvItemDetail = m_goItemDetailView.AddComponent<CUGUICustomScrollView>();
        
        m_goItemDetail = CGameUtility.FindObject(m_goItemDetailView, "Text");
        m_txtItemDetail = m_goItemDetail.GetComponent<Text>();

        m_scvItemDetail.Add(m_goItemDetail);
        m_scvItemDetail.Reposition();
    }

    void OnInit_Header()
    {
        GameObject goHeader = CGameUtility.FindObject(m_goItemDetailView, "Header");
        
        //Close
        GameObject goButtonCancel = CGameUtility.FindObject(goHeader, "btnCancel");
        // The header's cancel button closes this view and returns to the tablet through
        // ActionCancelItemDetail.
        m_btnCancel = new CButton(goButtonCancel, "AIDV_btnCancel");
        m_btnCancel.AddListener();
        m_btnCancel.OnSelect += ActionCancelItemDetail;

        //item
        GameObject goTitle = CGameUtility.FindObject(goHeader, "Title");

        m_goGem = CGameUtility.FindObject(goTitle, "GemSmall");
        m_goRecipe = CGameUtility.FindObject(goTitle, "RecipeSmall");

        GameObject goText = CGameUtility.FindObject(goTitle, "NameOfItem");
        m_txtItemName = goText.GetComponent<Text>();
    }

    void OnInit_Footer()
    {
        GameObject goFooter = CGameUtility.FindObject(m_goItemDetailView, "Footer");
        m_goGrpBtnE_U = CGameUtility.FindObject(goFooter, "ArtisanGroupAbilityButtonsE_U");
        m_goGrpBtnR_U = CGameUtility.FindObject(goFooter, "ArtisanGroupAbilityButtonsR_U");
        //Equip
        GameObject goButtonEquip = CGameUtility.FindObject(m_goGrpBtnE_U, "btnEquip");
        m_btnEquip = new CButton(goButtonEquip, "AIDV_btnEquip");
        m_btnEquip.AddListener();
        m_btnEquip.OnSelect += ActionEquipItem;
        //Upgrade
        GameObject goButtonEUpgrade = CGameUtility.FindObject(m_goGrpBtnE_U, "btnUpgrade");
        m_btnEUpgrade = new CButton(goButtonEUpgrade, "AIDV_btnEUpgrade");
        m_btnEUpgrade.AddListener();
        // Both upgrade buttons share ActionOpenUpgrade. ReloadFooter enables them for gems and
        // disables them for recipes.
        m_btnEUpgrade.OnSelect += ActionOpenUpgrade;
        //Remove
        GameObject goButtonRemove = CGameUtility.FindObject(m_goGrpBtnR_U, "btnRemove");
        m_btnRemove = new CButton(goButtonRemove, "AIDV_btnRemove");
        m_btnRemove.AddListener();
        m_btnRemove.OnSelect += ActionRemoveItem;
        //Upgrade
        GameObject goButtonRUpgrade = CGameUtility.FindObject(m_goGrpBtnR_U, "btnUpgrade");
        m_btnRUpgrade = new CButton(goButtonRUpgrade, "AIDV_btnRUpgrade");
        m_btnRUpgrade.AddListener();
        m_btnRUpgrade.OnSelect += ActionOpenUpgrade;
    }

    /// <summary>
    /// Does nothing until an item with Info is selected. Each pair of calls passes the item cast to
    /// JGem and to JRecipe; the failed cast yields null, so that overload returns at once. The
    /// order is viewport text, header, price, button groups, and last Reposition, so the scroll
    /// view fits the text the viewport step wrote.
    /// </summary>
    void Reload()
    {
		if (m_pSelectedItem == null)
			return;
		
		if(m_pSelectedItem.Info == null)
			return;
		
		ReloadViewPort(m_pSelectedItem as JGem);
		ReloadViewPort(m_pSelectedItem as JRecipe);
		
		ReloadHeader(m_pSelectedItem as JGem);
		ReloadHeader(m_pSelectedItem as JRecipe);
		
		ReloadFooter_Price(m_pSelectedItem as JGem);
		ReloadFooter_Price(m_pSelectedItem as JRecipe);

		ReloadFooter(m_pSelectedItem as JGem);
		ReloadFooter(m_pSelectedItem as JRecipe);

        m_scvItemDetail.Reposition();
    }

    void ReloadHeader(JGem gem)
    {
		if (gem == null)
			return;
		
		m_goGem.SetActive(true);
		m_goRecipe.SetActive(false);
		
		// Created lazily the first time a gem is shown, then reused with Refresh for every gem
		// after that.
		if(m_pGem == null)
		{
			m_pGem = new CGemSmall(m_goGem, gem);
		}
		else
		{
			m_pGem.Refresh(m_goGem, gem);
		}
		
        m_txtItemName.text = gem.Info.Name;
    }
    
    void ReloadHeader(JRecipe rcp)
    {
		if (rcp == null)
			return;
		
		m_goGem.SetActive(false);
		m_goRecipe.SetActive(true);
		
		if(m_pRecipe == null)
		{
			m_pRecipe = new CRecipeSmall(m_goRecipe, rcp);
		}
		else
		{
			m_pRecipe.Refresh(m_goRecipe, rcp);
		}
		
        m_txtItemName.text = rcp.Info.Name;
    }
    
    void ReloadFooter_Price(JGem gem)
    {
        if(gem == null)
            return;

        // The remove price sits inside the R_U group, so it is visible only for equipped items. It
        // is looked up again on each reload rather than cached.
        GameObject goPrice = CGameUtility.FindObject(m_goGrpBtnR_U, "Price");
        Text       txtPrice = CGameUtility.FindObject(goPrice, "txtPrice").GetComponent<Text>();
        Image       imgPrice = CGameUtility.FindObject(goPrice, "imgPrice").GetComponent<Image>();
        
        // The price and currency come from the gem level-up table, keyed by gem level; a level
        // with no entry makes the dictionary indexer throw. The currency string picks the icon:
        // for example, currency X loads the avatar "ava_X".
        float price = JGemLevelUp.Instance.GemLevelUpDictionary()[gem.Level].RemovePrice;
        string currency = JGemLevelUp.Instance.GemLevelUpDictionary()[gem.Level].RemoveCurrency;
        txtPrice.text = price.ToString();
        imgPrice.sprite = CUGUIAssetManager.LoadAvatar("ava_" + currency);
    }
    
    void ReloadFooter_Price(JRecipe rcp)
    {
		if (rcp == null)
			return;
		
		GameObject goPrice = CGameUtility.FindObject(m_goGrpBtnR_U, "Price");
		Text       txtPrice = CGameUtility.FindObject(goPrice, "txtPrice").GetComponent<Text>();
		Image       imgPrice = CGameUtility.FindObject(goPrice, "imgPrice").GetComponent<Image>();

        // Works like the gem overload, except the row is keyed by the recipe's Offset instead of a
        // level.
        float price = JRecipeInfo.Instance.RecipeOffsetDictionary()[rcp.Offset].RemovePrice;
        string currency = JRecipeInfo.Instance.RecipeOffsetDictionary()[rcp.Offset].RemoveCurrency;
        txtPrice.text = price.ToString();
        imgPrice.sprite = CUGUIAssetManager.LoadAvatar("ava_" + currency);
    }
    
    /// <summary>
    /// Equipped gems get the Remove and upgrade group; others get the Equip and upgrade group. Both
    /// upgrade buttons are enabled for gems, whereas the recipe overload disables them.
    /// </summary>
    void ReloadFooter(JGem gem)
    {
		if (gem == null)
			return;
		
		bool isEquiped = gem.isEquiped;
		m_goGrpBtnE_U.SetActive(!isEquiped);
		m_goGrpBtnR_U.SetActive(isEquiped);

        m_btnEUpgrade.SetState(CButton.EButtonState.Enable);
        m_btnRUpgrade.SetState(CButton.EButtonState.Enable);
    }
    
    void ReloadFooter(JRecipe rcp)
    {
		if (rcp == null)
			return;
		
		bool isEquiped = rcp.isEquiped;
		m_goGrpBtnE_U.SetActive(!isEquiped);
		m_goGrpBtnR_U.SetActive(isEquiped);

        m_btnEUpgrade.SetState(CButton.EButtonState.Disable);
        m_btnRUpgrade.SetState(CButton.EButtonState.Disable);
    }
    
    void ReloadViewPort(JGem gem)
    {
        if(gem == null)
			return;

        String description = gem.Description;
        ReloadListGemDetailAbility(gem, description);
    }

    /// <summary>
    /// Checks the four conditions a recipe sets against the current artisan character: hero match,
    /// gems on the tablet, grade at least the recipe's, and star at least the recipe's. Each
    /// condition's localized text goes on its own line, wrapped in the dim color tag when that
    /// condition is not met; the ability list is then appended after it.
    /// </summary>
    void ReloadViewPort(JRecipe rcp)
    {
		if (rcp == null)
			return;

		string description = string.Empty;
		
        JCharacter character = CArtisan.Instance.Character;
        string[] listGemID = character.GemTabletData.ListGemID;

        bool characterCorrect = rcp.IsContainHero(character._ID);
        bool gemCorrect = rcp.GemsCorrect(listGemID);
        bool gradeCorrect = character.Grade >= rcp.Grade;
        bool starCorrect = character.Star >= rcp.Star;

        // WillActive is rebuilt from scratch as the AND of all four checks, and ActionEquipItem
        // reads it to warn before equipping. For example, matching hero and gems but character
        // grade 2 against recipe grade 3 gives false.
        rcp.WillActive = characterCorrect;
        rcp.WillActive = rcp.WillActive && gemCorrect;
        rcp.WillActive = rcp.WillActive && gradeCorrect;
        rcp.WillActive = rcp.WillActive && starCorrect;

        if(characterCorrect)
        {
            description = description + CLanguageManager.LoadKey(rcp.CharacterDescription) + "\n";
        }
        else
        {
            description = description + "<color=#7A7A7AFF>" + CLanguageManager.LoadKey(rcp.CharacterDescription) + "\n</color>";
        }

        if(gemCorrect)
        {
            description = description + CLanguageManager.LoadKey(rcp.GemsDescription) + "\n";
        }
        else
        {
            description = description + "<color=#7A7A7AFF>" + CLanguageManager.LoadKey(rcp.GemsDescription) + "\n</color>";
        }

        if(gradeCorrect)
        {
            description = description + CLanguageManager.LoadKey(rcp.GradeDescription) + "\n";
        }
        else
        {
            description = description + "<color=#7A7A7AFF>" + CLanguageManager.LoadKey(rcp.GradeDescription) + "\n</color>";
        }

        if(starCorrect)
        {
            description = description + CLanguageManager.LoadKey(rcp.StarDescription) + "\n";
        }
        else
        {
            description = description + "<color=#7A7A7AFF>" + CLanguageManager.LoadKey(rcp.StarDescription) + "\n</color>";
        }
        ReloadListRecipeDetailAbility(rcp, description);
    }

    /// <summary>
    /// Writes the incoming text first so the description still shows when there is no character,
    /// then appends one line per listed ability and writes the text again.
    /// </summary>
    void ReloadListGemDetailAbility(JGem gem, string description)
    {
        CAbility ability = null;
        m_txtItemDetail.text = description;
        
        if(CArtisan.Instance.Character == null)
            return;
        
        if(gem == null)
			return;
        
        UInt32[] gemAbility = gem.Abilities;
        UInt16[] gemAbilityOffset = gem.AbilityOffsets;
        
        for (int i = 0; i < gemAbility.Length; i++)
        {
            if (gemAbility[i] < 0)
                continue;
            
            // Abilities with offset 0 are not listed.
            if(gemAbilityOffset[i] <= 0)
				continue;
            
            // The fifth ability (index 4) is hidden entirely below gem level 12: a level 11 gem
            // never lists it, while a level 12 gem does.
            if (i == 4 && gem.Level < 12)
                continue;
            
            JSkillInfo skill = CDataManager.Instance.GetSkillInfo(gemAbility[i].ToString());

            // An ability whose unlock level in JGem.UNLOCK_ABILITY is above the gem's level is
            // still listed, but wrapped in the dim color tag.
            bool isActive = gem.Level >= (int)JGem.UNLOCK_ABILITY[i] ? true : false;
            // The ability level is gem level plus offset minus one, floored at 0. For example, a
            // level 5 gem with offset 2 gives ability level 6.
            UInt16 abilityLevel = (UInt16)Mathf.Max(0, (gem.Level + gemAbilityOffset[i] - 1));

            ability = new CAbility(CArtisan.Instance.Character, gemAbility[i], abilityLevel);
            
            if (isActive)
            {
                description += ability.Description + "\n";
            }
            else
            {
                description += "<color=#7A7A7AFF>" + ability.Description + "\n</color>";
            }
        }
        
        m_txtItemDetail.text = description;
    }

    /// <summary>
    /// Same flow as the gem version, except each listed recipe ability is set apart by three line
    /// breaks. Its level is recipe level plus offset minus one: level 1 with offset 1 gives level
    /// 1.
    /// </summary>
    void ReloadListRecipeDetailAbility(JRecipe rcp, String description)
    {
        CAbility ability = null;
        m_txtItemDetail.text = description;
        
        if(CArtisan.Instance.Character == null)
            return;
        
        if(rcp == null)
			return;
        
        List<UInt32> rcpAbility = rcp.Abilities;
        List<UInt16> rcpAbilityOffset = rcp.AbilityOffsets;
        
        for (int i = 0; i < rcpAbility.Count; i++)
        {
            if (rcpAbility[i] < 0)
                continue;

            if(rcpAbilityOffset[i] <= 0)
				continue;
            
            JSkillInfo skill = CDataManager.Instance.GetSkillInfo(rcpAbility[i].ToString());

            bool isActive = true;
            UInt16 abilityLevel = (UInt16)Mathf.Max(0, (rcp.Level + rcpAbilityOffset[i] - 1));

            ability = new CAbility(CArtisan.Instance.Character, rcpAbility[i], abilityLevel);
            
            if (isActive)
            {
                description += "\n\n\n" + ability.Description + "\n";
            }
            else
            {
                description += "<color=#7A7A7AFF>" + ability.Description + "\n</color>";
            }
        }
        
        m_txtItemDetail.text = description;
    }
    #endregion
    
    #region Public UI
    /// <summary>
    /// Sets the button groups, shows the view and stores the gem, then reloads; Reload reads only
    /// m_pSelectedItem. A null gem leaves both the view and the current selection unchanged.
    /// </summary>
    public void Show( JGem gem)
    {
		if (gem == null)
			return;
		
        m_goGrpBtnE_U.SetActive(!gem.isEquiped);
        m_goGrpBtnR_U.SetActive(gem.isEquiped);
        m_goItemDetailView.SetActive(true);
        m_pSelectedItem = gem;

        Reload();
    }
    
    public void Show( JRecipe rcp)
    {
		if (rcp == null)
			return;
		
        m_goGrpBtnE_U.SetActive(!rcp.isEquiped);
        m_goGrpBtnR_U.SetActive(rcp.isEquiped);
        m_goItemDetailView.SetActive(true);
        m_pSelectedItem = rcp;
        
        Reload();
    }
    
    /// <summary>
    /// Only deactivates the view. The selected item stays set, and the tablet is not shown from
    /// here.
    /// </summary>
    public void Hide()
    {
        if(m_goItemDetailView != null)
        {
            m_goItemDetailView.SetActive(false);
        }
    }
    #endregion
    
    #region Condition methods before equipping
    /// <summary>
    /// Returns the tablet slot the gem would go into, or a negative value when there is none.
    /// Returning -1 for a null item is what lets ActionEquipItem skip the gem path when a recipe is
    /// selected. A negative slot from the tablet also hides the loading indicator and shows a
    /// "Tablet is full" dialog.
    /// </summary>
    int CanEquipGem(JGem gem)
    {
        if (gem == null)
            return -1;
        
        int slotID = CArtisan.Instance.Character.GemTabletData.CalculateSlotToEquipGem();
        if (slotID < 0)
        {
            CUGUIManager.Instance.HideLoading();
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent("WARNING", "Tablet is full.", "Cancel");
            return slotID;
        }

        return slotID;
    }
    
    /// <summary>
    /// The tablet stores its recipe as a single RecipeID, and any non-empty ID counts as full,
    /// which triggers the warning dialog. Returns false for null, so gem selections skip the recipe
    /// path.
    /// </summary>
    bool CanEquipRecipe(JRecipe rcp)
    {
        if (rcp == null)
            return false;
        
        String recipeID = CArtisan.Instance.Character.GemTabletData.RecipeID;
        if (recipeID.Length > 0)
        {
            CUGUIManager.Instance.HideLoading();
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent("WARNING", "Tablet is full.", "Cancel");
            return false;
        }
        return true;
    }
    #endregion

    #region Condition methods before removing
    bool CanRemoveGem(JGem gem)
    {
        if (gem == null)
            return false;

        // Removal is refused with a warning when the bag's gem count is already at or above
        // MaxGemContain. CanRemoveRecipe applies the same rule to recipe counts.
        if (CArtisan.Instance.GemCount >= CArtisan.Instance.MaxGemContain)
        {
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent("WARNING", "Your bag is full slot for gem.", "Cancel");
            return false;
        }
        return true;
    }

    bool CanRemoveRecipe(JRecipe rcp)
    {
        if (rcp == null)
            return false;

        if (CArtisan.Instance.RecipeCount >= CArtisan.Instance.MaxRecipeContain)
        {
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent("WARNING", "Your bag is full slot for recipe.", "Cancel");
            return false;
        }
        return true;
    }
    #endregion

    #region ACTION

    /// <summary>
    /// Closes the detail view and returns to the tablet view.
    /// </summary>
    void ActionCancelItemDetail(CButton btn)
    {
        Hide();
        m_pArtisanPanel.TabletView.Show();
    }

    /// <summary>
    /// Tries the gem path, then the recipe path; the null checks in CanEquipGem and CanEquipRecipe
    /// let only the path matching the selected item's type proceed. For a gem, the view switches to
    /// the tablet before the equip request, and that slot's animator plays Loading. For a recipe
    /// that will not be active, a two-button dialog asks first: No hides loading, and Yes runs
    /// ActionEquipRecipe.
    /// </summary>
    void ActionEquipItem(CButton btn)
    {
        if (m_pSelectedItem == null)
            return;

		int gemSlotAvaiable = CanEquipGem(m_pSelectedItem as JGem);
        if (gemSlotAvaiable >= 0)
        {
            Hide();
            m_pArtisanPanel.TabletView.Show();
            
            CUGUIManager.Instance.ShowLoading();
            m_pArtisanPanel.Artisan.EquipGem(m_pSelectedItem as JGem, gemSlotAvaiable);
            m_pArtisanPanel.TabletView.AnimatorSlot[gemSlotAvaiable].Play("Loading");
        }

        if (CanEquipRecipe(m_pSelectedItem as JRecipe))
        {
            if (!(m_pSelectedItem as JRecipe).WillActive)
            {
                CDialog2ButtonsPopup dialog = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog2ButtonsPopup", string.Empty);
                dialog.SetContent("WARNING", "Recipe will be not active. Do you want to equip?", "No", "Yes");
                dialog.SetAction(CUGUIManager.Instance.HideLoading, ActionEquipRecipe);
            }
            else
            {
                ActionEquipRecipe();
            }
        }
    }

    /// <summary>
    /// Reached either directly or from the dialog's Yes, so it checks CanEquipRecipe again before
    /// sending. Animator index 5 is the tablet's recipe slot S6.
    /// </summary>
    void ActionEquipRecipe()
    {
		if (m_pSelectedItem == null)
			return;

		Hide();
		m_pArtisanPanel.TabletView.Show();

		if (CanEquipRecipe(m_pSelectedItem as JRecipe))
        {
            CUGUIManager.Instance.ShowLoading();
            m_pArtisanPanel.Artisan.EquipRecipe(m_pSelectedItem as JRecipe);
            m_pArtisanPanel.TabletView.AnimatorSlot[5].Play("Loading");
        }
    }

    /// <summary>
    /// Removes the Gem or Recipe from the Tablet.
    /// </summary>
    /// <param name="btn">Button.</param>
    void ActionRemoveItem(CButton btn)
    {
        // Only the Can check matching the item's type can pass. Afterwards the view always returns
        // to the tablet, even when a full-bag dialog refused the removal.
        if (m_pSelectedItem == null)
            return;

        if (CanRemoveGem(m_pSelectedItem as JGem))
        {
            CUGUIManager.Instance.ShowLoading();
            m_pArtisanPanel.Artisan.RemoveGem(m_pSelectedItem as JGem);
        }

        if (CanRemoveRecipe(m_pSelectedItem as JRecipe))
        {
            CUGUIManager.Instance.ShowLoading();
            m_pArtisanPanel.Artisan.RemoveRecipe(m_pSelectedItem as JRecipe);
        }

        Hide();
        m_pArtisanPanel.TabletView.Show();
    }

    void ActionOpenUpgrade(CButton btn)
    {
        if (m_pSelectedItem == null)
            return;
        // Passes the selected item's ID through CUserCache before opening UpgradeGemPanel.
        CUserCache.SetArtisanGemUpgrade(m_pSelectedItem._ID);
        CUGUIManager.Instance.ShowPanelOfScene("UpgradeGemPanel", true);
    }
    #endregion
}
