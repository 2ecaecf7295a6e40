/*
 * Builds the artisan panel's item list: the user's gems and recipe tablets become pooled small
 * views, grouped by item type and shown in a scrolling grid. The grid is filtered either by gem
 * element or by the artisan's character. OnInit must run first, because it finds the view objects
 * and creates the scroll view, the grid and the filter buttons that Reload and the filters rely
 * on. Reload rebuilds both catalogs from the user profile, replays the stored filter and refreshes
 * the selection highlight. Picking an item stores it and hands it to the parent panel's detail
 * view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MOBA;

public class CArtisanPanel_Item
{
    #region Class member
    /// <summary>
    /// Set only by ActionSelectItem; ReloadItemState compares each view's Item against it by
    /// reference to decide which view is drawn Selected.
    /// </summary>
    private JItem m_pSelectedItem;
    private CArtisanPanel m_pArtisanPanel;

    private GameObject m_goItemView;
    private GameObject m_goListItem;

    private CUGUICustomScrollView m_scvItem;
    private CUGUICustomGridView m_grvItem;

    private GameObject m_goGemContain;
    private GameObject m_goRecipeContain;
    private GameObject m_goNotification;

    private GameObject m_goBtnRecipe;
    private GameObject m_goBtnGemFire;
    private GameObject m_goBtnGemIce;
    private GameObject m_goBtnGemLightning;
    private GameObject m_goBtnGemPoison;
    private GameObject m_goBtnGemArcane;

    private CButton m_btnRecipe;
    private CButton m_btnGemFire;
    private CButton m_btnGemIce;
    private CButton m_btnGemLightning;
    private CButton m_btnGemPoison;
    private CButton m_btnGemArcane;
    private CButton m_btnNotification;
    #endregion

    #region Dictionary member
    /// <summary>
    /// Only the gem and tablet keys are ever filled, by ReloadItem. ReloadItemState and both
    /// filters index those keys directly, so Reload must have run before any of them.
    /// </summary>
    private Dictionary<EItemType, CCatalog<CItemSmall>> m_pItemCollection;
    #endregion

    /// <summary>
    /// Last filter chosen. Reload replays it through ActionFilter so the list keeps the same filter
    /// after a rebuild.
    /// </summary>
    EFilterType m_eFilterType;

    /// <summary>
    /// Stores the parent and an empty catalog map only; no scene lookups happen until OnInit.
    /// </summary>
    public CArtisanPanel_Item(CArtisanPanel parent) : base()
    {
        m_pArtisanPanel = parent;
        m_pItemCollection = new Dictionary<EItemType, CCatalog<CItemSmall>>();
    }

    /// <summary>
    /// ItemView is found first because the viewport, header and filter setup all search beneath it.
    /// </summary>
    public void OnInit(GameObject root)
    {
        
        m_goItemView = CGameUtility.FindObject(root, "ItemView");

        OnInit_Viewport();
        OnInit_Header();
        OnInit_Filter();
    }
    public void OnEnter() {
    }
    /// <summary>
    /// The grid is repositioned before the scroll view that holds it. Before OnInit both fields are
    /// null, so the call does nothing.
    /// </summary>
    public void OnUpdateUGUI(float dt)
    {
        if (m_grvItem != null)
            m_grvItem.Reposition();

        if (m_scvItem != null)
            m_scvItem.Reposition();
    }

    /// <summary>
    /// The scroll view component goes on ItemView itself. The grid lives on a pooled
    /// "ArtisanListItem" object that becomes the scroll view's single content entry.
    /// </summary>
    private void OnInit_Viewport()
    {
        m_scvItem = m_goItemView.AddComponent<CUGUICustomScrollView>();
        m_goListItem = CPoolerManager.Instance.UseUGUI("ArtisanListItem");
        m_grvItem = m_goListItem.AddComponent<CUGUICustomGridView>();

        m_scvItem.Add(m_goListItem);
        m_scvItem.Reposition();
        m_scvItem.BackToTop();
    }

    private void OnInit_Header()
    {
        GameObject header = null;

        header = CGameUtility.FindObject(m_goItemView, "Header");
        m_goGemContain = CGameUtility.FindObject(header, "GemContain");
        m_goRecipeContain = CGameUtility.FindObject(header, "RecipeContain");

        // The Notifull object serves two roles: ReloadItem shows or hides it as the full
        // indicator, and as a button it opens the full-storage popup.
        m_goNotification = CGameUtility.FindObject(header, "Notifull");
        m_btnNotification = new CButton(m_goNotification, "AIV_btnNotification");
        m_btnNotification.AddListener();
        m_btnNotification.OnSelect += ActionShowNotificationPopup;
    }
    /// <summary>
    /// Each of the six filter buttons is found by child name under Filter, wrapped in a CButton,
    /// and bound to the matching filter action.
    /// </summary>
    private void OnInit_Filter()
    {
        GameObject filter = null;

        filter = CGameUtility.FindObject(m_goItemView, "Filter");

        m_goBtnRecipe = CGameUtility.FindObject(filter, "Recipe");
        m_btnRecipe = new CButton(m_goBtnRecipe, "AIV_btnRecipe");
        m_btnRecipe.AddListener();
        m_btnRecipe.OnSelect += ActionFilterRecipe;

        m_goBtnGemFire = CGameUtility.FindObject(filter, "Fire");
        m_btnGemFire = new CButton(m_goBtnGemFire, "AIV_btnFire");
        m_btnGemFire.AddListener();
        m_btnGemFire.OnSelect += ActionFilterFireGem;

        m_goBtnGemIce = CGameUtility.FindObject(filter, "Ice");
        m_btnGemIce = new CButton(m_goBtnGemIce, "AIV_btnIce");
        m_btnGemIce.AddListener();
        m_btnGemIce.OnSelect += ActionFilterIceGem;

        m_goBtnGemLightning = CGameUtility.FindObject(filter, "Lightning");
        m_btnGemLightning = new CButton(m_goBtnGemLightning, "AIV_btnLightning");
        m_btnGemLightning.AddListener();
        m_btnGemLightning.OnSelect += ActionFilterLightningGem;

        m_goBtnGemPoison= CGameUtility.FindObject(filter, "Poison");
        m_btnGemPoison = new CButton(m_goBtnGemPoison, "AIV_btnPoison");
        m_btnGemPoison.AddListener();
        m_btnGemPoison.OnSelect += ActionFilterPoisonGem;

        m_goBtnGemArcane = CGameUtility.FindObject(filter, "Arcane");
        m_btnGemArcane = new CButton(m_goBtnGemArcane, "AIV_btnArcane");
        m_btnGemArcane.AddListener();
        m_btnGemArcane.OnSelect += ActionFilterArcaneGem;
    }

    private void OnInit_IView_Footer() {
    }

    public void Reload() 
    {
        // Replaces the parent's picked item with the profile's current copy, looked up by ID, so
        // the parent does not keep stale data after a rebuild.
        if (m_pArtisanPanel.PickItem != null)
            m_pArtisanPanel.PickItem = JUserProfile.Instance.GetItem(m_pArtisanPanel.PickItem._ID);

        m_goItemView.SetActive(true);

        // The grid is emptied before the catalogs are cleared so that no roots of the old views
        // remain laid out in it.
        m_grvItem.RemoveAll();
        m_pItemCollection.Clear();

        // Gems are loaded before tablets, and both calls set the notification's visibility, so the
        // indicator ends up reflecting only the recipe count.
        ReloadItem(EItemType.gem);
        ReloadItem(EItemType.tablet);

        // The filter runs before ReloadItemState; it fills the grid and sets the button states,
        // and the highlight pass then marks the selected view.
        ActionFilter(m_eFilterType);
        ReloadItemState();
    }

    public void Show()
    {

    }

    public void Hide()
    {

    }

    /// <summary>
    /// Fetches the profile's items of the given type, sorts them, and then prepares the catalog
    /// entry: it is created if missing or null and cleared otherwise. A view is created only for an
    /// item that casts to the expected class, has Quantity above zero and is not equipped. Each
    /// view's OnSelectItem is routed to ActionSelectItem, and the header count text is updated at
    /// the end.
    /// </summary>
    private void ReloadItem(EItemType catalog)
    {
        GameObject goSmall = null;
        CItemSmall item = null;
        List<JItem> lsItem = new List<JItem>();

        JUserProfile.Instance.FilterItemByType(lsItem, catalog);
        
        // Both sorts run whatever the catalog type. Each sort moves items it cannot cast to the
        // end of the list in their existing order, so the other sort's ordering survives.
        SortGem(lsItem);
        SortRecipe(lsItem);

        if (m_pItemCollection.ContainsKey(catalog) == false)
            m_pItemCollection[catalog] = new CCatalog<CItemSmall>();
        else if (m_pItemCollection[catalog] == null)
            m_pItemCollection[catalog] = new CCatalog<CItemSmall>();
        else
            m_pItemCollection[catalog].Clear();

        for (int i = 0; i < lsItem.Count; i++)
        {
            if (catalog == EItemType.gem)
            {
                JGem jGem = lsItem[i] as JGem;

                if (jGem == null)
                    continue;

                if (jGem.Quantity <= 0)
                    continue;

                if (jGem.isEquiped == true)
                    continue;

                // A pooled GemSmall object is taken for each qualifying gem; the catalog keeps the
                // wrapper, which exposes the object as Root.
                goSmall = CPoolerManager.Instance.UseUGUI("GemSmall");

                item = new CGemSmall(goSmall, jGem);
                item.AddListener();
                item.OnSelectItem += ActionSelectItem;

                m_pItemCollection[catalog].Add(item);
            }
            else if (catalog == EItemType.tablet)
            {
                JRecipe jRecipe = lsItem[i] as JRecipe;

                if (jRecipe == null)
                    continue;

                if (jRecipe.Quantity <= 0)
                    continue;

                if (jRecipe.isEquiped == true)
                    continue;

                goSmall = CPoolerManager.Instance.UseUGUI("RecipeSmall");

                item = new CRecipeSmall(goSmall, jRecipe);
                item.AddListener();
                item.OnSelectItem += ActionSelectItem;

                m_pItemCollection[catalog].Add(item);
            }
        }

        if (catalog == EItemType.gem)
        {
            Text textGem = m_goGemContain.GetComponent<Text>();
            // Full means the count has reached or passed the maximum. For example, 30 of 30 shows
            // the 30 in red through a rich-text color tag and shows the notification.
            bool bIsFull = CArtisan.Instance.GemCount >= CArtisan.Instance.MaxGemContain;

            m_goNotification.SetActive(bIsFull);

            if(bIsFull == true)
                textGem.text = "Gem: <color=#CD322D>" + CArtisan.Instance.GemCount + "</color>/" + CArtisan.Instance.MaxGemContain;
            else
                textGem.text = "Gem: " + CArtisan.Instance.GemCount + "/" + CArtisan.Instance.MaxGemContain;
        }
        else if (catalog == EItemType.tablet)
        {
            Text textGem = m_goRecipeContain.GetComponent<Text>();
            // Same rule as for gems, applied to the recipe count and its own maximum.
            bool bIsFull = CArtisan.Instance.RecipeCount >= CArtisan.Instance.MaxRecipeContain;

            m_goNotification.SetActive(bIsFull);

            if (bIsFull == true)
                textGem.text = "Recipe: <color=#CD322D>" + CArtisan.Instance.RecipeCount + "</color>/" + CArtisan.Instance.MaxRecipeContain;
            else
                textGem.text = "Recipe: " + CArtisan.Instance.RecipeCount + "/" + CArtisan.Instance.MaxRecipeContain;
        }
    }

    /// <summary>
    /// Marks every view in both catalogs, hidden ones included, as Selected or Enable. Exactly
    /// those views whose Item is the same reference as the stored selection become Selected.
    /// </summary>
    public void ReloadItemState()
    {
        CCatalog<CItemSmall> dic = null;

        dic = m_pItemCollection[EItemType.gem];

        for (int i = 0; i < dic.Count; i++)
        {
            if (dic[i].Item == m_pSelectedItem)
                dic[i].SetState(CItemSmall.EButtonState.Selected);
            else
                dic[i].SetState(CItemSmall.EButtonState.Enable);
        }

        dic = m_pItemCollection[EItemType.tablet];

        for (int i = 0; i < dic.Count; i++)
        {
            if (dic[i].Item == m_pSelectedItem)
                dic[i].SetState(CItemSmall.EButtonState.Selected);
            else
                dic[i].SetState(CItemSmall.EButtonState.Enable);
        }
    }

    /// <summary>
    /// Orders gems by level, then by rarity within a level, using the bucket key Level*100+Rare.
    /// For example, Level 1 Rare 99 gives 199 and Level 2 Rare 3 gives 203, so the first comes
    /// first. The walk visits only keys 0 to 9999, so a gem whose key falls outside that range is
    /// left out of the rebuilt list. Gems that share a key keep their input order.
    /// </summary>
    private void SortGem(List<JItem> lsGem)
    {
        int nMaxLevel = 100;
        int nMaxRare = 100;

        List<JItem> lsStep = new List<JItem>();
        Dictionary<int, List<JItem>> dicSortGem = new Dictionary<int, List<JItem>>();

        for (int i = 0; i < lsGem.Count; i++)
        {
            JGem jGem = lsGem[i] as JGem;

            if (jGem == null)
                lsStep.Add(lsGem[i]);
            else
            {
                int idx = (jGem.Level * 100) + jGem.Rare;

                if (dicSortGem.ContainsKey(idx) == false)
                    dicSortGem.Add(idx, new List<JItem>());

                dicSortGem[idx].Add(jGem);
            }
        }

        // The list is cleared and refilled in place, so the caller's reference sees the sorted
        // order.
        lsGem.Clear();

        for (int i = 0; i < nMaxLevel; i++)
        {
            for (int j = 0; j < nMaxRare; j++)
            {
                int idx = (i * 100) + j;

                if (dicSortGem.ContainsKey(idx) == false)
                    continue;

                lsGem.AddRange(dicSortGem[idx].ToArray());
            }
        }

        // Items that are not gems are appended last, in their original order.
        lsGem.AddRange(lsStep.ToArray());

        dicSortGem.Clear();
        lsStep.Clear();
    }

    /// <summary>
    /// Orders recipes by Offset ascending, with one bucket per offset. Only offsets 0 to 99 are
    /// visited, so a recipe with any other offset is left out of the list. Items that are not
    /// recipes are appended last.
    /// </summary>
    private void SortRecipe(List<JItem> lsRecipe)
    {
        int nMaxOffset = 100;

        List<JItem> lsStep = new List<JItem>();
        Dictionary<int, List<JItem>> dicSortRecipe = new Dictionary<int, List<JItem>>();

        for (int i = 0; i < lsRecipe.Count; i++)
        {
            JRecipe jRecipe = lsRecipe[i] as JRecipe;

            if (jRecipe == null)
                lsStep.Add(lsRecipe[i]);
            else
            {
                int idx = (jRecipe.Offset);

                if (dicSortRecipe.ContainsKey(idx) == false)
                    dicSortRecipe.Add(idx, new List<JItem>());

                dicSortRecipe[idx].Add(jRecipe);
            }
        }

        lsRecipe.Clear();
        for (int i = 0; i < nMaxOffset; i++)
        {
            int idx = i;

            if (dicSortRecipe.ContainsKey(idx) == false)
                continue;

            lsRecipe.AddRange(dicSortRecipe[idx].ToArray());
        }

        lsRecipe.AddRange(lsStep.ToArray());

        dicSortRecipe.Clear();
        lsStep.Clear();
    }

    /// <summary>
    /// Empties the grid and hides every gem view. It then re-adds and shows only the views whose
    /// element matches and whose gem is not equipped, so the grid holds exactly the visible views.
    /// </summary>
    private void FilterGem(EElemental type)
    {
        m_grvItem.RemoveAll();

        JGem gem = null;

        CCatalog<CItemSmall> dic = m_pItemCollection[EItemType.gem];

        for (int i = 0; i < dic.Count; i++)
        {
            dic[i].Root.SetActive(false);
            gem = dic[i].Item as JGem;

            if (gem.eElemental != type)
                continue;

            if (gem.isEquiped == true)
                continue;

            m_grvItem.Add(dic[i].Root);
            dic[i].Root.SetActive(true);
        }
    }

    /// <summary>
    /// A null hero returns before the grid is cleared, so the previous contents stay on screen.
    /// </summary>
    private void FilterRecipe(JCharacter hero)
    {
        if (hero == null)
            return;

        m_grvItem.RemoveAll();

        JRecipe recip = null;

        CCatalog<CItemSmall> dic = m_pItemCollection[EItemType.tablet];

        for (int i = 0; i < dic.Count; i++)
        {
            dic[i].Root.SetActive(false);
            recip = dic[i].Item as JRecipe;

            // A recipe is listed only if it contains the given hero's ID.
            if (recip.IsContainHero(hero._ID) == false)
                continue;

            if (recip.isEquiped == true)
                continue;

            m_grvItem.Add(dic[i].Root);
            dic[i].Root.SetActive(true);
        }
    }

    /// <summary>
    /// Ignores an item that is null or has no Info, because the type check below needs Info.
    /// </summary>
    public void ActionSelectItem(JItem item)
    {
        if (item == null)
            return;
        if (item.Info == null)
            return;

        m_pSelectedItem = item;

        // The tablet view is hidden before the detail view is shown for the picked item.
        m_pArtisanPanel.TabletView.Hide();

        if (item.Info.Type == EItemType.gem)
            m_pArtisanPanel.ItemDetailView.Show(item as JGem);
        else if (item.Info.Type == EItemType.tablet)
            m_pArtisanPanel.ItemDetailView.Show(item as JRecipe);

        // Re-highlights so that the newly picked view shows as Selected and the previous one
        // returns to Enable.
        ReloadItemState();
    }

    /// <summary>
    /// Replays a stored filter by calling its button handler with a null button. The handlers never
    /// read that argument, and a value outside the listed cases leaves the grid as it is.
    /// </summary>
    private void ActionFilter(EFilterType eCurrentFilter)
    {
        switch (eCurrentFilter)
        {
            case EFilterType.Recipe:
                ActionFilterRecipe(null);
                break;
            case EFilterType.Fire:
                ActionFilterFireGem(null);
                break;
            case EFilterType.Ice:
                ActionFilterIceGem(null);
                break;
            case EFilterType.Lightning:
                ActionFilterLightningGem(null);
                break;
            case EFilterType.Poison:
                ActionFilterPoisonGem(null);
                break;
            case EFilterType.Arcane:
                ActionFilterArcaneGem(null);
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Each filter action follows one pattern: it stores its type, filters the grid, marks its own
    /// button Selected and sets the other five to Enable.
    /// </summary>
    private void ActionFilterRecipe(CButton btn)
    {
        m_eFilterType = EFilterType.Recipe;

        // Recipes are filtered by the parent artisan's character. If that character is null, the
        // list is unchanged but the button states still switch.
        FilterRecipe(m_pArtisanPanel.Artisan.Character);

        m_btnRecipe.SetState(CButton.EButtonState.Selected);
        m_btnGemFire.SetState(CButton.EButtonState.Enable);
        m_btnGemIce.SetState(CButton.EButtonState.Enable);
        m_btnGemLightning.SetState(CButton.EButtonState.Enable);
        m_btnGemPoison.SetState(CButton.EButtonState.Enable);
        m_btnGemArcane.SetState(CButton.EButtonState.Enable);
    }

    /// <summary>
    /// Shows only Fire gems; the Ice, Lightning, Poison and Arcane actions below differ only in the
    /// element and which button is marked Selected.
    /// </summary>
    private void ActionFilterFireGem(CButton btn)
    {
        m_eFilterType = EFilterType.Fire;

        FilterGem(EElemental.Fire);

        m_btnRecipe.SetState(CButton.EButtonState.Enable);
        m_btnGemFire.SetState(CButton.EButtonState.Selected);
        m_btnGemIce.SetState(CButton.EButtonState.Enable);
        m_btnGemLightning.SetState(CButton.EButtonState.Enable);
        m_btnGemPoison.SetState(CButton.EButtonState.Enable);
        m_btnGemArcane.SetState(CButton.EButtonState.Enable);
    }

    private void ActionFilterIceGem(CButton btn)
    {
        m_eFilterType = EFilterType.Ice;

        FilterGem(EElemental.Ice);

        m_btnRecipe.SetState(CButton.EButtonState.Enable);
        m_btnGemFire.SetState(CButton.EButtonState.Enable);
        m_btnGemIce.SetState(CButton.EButtonState.Selected);
        m_btnGemLightning.SetState(CButton.EButtonState.Enable);
        m_btnGemPoison.SetState(CButton.EButtonState.Enable);
        m_btnGemArcane.SetState(CButton.EButtonState.Enable);
    }

    private void ActionFilterLightningGem(CButton btn)
    {
        m_eFilterType = EFilterType.Lightning;

        FilterGem(EElemental.Lightning);

        m_btnRecipe.SetState(CButton.EButtonState.Enable);
        m_btnGemFire.SetState(CButton.EButtonState.Enable);
        m_btnGemIce.SetState(CButton.EButtonState.Enable);
        m_btnGemLightning.SetState(CButton.EButtonState.Selected);
        m_btnGemPoison.SetState(CButton.EButtonState.Enable);
        m_btnGemArcane.SetState(CButton.EButtonState.Enable);
    }

    private void ActionFilterPoisonGem(CButton btn)
    {
        m_eFilterType = EFilterType.Poison;

        FilterGem(EElemental.Poison);

        m_btnRecipe.SetState(CButton.EButtonState.Enable);
        m_btnGemFire.SetState(CButton.EButtonState.Enable);
        m_btnGemIce.SetState(CButton.EButtonState.Enable);
        m_btnGemLightning.SetState(CButton.EButtonState.Enable);
        m_btnGemPoison.SetState(CButton.EButtonState.Selected);
        m_btnGemArcane.SetState(CButton.EButtonState.Enable);
    }

    private void ActionFilterArcaneGem(CButton btn)
    {
        m_eFilterType = EFilterType.Arcane;

        FilterGem(EElemental.Arcane);

        m_btnRecipe.SetState(CButton.EButtonState.Enable);
        m_btnGemFire.SetState(CButton.EButtonState.Enable);
        m_btnGemIce.SetState(CButton.EButtonState.Enable);
        m_btnGemLightning.SetState(CButton.EButtonState.Enable);
        m_btnGemPoison.SetState(CButton.EButtonState.Enable);
        m_btnGemArcane.SetState(CButton.EButtonState.Selected);
    }

    /// <summary>
    /// Opens a popup on top of the UI whose content is the localized "item artisan full" text
    /// looked up by its language key.
    /// </summary>
    private void ActionShowNotificationPopup(CButton btn)
    {
        CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", string.Empty);
        popup.SetContent(CLanguageManager.LoadKey("_main_txtItemArtisanFull"), false);
    }
}
