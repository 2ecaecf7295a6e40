/*
 * Builds and shows the inventory's item grid. On entry it returns any earlier widgets to the pool,
 * then creates one catalog of small item widgets per item type from the user profile.
 * RefreshGridView puts one type's catalog into the scroll view, updates the capacity text and
 * selects the first entry. Selection flows through ActionSelectItem, which highlights the chosen
 * widget and fills the right-hand info panel it owns. After a sale or use, that panel calls
 * OnItemsChange, which rebuilds the grid for the selected item's type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CInventoryMainPanel
{
    private GameObject ParentPanel;
    private GameObject m_goScrollItem;
    private GameObject m_goItemCollection;
    private GameObject m_goContain;
    private GameObject m_goNoLimit;
    private GameObject m_goLimit;
    private Text m_txtNoLimit;
    private Text m_txtLimit;
    private CUGUIScrollView m_crvItem;
    private JItem m_pSelectedItem;
    private CInventoryRightPanel ItemInfoPanel;
    
    /// <summary>
    /// One catalog per item type, created lazily by LoadItem and emptied, with its pooled objects
    /// returned, by ClearItemCollection.
    /// </summary>
    private Dictionary<MOBA.EItemType, CCatalog<CItemSmall>> m_pItemCollection;

    public CInventoryMainPanel(GameObject parent)
    {
        ParentPanel = parent;
    }

    public void OnInit()
    {
        GameObject goMainPanel = CGameUtility.FindObject(ParentPanel, "PanelInventory");

        m_goScrollItem = CGameUtility.FindObject(goMainPanel, "Scroll");
        m_goItemCollection = CGameUtility.FindObject(goMainPanel, "ItemCollection");
        m_goContain = CGameUtility.FindObject(goMainPanel, "Contain");
        m_goNoLimit = CGameUtility.FindObject(m_goContain, "txtNoLimit");
        m_goLimit = CGameUtility.FindObject(m_goContain, "txtLimit");
        m_crvItem = m_goScrollItem.GetComponent<CUGUIScrollView>();
        m_txtNoLimit = m_goNoLimit.GetComponent<Text>();
        m_txtLimit = m_goLimit.GetComponent<Text>();

        // The right panel's constructor performs its child lookups, so building it here runs them
        // once; Show and Hide then attach and detach its button listeners.
        ItemInfoPanel = new CInventoryRightPanel(ParentPanel, this);

    }

    public void OnEnter()
    {
        // Clearing first returns every pooled widget and empties the dictionary, so PreloadItem
        // builds all five catalogs fresh instead of hitting LoadItem's early return for types
        // already loaded.
        ClearItemCollection();
        PreloadItem();
        ItemInfoPanel.Show();

    }
    public void OnInvisible()
    {
        ClearItemCollection();
        ItemInfoPanel.Hide();
    }

    private void PreloadItem()
    {
        LoadItem(MOBA.EItemType.equipable_item);
        LoadItem(MOBA.EItemType.consumable_item);
        LoadItem(MOBA.EItemType.soulstone);
        LoadItem(MOBA.EItemType.gem);
        LoadItem(MOBA.EItemType.tablet);
    }

    private void ReloadContain(MOBA.EItemType itemType)
    {
        // Gem and tablet counts are capped, so they show current over maximum from CArtisan, e.g.
        // "Contain: 12 / 50"; every other type shows the no-limit label.
        switch (itemType)
        {
            case MOBA.EItemType.gem:
                m_goLimit.SetActive(true);
                m_goNoLimit.SetActive(false);
                m_txtLimit.text = string.Format("Contain: {0} / {1}", CArtisan.Instance.GemCount, CArtisan.Instance.MaxGemContain);

                break;
            case MOBA.EItemType.tablet:
                m_goLimit.SetActive(true);
                m_goNoLimit.SetActive(false);
                m_txtLimit.text = string.Format("Contain: {0} / {1}", CArtisan.Instance.RecipeCount, CArtisan.Instance.MaxRecipeContain);

                break;
            default:
                m_goLimit.SetActive(false);
                m_goNoLimit.SetActive(true);
                m_txtNoLimit.text = "Contain: No limit";
                break;
        }
    }

    /// <summary>
    /// Handles three cases. A missing or null catalog is created and filled. An existing gem or
    /// tablet catalog is emptied, its widgets taken off the scroll view and returned to the pool,
    /// then refilled. Any other existing catalog is left as is and the method returns early, so
    /// only gems and tablets are rebuilt on each RefreshGridView.
    /// </summary>
    private void LoadItem(MOBA.EItemType catalog)
    {
        if(m_pItemCollection == null)
            m_pItemCollection = new Dictionary<MOBA.EItemType, CCatalog<CItemSmall>>();

        // free old submember
        if (!m_pItemCollection.ContainsKey(catalog))
            m_pItemCollection[catalog] = new CCatalog<CItemSmall>();
        else if (m_pItemCollection[catalog] == null)
            m_pItemCollection[catalog] = new CCatalog<CItemSmall>();
        else if( catalog == MOBA.EItemType.gem || catalog == MOBA.EItemType.tablet )
        {
            // The scroll view drops its entries first so it no longer lists roots that are about
            // to go back to the pool.
            m_crvItem.RemoveAllItem();
            for (int index = 0; index < m_pItemCollection[catalog].Count; ++index)
                CPoolerManager.Instance.Return(m_pItemCollection[catalog][index].Root);
            m_pItemCollection[catalog].Clear();
        }
        else return;

        GameObject goTrans = null;
        CItemSmall scrollItem = null;
        
        List<JItem> items = new List<JItem>();
        JUserProfile.Instance.FilterItemByType(items, catalog);
        // fill scroll item
        for (int i = 0; i < items.Count; ++i)
        {
        	JItem item = items[i];
            if(item == null)
                continue;

            if(item.Info == null)
                continue;

            // Gems and tablets are skipped when the cast fails, the quantity is zero or less, or
            // they are equipped; other types are skipped only on zero or less quantity. Each kept
            // item takes a pooled object named for its widget kind and is wired to
            // ActionSelectItem.
            if(catalog == MOBA.EItemType.gem)
            {
                JGem gem = item as JGem;
                
                if(gem == null)
                    continue;

                if(gem.Quantity <= 0)
                    continue;

                if(gem.isEquiped == true)
                    continue;
            
                goTrans = CPoolerManager.Instance.UseUGUI("GemSmall");
                scrollItem = new CGemSmall(goTrans, gem);
                scrollItem.AddListener();
                scrollItem.OnSelectItem += ActionSelectItem;
                m_pItemCollection[catalog].Add(scrollItem);
            }
            else if(catalog == MOBA.EItemType.tablet)
            {
                JRecipe recipe = item as JRecipe;
                if(recipe == null)
                    continue;

                if(recipe.Quantity <= 0)
                    continue;

                if(recipe.isEquiped == true)
                    continue;

                goTrans = CPoolerManager.Instance.UseUGUI("RecipeSmall");
                scrollItem = new CRecipeSmall(goTrans, recipe);
                scrollItem.AddListener();
                scrollItem.OnSelectItem += ActionSelectItem;
                m_pItemCollection[catalog].Add(scrollItem);
            }
            else
            {
                if(item.Quantity <= 0)
                    continue;

                goTrans = CPoolerManager.Instance.UseUGUI("ItemSmall");
                scrollItem = new CItemSmall(goTrans, item);
                scrollItem.AddListener();
                scrollItem.OnSelectItem += ActionSelectItem;
                m_pItemCollection[catalog].Add(scrollItem);
            }
        }
    }

    /// <summary>
    /// Rebuilds the visible grid for one type: it reloads the catalog, refreshes each widget, adds
    /// the roots in catalog order and auto-selects the first one, which also refreshes the info
    /// panel. An empty catalog leaves the grid empty and keeps the previous selection.
    /// </summary>
    public void RefreshGridView(MOBA.EItemType filterCatalog)
    {
        LoadItem(filterCatalog);

        // reload contain
        ReloadContain(filterCatalog);
        
        // remove all old item in crv
        m_crvItem.RemoveAllItem();

        CCatalog<CItemSmall> catalog = null;
        if (m_pItemCollection == null)
            return;

        if (!m_pItemCollection.ContainsKey(filterCatalog))
            return;

        catalog = m_pItemCollection[filterCatalog];
        
        // add all items
        for (int i = 0; i < catalog.Count; ++i)
        {
            catalog[i].Refresh();
            m_crvItem.AddItem(catalog[i].Root);
        }

        if (catalog.Count > 0)
        {
            m_pSelectedItem = catalog[0].Item;
            ActionSelectItem(m_pSelectedItem);
            m_crvItem.Reposition(true);
            m_crvItem.MoveToStartInstance();
        }
    }

    /// <summary>
    /// The type must already have a catalog: the dictionary indexer throws KeyNotFoundException
    /// otherwise. Widgets are compared to m_pSelectedItem by reference.
    /// </summary>
    public void ReloadItemState(MOBA.EItemType type)
    {
        CCatalog<CItemSmall> catalog = null;
        catalog = m_pItemCollection[type];

        for(int i = 0; i < catalog.Count; i++)
        {
            if(catalog[i].Item == m_pSelectedItem)
                catalog[i].SetState(CItemSmall.EButtonState.Selected);
            else
                catalog[i].SetState(CItemSmall.EButtonState.Enable);
        }
    }

    private void ClearItemCollection()
    {
        if (m_pItemCollection == null)
        {
            return;
        }
        foreach (KeyValuePair<MOBA.EItemType, CCatalog<CItemSmall>> catalog in m_pItemCollection)
        {
            if (catalog.Value != null)
            {
                for (int index = 0; index < catalog.Value.Count; ++index)
                {
                    CPoolerManager.Instance.Return(catalog.Value[index].Root);
                }

                catalog.Value.Clear();
            }
        }

        m_pItemCollection.Clear();
    }

    /// <summary>
    /// Entry point for widget clicks and for RefreshGridView's auto-select. Items without Info are
    /// ignored, because their type picks the catalog to highlight.
    /// </summary>
    public void ActionSelectItem(JItem item)
    {
        if (item == null)
            return;
        if (item.Info == null)
            return;
        
        m_pSelectedItem = item;
        ReloadItemState(m_pSelectedItem.Info.Type);
        ItemInfoPanel.Refresh(m_pSelectedItem);
    }

    /// <summary>
    /// Called by the info panel after a sale confirms or the use popup closes. The grid is rebuilt
    /// for the selected item's type, which resets selection to that type's first widget.
    /// </summary>
    public void OnItemsChange()
    {
        if (m_pItemCollection == null)
            return;

        if (m_pSelectedItem == null || m_pSelectedItem.Info == null)
            return;

        RefreshGridView(m_pSelectedItem.Info.Type);
    }
}
