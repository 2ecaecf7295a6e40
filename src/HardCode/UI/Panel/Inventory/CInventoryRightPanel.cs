/*
 * Shows the details of the item picked in the inventory grid and offers to sell or use it. Refresh
 * picks one of three layouts by item type: plain items, gems and tablets each turn on their own
 * icon block and description text, write name, price and currency, and record the item as
 * SelectedItem. The sell and use buttons, attached in Show and removed in Hide, open popups on
 * that item. When a popup confirms or closes, the panel redraws and tells the owning main panel to
 * rebuild its grid.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
    
public class CInventoryRightPanel
{
    private CInventoryMainPanel mMainPanel;
	private GameObject m_goParent;
	private GameObject m_goItem;
    private GameObject m_goGem;
    private GameObject m_goRecipe;
    private GameObject m_goItemName;
	private GameObject m_goSell;
	private GameObject m_goDescriptionSmall;
    private GameObject m_goDescriptionLarge;
    private GameObject m_goSellOnlyGroup;
    private GameObject m_goSellOrUseGroup;
	private Text m_txtItemName;
	private Text m_txtPrice;
	private Image m_imgCurrency;
	private Text m_txtDesSmall;
    private Text m_txtDesLarge;
    private CUGUIButton m_btnSellOnly;
    private CUGUIButton m_btnSell;
    private CUGUIButton m_btnUse;

    /// <summary>
    /// A Refresh must run before any button handler, since the handlers read SelectedItem.Info
    /// without a null check.
    /// </summary>
    private JItem SelectedItem = null;

    /// <summary>
    /// Popups are kept so the confirm or close handler can unsubscribe from the same instance it
    /// subscribed to.
    /// </summary>
    private CInventorySellPopup sellPopup = null;
    private CInventorySellAmountPopup sellAmountPopup = null;
    private CInventoryUseExpPopup useExpPopup = null;

    public CInventoryRightPanel(GameObject Parent, CInventoryMainPanel mainPanel)
    {
        mMainPanel = mainPanel;
        m_goParent = Parent;
        // GetComponent is called on each lookup result, so all these named children must exist
        // under the parent when the panel is built.
        Init();
    }

	private void Init()
	{
        m_goItem = CGameUtility.FindObject(m_goParent, "ItemSmall");
        m_goGem = CGameUtility.FindObject(m_goParent, "GemSmall");
        m_goRecipe = CGameUtility.FindObject(m_goParent, "RecipeSmall");
        m_goItemName = CGameUtility.FindObject(m_goParent, "ItemName");
        m_goSell = CGameUtility.FindObject(m_goParent, "SellDescription");
        m_goDescriptionSmall = CGameUtility.FindObject(m_goParent, "DescriptionSmall");
        m_goDescriptionLarge = CGameUtility.FindObject(m_goParent, "DescriptionLarge");
        m_goSellOnlyGroup = CGameUtility.FindObject(m_goParent, "SellOnly");
        m_goSellOrUseGroup = CGameUtility.FindObject(m_goParent, "SellOrUse");
       
        m_txtItemName = m_goItemName.GetComponent<Text>();
		m_txtPrice = CGameUtility.FindObject(m_goSell, "txtPrice").GetComponent<Text>();
		m_imgCurrency = CGameUtility.FindObject(m_goSell, "imgCurrency").GetComponent<Image>();
		m_txtDesSmall = m_goDescriptionSmall.GetComponent<Text>();
        m_txtDesLarge = m_goDescriptionLarge.GetComponent<Text>();
        m_btnSellOnly = CGameUtility.FindObject(m_goSellOnlyGroup, "btnSell").GetComponent<CUGUIButton>();
        m_btnSell = CGameUtility.FindObject(m_goSellOrUseGroup, "btnSell").GetComponent<CUGUIButton>();
        m_btnUse = CGameUtility.FindObject(m_goSellOrUseGroup, "btnUse").GetComponent<CUGUIButton>();
    }

    /// <summary>
    /// Pair with Hide: Show only adds listeners, so two Show calls without a Hide would bind each
    /// button twice.
    /// </summary>
    public void Show()
    {
        m_btnSellOnly.OnButtonClick.AddListener(OnButtonSellClick);
        m_btnSell.OnButtonClick.AddListener(OnButtonSellClick);
        m_btnUse.OnButtonClick.AddListener(OnButtonUseClick);
    }

    /// <summary>
    /// Also drops this panel's handler from either sell popup it last opened, so a later
    /// confirmation does not redraw it.
    /// </summary>
    public void Hide()
    {
        m_btnSellOnly.OnButtonClick.RemoveAllListeners();
        m_btnSell.OnButtonClick.RemoveAllListeners();
        m_btnUse.OnButtonClick.RemoveAllListeners();

        if (sellPopup != null)
        {
            sellPopup.OnConfirmComplete -= sellPopup_OnConfirmComplete;
        }

        if (sellAmountPopup != null)
        {
            sellAmountPopup.OnConfirmComplete -= sellPopup_OnConfirmComplete;
        }
    }

    /// <summary>
    /// Dispatches on Info.Type. The as casts give null when the object isn't the expected subclass,
    /// and the chosen method then returns without changing the display.
    /// </summary>
    public void Refresh(JItem item)
    {
        if (item == null)
            return;
        if (item.Info == null)
            return;

        switch (item.Info.Type)
        {
            case MOBA.EItemType.gem:
                RefreshGem(item as JGem);
                break;
            case MOBA.EItemType.tablet:
                RefreshRecipe(item as JRecipe);
                break;
            default:
                RefreshItem(item);
                break;
        }
    }

    /// <summary>
    /// Switches to the plain item block with the small description; the avatar and amount texts are
    /// looked up under "ItemSmall" on each call.
    /// </summary>
    public void RefreshItem(JItem item)
    {
        if (item == null)
            return;
        if (item.Info == null)
            return;

        m_goItem.SetActive(true);
        m_goGem.SetActive(false);
        m_goRecipe.SetActive(false);
        m_goDescriptionSmall.SetActive(true);
        m_goDescriptionLarge.SetActive(false);

        JItemInfo info = item.Info;

        Image imgAvatar = CGameUtility.FindObject(m_goItem, "Avatar").GetComponent<Image>();
        Text txtAmount = CGameUtility.FindObject(m_goItem, "Amount").GetComponent<Text>();
        // Only consumables get the sell-or-use button group; every other plain item shows sell
        // only.
        bool isSellOnly = (info.Type == MOBA.EItemType.consumable_item) ? false : true;
        
        imgAvatar.sprite = CUGUIAssetManager.LoadAvatar(info.AvatarID);
        m_txtItemName.text = info.Name;
        txtAmount.text = item.Quantity.ToString();
        m_txtPrice.text = info.SellPrice.ToString();
        m_imgCurrency.sprite = CUGUIAssetManager.LoadAvatar("ava_" + info.SellCurrency);
        m_txtDesSmall.text = JCore.JTextHelper.ExpandStringMacro(
            info.Description, 
            info.GetExtraAttribute(0)
        );
        m_goSellOnlyGroup.SetActive(isSellOnly);
        m_goSellOrUseGroup.SetActive(!isSellOnly);
        SelectedItem = item;
    }

    /// <summary>
    /// Gems share the small description box, filled with one line per ability from LoadGemAbility.
    /// </summary>
    public void RefreshGem(JGem gem)
    {
        if (gem == null)
            return;
        if (gem.Info == null)
            return;

        m_goItem.SetActive(false);
        m_goGem.SetActive(true);
        m_goRecipe.SetActive(false);
        m_goDescriptionSmall.SetActive(true);
        m_goDescriptionLarge.SetActive(false);

        JItemInfo info = gem.Info;

        Image imgAvatar = CGameUtility.FindObject(m_goGem, "Avatar").GetComponent<Image>();
        Image imgRareBorder = CGameUtility.FindObject(m_goGem, "Rare").GetComponent<Image>();
        GameObject level = CGameUtility.FindObject(m_goGem, "Level");
        Text txtLevel = CGameUtility.FindObject(level, "Lv").GetComponent<Text>();
        imgAvatar.sprite = CUGUIAssetManager.LoadAvatar(info.AvatarID);
        // The border sprite name is built from the rarity, e.g. Rare 3 loads "RareGem3"; the
        // currency icon likewise uses "ava_" plus the sell currency.
        imgRareBorder.sprite = CUGUIAssetManager.LoadAvatar("RareGem"+ gem.Rare);
        txtLevel.text = "Lv." + gem.Level;
        m_txtItemName.text = info.Name;
        m_txtPrice.text = gem.SellPrice.ToString();
        m_imgCurrency.sprite = CUGUIAssetManager.LoadAvatar("ava_" + gem.SellCurrency);
        m_txtDesSmall.text = LoadGemAbility(gem);

        // gem will always be sell only
        m_goSellOnlyGroup.SetActive(true);
        m_goSellOrUseGroup.SetActive(false);

        SelectedItem = gem;
    }

    /// <summary>
    /// Recipes use the large description box, since their text spans several localized lines plus
    /// abilities.
    /// </summary>
    public void RefreshRecipe(JRecipe rcp)
    {
        if (rcp == null)
            return;

        if (rcp.Info == null)
            return;

        m_goItem.SetActive(false);
        m_goGem.SetActive(false);
        m_goRecipe.SetActive(true);
        m_goDescriptionSmall.SetActive(false);
        m_goDescriptionLarge.SetActive(true);

        JItemInfo info = rcp.Info;
        string strDescription = string.Empty;

        Image imgAvatar = CGameUtility.FindObject(m_goRecipe, "Avatar").GetComponent<Image>();
        Image imgOffsetBorder = CGameUtility.FindObject(m_goRecipe, "Border").GetComponent<Image>();
        GameObject level = CGameUtility.FindObject(m_goRecipe, "Level");
        Text txtLevel = CGameUtility.FindObject(level, "Lv").GetComponent<Text>();
        // Each of the four localized lines ends in a newline, and LoadRecipeAbility starts every
        // ability with another, so abilities are set off from the header and from each other by a
        // blank line.
        strDescription += CLanguageManager.LoadKey(rcp.CharacterDescription) + "\n";
        strDescription += CLanguageManager.LoadKey(rcp.GemsDescription) + "\n";
        strDescription += CLanguageManager.LoadKey(rcp.GradeDescription) + "\n";
        strDescription += CLanguageManager.LoadKey(rcp.StarDescription) + "\n";
        strDescription += LoadRecipeAbility(rcp);

        imgAvatar.sprite = CUGUIAssetManager.LoadAvatar(info.AvatarID);
        imgOffsetBorder.sprite = CUGUIAssetManager.LoadAvatar("RecipeOffset" + rcp.Offset);
        txtLevel.text = "Lv." + rcp.Level;
        m_txtItemName.text = info.Name;
        m_txtPrice.text = rcp.SellPrice.ToString();
        m_imgCurrency.sprite = CUGUIAssetManager.LoadAvatar("ava_" + rcp.SellCurrency);
        m_txtDesLarge.text = strDescription;

        // recipe will always be sell only
        m_goSellOnlyGroup.SetActive(true);
        m_goSellOrUseGroup.SetActive(false);

        SelectedItem = rcp;
    }

    /// <summary>
    /// Builds one line per gem ability slot, reading abilities, AbilityOffsets and
    /// JGem.UNLOCK_ABILITY in parallel by index, so the other two must be at least as long as
    /// abilities. Slots with a zero offset are skipped, slot 4 is hidden until level 12, and slots
    /// below their unlock level are still listed but wrapped in a grey rich-text colour tag.
    /// </summary>
    private string LoadGemAbility(JGem gem)
    {
        string strResult = string.Empty;
        if(gem == null)
            return strResult;

        CAbility ability = null;
        uint[] abilities = gem.Abilities;
        ushort[] offsets = gem.AbilityOffsets;

        for(int i = 0; i < abilities.Length; i++)
        {
            if(abilities[i] < 0)
                continue;

            if(offsets[i] <= 0)
                continue;

            if (i == 4 && gem.Level < 12)
                continue;

            JSkillInfo skill = CDataManager.Instance.GetSkillInfo(abilities[i].ToString());

            bool enable = (gem.Level >= (ushort)JGem.UNLOCK_ABILITY[i]);
            // The ability's level combines gem level and slot offset. Level 5 with offset 2 gives
            // 5 + 2 - 1 = 6, and offset 1 gives the gem level itself.
            ushort offset = (ushort) Mathf.Max(0,(gem.Level + offsets[i] - 1));
            ability = new CAbility(CArtisan.Instance.Character, (uint)abilities[i], offset);
            
            // set layout
            if (enable)
            {
                strResult += ability.Description + "\n";
            }
            else
            {
                strResult += "<color=#7A7A7AFF>" + ability.Description + "\n</color>";
            }
        }

        return strResult;
    }

    /// <summary>
    /// Same scheme as LoadGemAbility but using the recipe level and with no level gate: every slot
    /// with a positive offset is shown enabled, each preceded by a blank line.
    /// </summary>
    private string LoadRecipeAbility(JRecipe rcp)
    {
        string strResult = string.Empty;
        if (rcp == null)
            return strResult;

        CAbility ability = null;
        List<uint> abilities = rcp.Abilities;
        List<ushort> offsets = rcp.AbilityOffsets;

        for (int i = 0; i < abilities.Count; i++)
        {
            if (abilities[i] < 0)
                continue;

            if (offsets[i] <= 0)
                continue;

            JSkillInfo skill = CDataManager.Instance.GetSkillInfo(abilities[i].ToString());

            bool enable = true;
            ushort offset = (ushort)Mathf.Max(0, (rcp.Level + offsets[i] - 1));
            ability = new CAbility(CArtisan.Instance.Character, (uint)abilities[i], offset);

            // set layout
            if (enable)
            {
                strResult += "\n" + ability.Description + "\n";
            }
            else
            {
                strResult += "<color=#7A7A7AFF>" + ability.Description + "\n</color>";
            }
        }

        return strResult;
    }

    /// <summary>
    /// Gems and tablets open the single-item sell popup; other types open the popup that asks for
    /// an amount. Both report back through sellPopup_OnConfirmComplete.
    /// </summary>
    private void OnButtonSellClick(PointerEventData arg)
    {
        Debug.Log("Sell");

        switch (SelectedItem.Info.Type)
        {
            case MOBA.EItemType.tablet:
            case MOBA.EItemType.gem:
                sellPopup = CUGUIManager.Instance.ShowPopup("InventorySellInfo") as CInventorySellPopup;
                sellPopup.SetItem(SelectedItem);
                sellPopup.OnConfirmComplete += sellPopup_OnConfirmComplete;
                break;
            default:
                sellAmountPopup = CUGUIManager.Instance.ShowPopup("InventorySellAmountInfo") as CInventorySellAmountPopup;
                sellAmountPopup.SetItem(SelectedItem);
                sellAmountPopup.OnConfirmComplete += sellPopup_OnConfirmComplete;
                break;
        }
        
    }

    /// <summary>
    /// Unsubscribes from whichever popup matches the selected type, so this handler stays attached
    /// for one confirmation only. It then redraws the details and has the main panel rebuild its
    /// grid, which reselects that type's first item and refreshes this panel again.
    /// </summary>
    private void sellPopup_OnConfirmComplete()
    {
        switch (SelectedItem.Info.Type)
        {
            case MOBA.EItemType.tablet:
            case MOBA.EItemType.gem:
                sellPopup.OnConfirmComplete -= sellPopup_OnConfirmComplete;
                Refresh(SelectedItem);
                mMainPanel.OnItemsChange();
                break;
            default:
                sellAmountPopup.OnConfirmComplete -= sellPopup_OnConfirmComplete;
                Refresh(SelectedItem);
                mMainPanel.OnItemsChange();
                break;
        }
    }
    
    private void OnButtonUseClick(PointerEventData arg)
    {
        Debug.Log("Use");
        useExpPopup = CUGUIManager.Instance.ShowPopup("UseExp") as CInventoryUseExpPopup;
        useExpPopup.mItemSelected = SelectedItem;
        useExpPopup.OnPopupClose += OnUseExpPopupClose;
    }

    /// <summary>
    /// The handler detaches itself so each opening of the popup triggers one redraw; the same grid
    /// rebuild as after a sale follows.
    /// </summary>
    private void OnUseExpPopupClose()
    {
        useExpPopup.OnPopupClose -= OnUseExpPopupClose;
        Refresh(SelectedItem);
        mMainPanel.OnItemsChange();
    }


}
