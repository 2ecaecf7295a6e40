/*
 * Shows a popup for one equipment slot of the selected hero. The item ID, slot index and hero
 * index are read from CUserCache statics, not stored here. OnInit finds or creates the panel and
 * caches its images, texts and five buttons. OnEnter fills the texts, picks which buttons show,
 * hooks their listeners and slides the panel in. Each button either equips the item, closes the
 * popup through HidePopup, or slides this panel left and hands off to CItemRecipeV2 or
 * CItemFindV2, recording which in board so Escape knows where to go.
 */
using System;
using System.Collections.Generic;
using JCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CItemEquipPopupV2 : CUGUIBase
{
    private CUGUIButton ItemEquipBtn;
    private CUGUIButton ItemCancelEquipBtn;
    private CUGUIButton ItemConfirmBtn;
    private CUGUIButton ItemRecipeBtn;
    private CUGUIButton ItemFindBtn;

    private GameObject LayerBackgroundEquipPopupPanel;

    private GameObject ItemEquipPopupPanel;
    private GameObject ItemEquipConfirmPanel;

    public CItemRecipeV2 ItemRecipe;
    public CItemFindV2 ItemFind;

    private Image backgroundImage;
    private Image iconImage;

    private Text itemName;
    private Text itemDescription;
    private Text itemQuantity;
    private Text requireLevel;

    /// <summary>
    /// Holds the same five buttons as the fields above, so the listener methods can recolor all of
    /// them in one loop; it is filled in OnInit.
    /// </summary>
    private List<CUGUIButton> popupBtnList;

    private Animator itemEquipPopupAnimator;

    /// <summary>
    /// Names the panel in front, which decides what Escape does in OnUpdateUGUI.
    /// </summary>
    public enum BoardItem
    {
        Equip,
        Find,
        Recipe
    }

    private List<string> itemTrackingIDList = new List<string>();

    /// <summary>
    /// Starts as Equip, the first enum value. It is set to Recipe or Find on hand-off and reset to
    /// Equip after each Escape.
    /// </summary>
    private BoardItem board;

    /// <summary>
    /// When true, OnInvisible waits for the slide-out animation to finish. Every click handler here
    /// calls HidePopup(false), which skips that wait.
    /// </summary>
    private bool isAnim = true;

    /// <summary>
    /// Must be assigned from outside before Equip is clicked, because OnClickEquipItem uses it
    /// without a null check.
    /// </summary>
    public CHeroInfoEquipBoard ItemEquipBoard;

    public CItemEquipPopupV2(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
    {

    }

    /// <summary>
    /// GetChosenChar reads the same static directly rather than calling this method.
    /// </summary>
    public int GetChosenHeroIndex()
    {
        return CUserCache.MemCache_CharacterSelectionIndex;
    }

    /// <summary>
    /// Zero-based slot index. Character methods take it plus one, so slot 0 is passed as 1.
    /// </summary>
    public int GetItemEquipIndex()
    {
        return CUserCache.MemCache_HeroSelectionEquipIndex;
    }

    public Animator GetItemEquipAnimator()
    {
        return itemEquipPopupAnimator;
    }

    public override void OnInit()
    {
        base.OnInit();

        // Reuses the panel if it already exists under PopupPanel; otherwise OnCreate builds it and
        // the lookup runs again. Later lines assume it was found.
        ItemEquipPopupPanel = CGameUtility.FindObject(PopupPanel, "ItemEquipPopup");
        if (ItemEquipPopupPanel == null)
        {
            OnCreate("ItemEquipPopup");
            ItemEquipPopupPanel = CGameUtility.FindObject(PopupPanel, "ItemEquipPopup");
        }
        ItemEquipConfirmPanel = CGameUtility.FindObject(ItemEquipPopupPanel, "ItemEquipConfirm");
        LayerBackgroundEquipPopupPanel = CGameUtility.FindObject(ItemEquipPopupPanel, "layerImage");

        // Points ParentPanel at this popup so the ParentPanel.SetActive call in OnEnter shows it.
        ParentPanel = ItemEquipPopupPanel;

        popupBtnList = new List<CUGUIButton>();
        // The recipe and find helpers are created again on every OnInit. Their own OnInit runs
        // only when their panel is opened.
        ItemRecipe = new CItemRecipeV2();
        ItemFind = new CItemFindV2();
        itemEquipPopupAnimator = ItemEquipPopupPanel.GetComponent<Animator>();

        backgroundImage = CGameUtility.FindObject(ItemEquipPopupPanel, "BackgroundImage").GetComponent<Image>();
        iconImage = CGameUtility.FindObject(ItemEquipPopupPanel, "IconImage").GetComponent<Image>();

        itemName = CGameUtility.FindObject(ItemEquipPopupPanel, "Item'sname").GetComponent<Text>();
        itemDescription = CGameUtility.FindObject(ItemEquipPopupPanel, "ItemDescription").GetComponent<Text>();
        itemQuantity = CGameUtility.FindObject(ItemEquipPopupPanel, "Amount").GetComponent<Text>();
        requireLevel = CGameUtility.FindObject(ItemEquipPopupPanel, "Required").GetComponent<Text>();

        // The buttons sit under the confirm panel, not directly under the popup panel.
        ItemEquipBtn = CGameUtility.FindObject(ItemEquipConfirmPanel, "EquipBtn").GetComponent<CUGUIButton>();
        ItemCancelEquipBtn = CGameUtility.FindObject(ItemEquipConfirmPanel, "CancelBtn").GetComponent<CUGUIButton>();
        ItemConfirmBtn = CGameUtility.FindObject(ItemEquipConfirmPanel, "ConfirmBtn").GetComponent<CUGUIButton>();
        ItemRecipeBtn = CGameUtility.FindObject(ItemEquipConfirmPanel, "RecipeBtn").GetComponent<CUGUIButton>();
        ItemFindBtn = CGameUtility.FindObject(ItemEquipConfirmPanel, "FindBtn").GetComponent<CUGUIButton>();

        popupBtnList.Add(ItemEquipBtn);
        popupBtnList.Add(ItemCancelEquipBtn);
        popupBtnList.Add(ItemConfirmBtn);
        popupBtnList.Add(ItemRecipeBtn);
        popupBtnList.Add(ItemFindBtn);
    }

    public override void OnEnter()
    {
        Debug.Log("ItemEquipPopupV2 OnEnter");
        ParentPanel.SetActive(true);
        ItemEquipPopupPanel.SetActive(true);

        // Fills in the item info and picks the visible buttons before the listeners are attached
        // and the slide-in plays.
        SetItemInfo();
        AddEquipPopupListener();
        LayerBackgroundEquipPopupPanel.SetActive(true);
        itemEquipPopupAnimator.Play("ItemPopupPanelSlideIn");
    }

    public override bool OnVisible()
    {
        // The tutorial menu is reloaded both when the popup becomes visible and when it becomes
        // invisible.
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }
        return true;
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        // Escape is ignored during the tutorial.
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            // Equip closes the popup, Find calls ItemFind.OnClickBack, and Recipe calls
            // ItemRecipe.OnClickExit. In every case board then returns to Equip.
            switch (board)
            {
                case BoardItem.Equip:
                    OnClickCancelEquipItem(null);
                    break;
                case BoardItem.Find:
                    ItemFind.OnClickBack(null);
                    break;
                case BoardItem.Recipe:
                    ItemRecipe.OnClickExit(null);
                    break;
            }
            board = BoardItem.Equip;
        }
    }

    public override void OnExit()
    {
        // Listeners come off before the slide-out starts, so the buttons do nothing and appear
        // dimmed while the panel leaves.
        RemoveEquipPopupListener();
        itemEquipPopupAnimator.Play("ItemPopupPanelSlideOut");
    }

    public override bool OnInvisible()
    {
        // Returning false reports that the popup is not yet invisible. When isAnim is false this
        // check is skipped and the method returns true at once.
        if (isAnim && !CGameUtility.CheckAnimationDone(itemEquipPopupAnimator, "ItemPopupPanelSlideOut"))
        {
            return false;
        }
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }
        return true;
    }

    public void EnableLayerBackground(bool value)
    {
        LayerBackgroundEquipPopupPanel.SetActive(value);
    }

    public void SetItemInfo()
    {
        string itemID = GetItemEquipID();
        JItemInfo item = CDataManager.Instance.GetItemInfo(itemID);

        // Any item with a non-null Recipe counts as craftable. CheckItemCondition uses this to
        // choose between the Recipe and Find buttons.
        bool isItemRecipe = false;
        if (item.Recipe != null)
        {
            isItemRecipe = true;
        }

        // Gets the star value of the item in slot index plus one and clamps negatives to 0, so -1
        // becomes 0. The extra attributes for that star fill the macros in the description.
        int star = GetChosenChar().GetStarOfItem(GetItemEquipIndex() + 1);
        star = Mathf.Max(star, 0);
        Dictionary<string, object> extraAttr = item.GetExtraAttribute(star);
        string desc = JTextHelper.ExpandStringMacro(item.Description, extraAttr);

        // GetItem returns null when the user does not own the item, and the quantity then stays 0.
        JItem itemExist = JUserProfile.Instance.GetItem(itemID);

        int remain = 0;
        if (itemExist != null)
        {
            remain = itemExist.Quantity;
        }

        itemName.text = CDataManager.Instance.GetItemInfo(itemID).Name;
        itemDescription.text = desc;
        itemQuantity.text = remain.ToString();
        iconImage.sprite = CUGUIAssetManager.LoadItemIcon(itemID);

        // The level text appears only when the required level is above the hero's. With required
        // 20 and hero level 15 it shows the formatted key with 20; at level 20 it is empty.
        if (CDataManager.Instance.GetItemInfo(itemID).RequiredLevel > GetChosenChar().Level)
        {
            requireLevel.text = string.Format(CLanguageManager.LoadKey("_main_txtRequiredHeroLv"), CDataManager.Instance.GetItemInfo(itemID).RequiredLevel);
        }
        else
        {
            requireLevel.text = string.Empty;
        }

        // Button visibility depends on quantity and recipe. CheckItemCondition may also blank the
        // quantity text set above.
        CheckItemCondition(remain, isItemRecipe);
    }

    /// <summary>
    /// Covers three cases. If the slot is already equipped, only Confirm shows and the amount is
    /// cleared. If the item is owned, Equip and Cancel show. Otherwise Cancel shows, plus Recipe if
    /// the item has a recipe or Find if it does not.
    /// </summary>
    private void CheckItemCondition(int quantity, bool isItemRecipe)
    {
        JCharacter hero = GetChosenChar();

        if (hero.CheckItemEquipped(GetItemEquipIndex() + 1))
        {
            itemQuantity.text = string.Empty;
            ItemEquipBtn.gameObject.SetActive(false);
            ItemCancelEquipBtn.gameObject.SetActive(false);
            ItemConfirmBtn.gameObject.SetActive(true);
            ItemRecipeBtn.gameObject.SetActive(false);
            ItemFindBtn.gameObject.SetActive(false);
        }
        else if (quantity > 0)
        {
            ItemEquipBtn.gameObject.SetActive(true);
            ItemCancelEquipBtn.gameObject.SetActive(true);
            ItemConfirmBtn.gameObject.SetActive(false);
            ItemRecipeBtn.gameObject.SetActive(false);
            ItemFindBtn.gameObject.SetActive(false);
        }
        else
        {
            ItemEquipBtn.gameObject.SetActive(false);
            ItemCancelEquipBtn.gameObject.SetActive(true);
            ItemConfirmBtn.gameObject.SetActive(false);
            ItemRecipeBtn.gameObject.SetActive(isItemRecipe);
            ItemFindBtn.gameObject.SetActive(!isItemRecipe);
        }
    }

    /// <summary>
    /// All setters run before OnInit, which gets PopupPanel as its parent. The recipe panel then
    /// slides in from the right while this one slides left.
    /// </summary>
    private void ShowItemRecipePanel()
    {
        ItemRecipe.SetItemEquipPopup(this);
        ItemRecipe.SetItemRecipeID(GetItemEquipID());
        ItemRecipe.SetItemFind(ItemFind);
        ItemRecipe.OnInit(PopupPanel);
        ItemRecipe.OnEnter();
        ItemRecipe.GetItemRecipeAnimator().Play("ItemPopupPanel_slide_right");
    }

    private void ShowItemFindingPanel()
    {
        ItemFind.SetItemEquipPopup(this);
        ItemFind.SetItemFindID(GetItemEquipID());
        ItemFind.SetItemRecipe(ItemRecipe);
        // The find panel gets a new, empty tracking list each time it opens.
        ItemFind.SetDoAddItemRecipeListeners(true);
        ItemFind.SetItemRecipeTrackingIDList(new List<string>());
        ItemFind.OnInit(PopupPanel);
        ItemFind.OnEnter();
        ItemFind.GetItemFindAnimator().Play("ItemPopupPanel_slide_right");
    }

    /// <summary>
    /// Stores the flag that OnInvisible reads, then moves State to OnExit.
    /// </summary>
    public void HidePopup(bool value)
    {
        isAnim = value;
        this.State = CUGUIManager.UGUIState.OnExit;
    }

    private void EquipComplete(bool isSuccessful)
    {

    }

    private void RemoveComplete(bool isSuccessful)
    {

    }

    public void RemoveEquipPopupListener()
    {
        ItemEquipBtn.OnButtonClick.RemoveAllListeners();
        ItemCancelEquipBtn.OnButtonClick.RemoveAllListeners();
        ItemConfirmBtn.OnButtonClick.RemoveAllListeners();
        ItemRecipeBtn.OnButtonClick.RemoveAllListeners();
        ItemFindBtn.OnButtonClick.RemoveAllListeners();
        // The dark background layer also closes the popup when clicked, so its listener is removed
        // here as well.
        LayerBackgroundEquipPopupPanel.GetComponent<CUGUIButtonBasic>().OnButtonClick.RemoveAllListeners();

        // Sets the normal, highlighted and pressed colors to the same 0.3 grey, so the buttons
        // look inactive in every state. AddEquipPopupListener sets them back to white.
        for (int i = 0; i < popupBtnList.Count; i++)
        {
            ColorBlock colorBlock = popupBtnList[i].colors;
            colorBlock.normalColor = new Color(0.3f, 0.3f, 0.3f);
            colorBlock.highlightedColor = colorBlock.normalColor;
            colorBlock.pressedColor = colorBlock.normalColor;
            popupBtnList[i].colors = colorBlock;
        }
    }

    public void AddEquipPopupListener()
    {
        ItemEquipBtn.OnButtonClick.AddListener(OnClickEquipItem);
        ItemCancelEquipBtn.OnButtonClick.AddListener(OnClickCancelEquipItem);
        ItemConfirmBtn.OnButtonClick.AddListener(OnClickConfirm);
        ItemRecipeBtn.OnButtonClick.AddListener(OnClickShowRecipe);
        ItemFindBtn.OnButtonClick.AddListener(OnClickFindItem);
        LayerBackgroundEquipPopupPanel.GetComponent<CUGUIButtonBasic>().OnButtonClick.AddListener(OnClickCancelEquipItem);

        for (int i = 0; i < popupBtnList.Count; i++)
        {
            ColorBlock colorBlock = popupBtnList[i].colors;
            colorBlock.normalColor = new Color(1, 1, 1);
            colorBlock.highlightedColor = colorBlock.normalColor;
            colorBlock.pressedColor = colorBlock.normalColor;
            popupBtnList[i].colors = colorBlock;
        }
    }

    private void OnClickEquipItem(PointerEventData arg0)
    {
        // Clears the old attribute entries before _UpdateAttribute adds the new item's attributes.
        if (ItemEquipBoard.attribute != null)
        {
            ItemEquipBoard.attribute.Clear();
        }

        // The popup starts closing, without waiting for its animation, before any check runs. It
        // closes even when the level dialog is shown.
        HidePopup(false);

        string itemID = GetItemEquipID();
        JCharacter hero = GetChosenChar();
        JItem item = JUserProfile.Instance.GetItem(itemID);
        // Compares the item's required level with the hero's level. If the level is too low, a
        // one-button dialog shows the required level and nothing is equipped.
        if (item.Info.RequiredLevel > hero.Level)
        {
            CDialog1ButtonPopup dialog = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
            dialog.SetContent(CLanguageManager.LoadKey("_main_titleActionNotEnoughLevel"), string.Format(CLanguageManager.LoadKey("_main_contentActionNotEnoughLevel"), CDataManager.Instance.GetItemInfo(itemID).RequiredLevel), CLanguageManager.LoadKey("_main_btnClose"));
        }
        else
        {
            // The item is equipped only when the slot is empty and at least one is owned.
            // RefreshSlotsItem below runs either way.
            if (!hero.CheckItemEquipped(GetItemEquipIndex() + 1))
            {
                if (item.Quantity > 0)
                {
                    // Equips slot index plus one and removes one item from the inventory. Both
                    // completion callbacks are empty.
                    hero.EquipItem(GetItemEquipIndex() + 1, EquipComplete);
                    item.Remove(1, RemoveComplete);

                    ItemEquipBoard._UpdateAttribute(item.Info.Attributes);
                    ItemEquipBoard.ShowTextAttributes(hero);

                    hero.UpdateItemSlotStatus();
                    CUserCache.MemCache_RefreshEquipBoard();

                    // Saves tutorial checkpoint 40000 only while the tutorial value is below it.
                    if (JUserProfile.Instance.IsTutorial() && JUserProfile.Instance.Tutorial < 40000)
                    {
                        CTutorialManager.Instance.SaveTutorialCheckPoint(40000, false);
                    }

                    // Queues an online action carrying the hero ID and the one-based slot index,
                    // the same value as GetItemEquipIndex() + 1.
                    JOnlineAction OA = new JOnlineAction();
                    OA.Action = EOnlineAction.CharacterEquipItem;
                    OA.Data["heroID"] = hero._ID;
                    OA.Data["itemIndex"] = CUserCache.MemCache_HeroSelectionEquipIndex + 1;
                    JAccount.Instance.AddOnlineAction(OA);

                    // ListItemInfo is indexed from zero. Turning the effect object off and then on
                    // restarts the effect on that slot's button.
                    GameObject FX = CGameUtility.FindObject(ItemEquipBoard.ListItemInfo()[GetItemEquipIndex()].ItemButton.gameObject, "FX_UI_HeroInfo_Item");
                    FX.SetActive(false);
                    FX.SetActive(true);
                }
            }

            ItemEquipBoard.RefreshSlotsItem();
        }
    }

    private void _OnSaveProfileComplete(bool isOK)
    {
        CUGUIManager.Instance.HideLoading();
    }

    private void OnClickCancelEquipItem(PointerEventData arg0)
    {
        HidePopup(false);
    }

    private void OnClickConfirm(PointerEventData arg0)
    {
        HidePopup(false);
    }

    /// <summary>
    /// Slides this panel left and removes its listeners, which dims the buttons, before the recipe
    /// panel is shown. Board is set so Escape calls the recipe's exit.
    /// </summary>
    private void OnClickShowRecipe(PointerEventData arg0)
    {
        itemEquipPopupAnimator.Play("ItemPopupPanel_slide_left");
        RemoveEquipPopupListener();
        ShowItemRecipePanel();
        board = BoardItem.Recipe;
    }

    private void OnClickFindItem(PointerEventData arg0)
    {
        // Unlike the recipe path, this path also hides the dark background layer.
        LayerBackgroundEquipPopupPanel.SetActive(false);
        itemEquipPopupAnimator.Play("ItemPopupPanel_slide_left");
        RemoveEquipPopupListener();
        ShowItemFindingPanel();
        board = BoardItem.Find;
    }

    public string GetItemEquipID()
    {
        return CUserCache.MemCache_HeroSelectionEquipItemID;
    }

    public JCharacter GetChosenChar()
    {
        // Fetches the hero from the profile list on every call, using the cached selection index.
        return JUserProfile.Instance.ListHero[CUserCache.MemCache_CharacterSelectionIndex];
    }

    public JCharacterInfo GetChosenCharInfo()
    {
        return GetChosenChar().Info;
    }

    public int GetChosenCharCurrentGrade()
    {
        return GetChosenChar().Grade;
    }

    public string[] GetCurrentGradeItemList()
    {
        // Returns the item IDs that the hero's info lists for the hero's current grade.
        return GetChosenCharInfo().GetGradeItemIDs(GetChosenCharCurrentGrade());
    }
}
