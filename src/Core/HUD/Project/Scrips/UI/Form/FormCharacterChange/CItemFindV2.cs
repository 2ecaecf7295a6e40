/*
 * Runs the item-find panel inside a character equipment popup: it shows tracking icons for the
 * items in a recipe chain and up to three campaign nodes where the current item drops, and lets
 * the player open one of those nodes. A caller is expected to run OnInit once to look up the child
 * objects, then supply the equip popup, recipe view, find ID and tracking list through the
 * setters, and then call OnEnter. OnEnter binds every click listener and fills the panel from that
 * shared state. HideFindPanel and OnInvisible remove the listeners again, and click handlers hand
 * control back to the equip popup or the recipe view.
 */
using System.Collections.Generic;
using MOBA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CItemFindV2
{
    #region Field

    private GameObject ParentPanel;
    public GameObject ItemFindPanel;

    #region ItemFind

    private Image itemFindBackground;
    private GameObject LayerBackgroundEquipPopupPanel;

    private GameObject ItemTrackingIconPanel;
    private Image itemTrackingBackground;
    /// <summary>
    /// Parallel lists indexed by icon slot 0 to 3: slot i holds the button, its Image and the item
    /// ID it currently shows.
    /// </summary>
    private List<CUGUIButtonBasic> itemTrackingIconBtnList = new List<CUGUIButtonBasic>();
    private List<string> itemTrackingIconIDList = new List<string>();
    private List<Image> itemTrackingImageList = new List<Image>();

    private GameObject ItemFindInfoPanel;
    private GameObject MainItemPanel;
    private GameObject LocationPanel;

    private GameObject ItemFindConfirmPanel;
    private CUGUIButton ItemBackBtn;

    private CItemEquipPopupV2 itemEquipPopup;
    private string itemFindID;

    private CItemRecipeV2 itemRecipeIns;
    /// <summary>
    /// Positions line up with the tracking icon slots; an empty string marks a position with no
    /// item.
    /// </summary>
    private List<string> itemRecipeTrackingIDList;

    #endregion

    #region Animation

    private Animator itemFindAnimator;

    #endregion

    #region Recipe and Find multi farming

    private CUGUIButton Place_1;
    private CUGUIButton Place_2;
    private CUGUIButton Place_3;
    private JItemInfo itemInfo;
    /// <summary>
    /// Node data for the first three drop locations, filled by OnEnter and read by OnClickPlace
    /// according to which button was pressed.
    /// </summary>
    private JNodeInfo nodeInfo_0, nodeInfo_1, nodeInfo_2;

    #endregion

    #endregion

    #region Custom Method

    /// <summary>
    /// When true, leaving this panel by back or exit re-registers the equip popup's listeners and
    /// re-enables its layer background.
    /// </summary>
    private bool doAddItemRecipeListeners = true;

    public bool GetDoAddItemRecipeListeners()
    {
        return doAddItemRecipeListeners;
    }

    public void SetDoAddItemRecipeListeners(bool doAddItemRecipeListeners)
    {
        this.doAddItemRecipeListeners = doAddItemRecipeListeners;
    }

    /// <summary>
    /// Keeps the caller's list object itself and edits it in place: an empty list gets one empty
    /// slot, then the first empty slot is filled with the current find ID. For example, ["A", "",
    /// ""] with find ID "X" becomes ["A", "X", ""]. Entries after the first empty slot are left
    /// alone.
    /// </summary>
    public void SetItemRecipeTrackingIDList(List<string> itemRecipeTrackingIDList)
    {
        if (itemRecipeTrackingIDList.Count == 0)
        {
            itemRecipeTrackingIDList.Add(string.Empty);
        }

        this.itemRecipeTrackingIDList = itemRecipeTrackingIDList;

        for (var i = 0; i < this.itemRecipeTrackingIDList.Count; i++)
        {
            if (this.itemRecipeTrackingIDList[i].Equals(string.Empty))
            {
                this.itemRecipeTrackingIDList[i] = GetItemFindID();
                break;
            }
        }
    }

    public CItemRecipeV2 GetItemRecipe()
    {
        return itemRecipeIns;
    }

    public void SetItemRecipe(CItemRecipeV2 itemRecipeIns)
    {
        this.itemRecipeIns = itemRecipeIns;
    }

    public CItemEquipPopupV2 GetItemEquipPopup()
    {
        return itemEquipPopup;
    }

    public void SetItemEquipPopup(CItemEquipPopupV2 itemEquipPopup)
    {
        this.itemEquipPopup = itemEquipPopup;
    }

    public Animator GetItemFindAnimator()
    {
        return itemFindAnimator;
    }

    /// <summary>
    ///     Init item find panel.
    /// </summary>
    /// <param name="popupPanel"></param>
    public void OnInit(GameObject popupPanel)
    {
        // Only looks up child objects by name and caches their components; no listeners are bound
        // here, so OnEnter must follow before the panel responds to clicks.
        ParentPanel = popupPanel;

        ItemFindPanel = CGameUtility.FindObject(ParentPanel, "ItemFind");
        Place_1 = CGameUtility.FindObject(ItemFindPanel, "Place_1").GetComponent<CUGUIButton>();
        Place_2 = CGameUtility.FindObject(ItemFindPanel, "Place_2").GetComponent<CUGUIButton>();
        Place_3 = CGameUtility.FindObject(ItemFindPanel, "Place_3").GetComponent<CUGUIButton>();
        LayerBackgroundEquipPopupPanel = CGameUtility.FindObject(ItemFindPanel, "layerImage");

        itemFindAnimator = ItemFindPanel.GetComponent<Animator>();

        InitItemTrackingIcon();
        InitItemFindInfo();
        InitItemFindConfirm();
    }

    /// <summary>
    ///     Init item tracking icon panel.
    /// </summary>
    private void InitItemTrackingIcon()
    {
        // Clearing first keeps the three lists at exactly four entries, in step, even if OnInit
        // runs more than once.
        itemTrackingIconBtnList.Clear();
        itemTrackingImageList.Clear();
        itemTrackingIconIDList.Clear();

        ItemTrackingIconPanel = CGameUtility.FindObject(ItemFindPanel, "ItemTrackingIcon");
        itemTrackingBackground = CGameUtility.FindObject(ItemTrackingIconPanel, "BackgroundImage").GetComponent<Image>();

        for (var i = 0; i < 4; i++)
        {
            itemTrackingIconBtnList.Add(CGameUtility.FindObject(ItemTrackingIconPanel, "ItemFindTrackingIcon_" + i)
                .GetComponent<CUGUIButtonBasic>());
            itemTrackingImageList.Add(itemTrackingIconBtnList[i].GetComponent<Image>());

            // Slots start with no item, so SetTrackingIcon only overwrites slots that the tracking
            // list actually uses.
            itemTrackingIconIDList.Add(string.Empty);
        }
    }

    /// <summary>
    ///     Init item find info panel.
    /// </summary>
    private void InitItemFindInfo()
    {
        ItemFindInfoPanel = CGameUtility.FindObject(ItemFindPanel, "ItemFindInfo");
        MainItemPanel = CGameUtility.FindObject(ItemFindInfoPanel, "MainItem");
        LocationPanel = CGameUtility.FindObject(ItemFindInfoPanel, "Location");
    }

    /// <summary>
    ///     init item find confirm panel.
    /// </summary>
    private void InitItemFindConfirm()
    {
        ItemFindConfirmPanel = CGameUtility.FindObject(ItemFindPanel, "ItemFindConfirm");
        ItemBackBtn = CGameUtility.FindObject(ItemFindConfirmPanel, "BackBtn").GetComponent<CUGUIButton>();
    }

    /// <summary>
    ///     Show item find panel.
    /// </summary>
    public void OnEnter()
    {
        // Reads itemFindID and itemRecipeTrackingIDList, so both setters need to have been called
        // since OnInit. Every AddListener here is paired with a RemoveAllListeners in OnInvisible,
        // which keeps repeated enter and hide cycles from stacking handlers.
        ParentPanel.SetActive(true);
        ItemFindPanel.SetActive(true);

        CUGUIManager.Instance.AddUGUIComponent(ItemBackBtn.gameObject);
        ItemBackBtn.OnButtonClick.AddListener(OnClickBack);

        //Add listener 
        Place_1.OnButtonClick.AddListener(OnClickPlace);
        Place_2.OnButtonClick.AddListener(OnClickPlace);
        Place_3.OnButtonClick.AddListener(OnClickPlace);

        LayerBackgroundEquipPopupPanel.GetComponent<CUGUIButtonBasic>().OnButtonClick.AddListener(OnClickExit);

        // The icon buttons are also registered with the UGUI manager, and OnInvisible unregisters
        // them.
        for (var i = 0; i < itemTrackingIconBtnList.Count; i++)
        {
            CUGUIManager.Instance.AddUGUIComponent(itemTrackingIconBtnList[i].gameObject);
            itemTrackingIconBtnList[i].OnButtonClick.AddListener(OnClickFindItemTrackingIcon);
        }

        SetTrackingIcon();
        SetFindInfo();

        // All three place buttons are first hidden and disabled, so a button left over from a
        // previously shown item cannot stay visible.
        Place_1.SetInteractable(false);
        Place_2.SetInteractable(false);
        Place_3.SetInteractable(false);

        Place_1.gameObject.SetActive(false);
        Place_2.gameObject.SetActive(false);
        Place_3.gameObject.SetActive(false);

        itemInfo = CDataManager.Instance.GetItemInfo(itemFindID);
        // The number of drop locations decides which buttons appear. For example, a list with two
        // entries shows and enables Place_1 and Place_2, while Place_3 stays hidden.
        if (null != itemInfo && null != itemInfo.ListDropLocation)
        {
            if (itemInfo.ListDropLocation.Count > 0)
            {
                nodeInfo_0 = CDataManager.Instance.GetNodeInfo(itemInfo.ListDropLocation[0]);

                Place_1.gameObject.SetActive(true);
                Place_1.GetComponentInChildren<Text>().text = nodeInfo_0.Name;
                Place_1.SetInteractable(true);
            }

            if (itemInfo.ListDropLocation.Count > 1)
            {
                nodeInfo_1 = CDataManager.Instance.GetNodeInfo(itemInfo.ListDropLocation[1]);

                Place_2.gameObject.SetActive(true);
                Place_2.GetComponentInChildren<Text>().text = nodeInfo_1.Name;
                Place_2.SetInteractable(true);
            }

            if (itemInfo.ListDropLocation.Count > 2)
            {
                nodeInfo_2 = CDataManager.Instance.GetNodeInfo(itemInfo.ListDropLocation[2]);

                Place_3.gameObject.SetActive(true);
                Place_3.GetComponentInChildren<Text>().text = nodeInfo_2.Name;
                Place_3.SetInteractable(true);
            }
        }
    }

    /// <summary>
    ///     Hide item find panel.
    /// </summary>
    public void OnInvisible()
    {
        // HideFindPanel deactivates only ItemFindPanel, so ParentPanel is still active here and
        // the listener cleanup runs; while ParentPanel is inactive nothing is removed.
        if (null != ParentPanel && ParentPanel.activeSelf)
        {
            //remove all button UGUI
            CUGUIManager.Instance.RemoveUGUIComponent(ItemBackBtn.gameObject);
            ItemBackBtn.OnButtonClick.RemoveAllListeners();
            Place_1.OnButtonClick.RemoveAllListeners();
            Place_2.OnButtonClick.RemoveAllListeners();
            Place_3.OnButtonClick.RemoveAllListeners();

            LayerBackgroundEquipPopupPanel.GetComponent<CUGUIButtonBasic>().OnButtonClick.RemoveAllListeners();

            for (var i = 0; i < itemTrackingIconBtnList.Count; i++)
            {
                CUGUIManager.Instance.RemoveUGUIComponent(itemTrackingIconBtnList[i].gameObject);
                itemTrackingIconBtnList[i].OnButtonClick.RemoveAllListeners();
            }
        }
    }

    /// <summary>
    ///     When you clicked one of the place buttons.
    /// </summary>
    /// <param name="arg0">Arg0.</param>
    private void OnClickPlace(PointerEventData arg0)
    {
        JNodeInfo selectedNodeInfo;

        // The pressed object's name selects the node. "Place_2" and "Place_3" map to nodes 1 and
        // 2, and any other name, including "Place_1", falls back to node 0.
        var name = arg0.pointerPress.name;
        switch (name)
        {
            case "Place_2":
                selectedNodeInfo = nodeInfo_1;
                break;
            case "Place_3":
                selectedNodeInfo = nodeInfo_2;
                break;
            default:
                selectedNodeInfo = nodeInfo_0;
                break;
        }

        var campaignNode = JUserProfile.Instance.Campaign.GetNode(selectedNodeInfo._ID);
        // A node that is missing from the player's campaign data or has a negative star count
        // counts as not yet available. A one-button dialog is shown and the method returns with
        // every panel left as it was.
        if (campaignNode == null || campaignNode.Star < 0)
        {
            var temPopup =
                (CDialog1ButtonPopup) CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty);
            var title = "Chapter node not found";
            var content = "Chapter node hasn't been available yet";
            var textBtn = "Confirm";
            temPopup.SetContent(title, content, textBtn);
            return;
        }

        //Show animationUI
        itemEquipPopup.GetItemEquipAnimator().Play("ItemPopupPanel_slide_left_to_center");
        HideFindPanel();
        HideRecipePanel();
        itemEquipPopup.HidePopup(false);

        //Show pve popup
        CUserCache.SetGameMode(EGameMode.Campaign);

        // The item, chapter and node are cached in CUserCache first. The delegate then fills the
        // NodeInfoPanel with the selected node and its stars when ShowPanelOfScene invokes it.
        if (null != selectedNodeInfo)
        {
            CUserCache.SetIDItemFind(itemInfo._ID);
            CUserCache.SetCampaignCurrentChapter(selectedNodeInfo.Chapter);
            CUserCache.SetCampaignCurrentNodeID(selectedNodeInfo._ID);
            CUGUIManager.Instance.ShowPanelOfScene("NodeInfoPanel", delegate()
            {
                var popupPanel = (CNodeInfoPanel) CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                popupPanel.SetNornalCampaignNodeInfo(selectedNodeInfo);
                popupPanel.SetNodeInfo(selectedNodeInfo);
                if (null != campaignNode)
                    popupPanel.SetStars(campaignNode.Star);
                else
                    popupPanel.SetStars(0);
                popupPanel.InitTabStatus();
            }, true);
        }
    }

    /// <summary>
    ///     When you clicked back button.
    /// </summary>
    /// <param name="arg0">Arg0.</param>
    public void OnClickBack(PointerEventData arg0)
    {
        // The slide animation on the equip popup plays depending on the state of the recipe panel.
        // The find panel is then hidden and, if the flag allows, the equip popup regains its
        // listeners and layer background.
        var itemRecipePanel = itemRecipeIns.GetItemRecipePanel();
        if (null == itemRecipePanel ||
            (null != itemRecipePanel == itemRecipePanel.activeInHierarchy == false))
            itemEquipPopup.GetItemEquipAnimator().Play("ItemPopupPanel_slide_left_to_center");

        HideFindPanel();
        // Both calls are skipped when the owner has turned the flag off.
        if (doAddItemRecipeListeners)
        {
            itemEquipPopup.AddEquipPopupListener();
            itemEquipPopup.EnableLayerBackground(true);
        }
    }

    /// <summary>
    ///     When you clicked exit button.
    /// </summary>
    /// <param name="arg0">Arg0.</param>
    private void OnClickExit(PointerEventData arg0)
    {
        // Plays the slide animation only when the recipe panel is missing or inactive in the
        // hierarchy. Unlike OnClickBack, it also hides the equip popup and its recipe panel, so
        // the whole popup closes.
        if (null == itemRecipeIns.GetItemRecipePanel() ||
            (null != itemRecipeIns.GetItemRecipePanel() && !itemRecipeIns.GetItemRecipePanel().activeInHierarchy))
            itemEquipPopup.GetItemEquipAnimator().Play("ItemPopupPanel_slide_left_to_center");
        HideFindPanel();
        if (doAddItemRecipeListeners)
        {
            itemEquipPopup.AddEquipPopupListener();
            itemEquipPopup.EnableLayerBackground(true);
        }

        itemEquipPopup.HidePopup(false);
        itemEquipPopup.ItemRecipe.HideRecipePanel();
    }

    /// <summary>
    ///     When you clicked one of icons in item tracking icon panel.
    /// </summary>
    /// <param name="arg0">Arg0.</param>
    private void OnClickFindItemTrackingIcon(PointerEventData arg0)
    {
        // The slot index comes from the object's name. For example, "ItemFindTrackingIcon_2"
        // splits into ["ItemFindTrackingIcon", "2"], which gives index 2, and the item ID is read
        // from that slot.
        var itemNamePart = arg0.pointerEnter.name.Split('_');
        var index = int.Parse(itemNamePart[1]);
        var itemID = itemTrackingIconIDList[index];

        // Clicking the icon of the item already being found does nothing. Any other icon closes
        // this panel and points the recipe view at that slot and item.
        if (!itemID.Equals(GetItemFindID()))
        {
            HideFindPanel();

            itemRecipeIns.SetTrackingIconByIndex(index);
            itemRecipeIns.SetRecipeInfo(itemID);
        }
    }

    /// <summary>
    /// Position i of the tracking list fills icon slot i, of which InitItemTrackingIcon creates
    /// four. Empty entries leave their slot untouched, and ResetVariable has already hidden that
    /// slot.
    /// </summary>
    private void SetTrackingIcon()
    {
        for (var i = 0; i < itemRecipeTrackingIDList.Count; i++)
        {
            if (!itemRecipeTrackingIDList[i].Equals(string.Empty))
            {
                itemTrackingIconIDList[i] = itemRecipeTrackingIDList[i];
                itemTrackingImageList[i].sprite = CUGUIAssetManager.LoadItemIcon(itemTrackingIconIDList[i]);
                itemTrackingIconBtnList[i].gameObject.SetActive(true);
            }
        }
    }

    #region Data

    private void SetFindInfo()
    {
        var itemID = GetItemFindID();
    }

    private void FillFindData(Dictionary<string, object> Find, List<Dictionary<string, object>> subItemList)
    {
    }
    #endregion

    /// <summary>
    ///     Hide ItemFind Popup.
    /// </summary>
    public void HideFindPanel()
    {
        // The order matters: the panel is deactivated first, then OnInvisible removes its
        // listeners while ParentPanel is still active, then ResetVariable hides the icons.
        ItemFindPanel.SetActive(false);
        OnInvisible();
        ResetVariable();
    }

    public void HideRecipePanel()
    {
        itemRecipeIns.HideRecipePanel();
    }

    /// <summary>
    ///     Reset variable.
    /// </summary>
    private void ResetVariable()
    {
        // Only hides the icon buttons; their stored IDs and sprites remain until SetTrackingIcon
        // overwrites them on the next OnEnter.
        for (var i = 0; i < itemTrackingIconBtnList.Count; i++) itemTrackingIconBtnList[i].gameObject.SetActive(false);
    }

    public string GetItemFindID()
    {
        return itemFindID;
    }

    public void SetItemFindID(string itemID)
    {
        itemFindID = itemID;
    }

    public JCharacter GetChosenChar()
    {
        // The chosen character comes from the equip popup, so SetItemEquipPopup must have been
        // called before this or the helpers below are used.
        return itemEquipPopup.GetChosenChar();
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
        // Looks up the item IDs defined for the character's current grade on the chosen
        // character's info.
        return GetChosenCharInfo().GetGradeItemIDs(GetChosenCharCurrentGrade());
    }
    #endregion
}
