/*
 * Runs the item recipe popup that sits beside the equip popup. OnInit finds the widgets once and
 * fills parallel lists of slot buttons, images, quantity texts and item ids. OnEnter wires the
 * buttons, records the current recipe id in the first free tracking icon, and shows the main item
 * together with the sub-item panel that matches the ingredient count. Clicking an ingredient
 * either drills into that ingredient's recipe, adding a tracking icon, or hands an item without a
 * recipe to the item find panel; clicking a tracking icon steps back to it. Crafting checks the
 * profile's quantities and sends a CraftItem online action. Hiding removes the listeners and
 * empties the lists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class CItemRecipeV2{
    /// <summary>
    /// Number of tracking icon slots, found as ItemRecipeTrackingIcon_0 through
    /// ItemRecipeTrackingIcon_3.
    /// </summary>
    private const int ITEM_TRACKING_ICON_MAX = 4;
    /// <summary>
    /// Slot counts of the four sub-item panels; SetRecipeInfo shows the panel whose count equals
    /// the number of recipe ingredients.
    /// </summary>
    private const int ONE_SUB_ITEM_MAX = 1;
    private const int TWO_SUB_ITEM_MAX = 2;
    private const int THREE_SUB_ITEM_MAX = 3;
    private const int FOUR_SUB_ITEM_MAX = 4;

    private GameObject ParentPanel;                             //關聯式介面
    private GameObject ItemRecipePanel;                         //關聯式介面

    #region Item Recipe Component
    //BackgroundImage
    //Title
    // ItemTrackingIcon
    // ItemRecipeInfo
    // ItemRecipeCost
    // ItemRecipeConfirm
    #endregion

    #region Item Recipe Component 1 部分
    //背景
    private Image itemRecipeBackground;
    /// <summary>
    /// Its button closes the whole popup through OnClickExit.
    /// </summary>
    private GameObject LayerBackgroundEquipPopupPanel;

    private GameObject ItemTrackingIconPanel;                   //合成歷程
    private Image itemTrackingBackground;
    /// <summary>
    /// The button, id and image lists run in parallel, so one index means the same tracking slot in
    /// all three.
    /// </summary>
    private List<CUGUIButtonBasic> itemTrackingIconBtnList = new List<CUGUIButtonBasic>();
    private List<string> itemTrackingIconIDList = new List<string>();
    private List<Image> itemTrackingImageList = new List<Image>();
    #endregion

    #region Item Recipe Component 2 部分
    private GameObject ItemRecipeInfoPanel;                     //合成配方列表

    private GameObject MainItemPanel;
    private Image MainItemImage;
    
    private GameObject OneSubItemPanel;
    /// <summary>
    /// Each entry maps "Image" to the slot's Image and "Quantity" to its quantity Text, in the same
    /// order as the matching button and id lists.
    /// </summary>
    private List<Dictionary<string, object>> OneSubItemInfoList = new List<Dictionary<string, object>>();
    private List<CUGUIButtonBasic> OneSubItemBtnList = new List<CUGUIButtonBasic>();
    private List<string> OneSubItemIDList = new List<string>();
    
    private GameObject TwoSubItemPanel;
    private List<Dictionary<string, object>> TwoSubItemInfoList = new List<Dictionary<string, object>>();
    private List<CUGUIButtonBasic> TwoSubItemBtnList = new List<CUGUIButtonBasic>();
    private List<string> TwoSubItemIDList = new List<string>();

    private GameObject ThreeSubItemPanel;
    private List<Dictionary<string, object>> ThreeSubItemInfoList = new List<Dictionary<string, object>>();
    private List<CUGUIButtonBasic> ThreeSubItemBtnList = new List<CUGUIButtonBasic>();
    private List<string> ThreeSubItemIDList = new List<string>();

    private GameObject FourSubItemPanel;
    private List<Dictionary<string, object>> FourSubItemInfoList = new List<Dictionary<string, object>>();
    private List<CUGUIButtonBasic> FourSubItemBtnList = new List<CUGUIButtonBasic>();
    private List<string> FourSubItemIDList = new List<string>();

    /// <summary>
    /// Scratch dictionary used while InitSubItemList builds the entries.
    /// </summary>
    private Dictionary<string, object> subItemDic = new Dictionary<string, object>();

    /// <summary>
    /// Id of the item whose recipe is on screen; it must be set through SetItemRecipeID before
    /// OnEnter.
    /// </summary>
    private string itemRecipeID = string.Empty;
    /// <summary>
    /// Ingredient id mapped to required amount, taken from the item info in SetRecipeInfo;
    /// FillRecipeData and IsAbleToCraft both read it.
    /// </summary>
    private Dictionary<string, object> itemRecipeDic = new Dictionary<string, object>();
    #endregion

    #region Item Recipe Component 3 部分
    private GameObject ItemRecipeCostPanel;                     //金幣
    private Image itemRecipeCostImage;
    private Text itemRecipeCostText;
    #endregion

    #region Item Recipe Component 4 部分
    private GameObject ItemRecipeConfirmPanel;                  //確認取消 製作
    private CUGUIButton itemCancelRecipeBtn;
    private Text itemCancleRecipeBtnText;
    private CUGUIButton itemCraftBtn;
    private Text itemCraftBtnText;
    #endregion

    //關聯式介面
    private CItemEquipPopupV2 itemEquipPopup;

    private CItemFindV2 itemFindIns;
    private Animator itemRecipeAnimator;

    public CItemRecipeV2(){

    }

    #region Main Function
    public CItemFindV2 GetItemFind(){
        return itemFindIns;
    }

    public void SetItemFind(CItemFindV2 itemFindIns) {
        this.itemFindIns = itemFindIns;
    }

    public string GetItemRecipeID(){
        return itemRecipeID;
    }

    public void SetItemRecipeID(string itemID){
        this.itemRecipeID = itemID;
    }

    public CItemEquipPopupV2 GetItemEquipPopup(){
        return itemEquipPopup;
    }

    public void SetItemEquipPopup(CItemEquipPopupV2 itemEquipPopup){
        this.itemEquipPopup = itemEquipPopup;
    }

    public GameObject GetItemRecipePanel() {
        return ItemRecipePanel;
    }

    public Animator GetItemRecipeAnimator(){
        return itemRecipeAnimator;
    }
    #endregion

    /// <summary>
    /// Must run before OnEnter. The Init helpers append to the slot lists, and ResetVariable
    /// empties those lists when the panel hides, so it has to run again before each later OnEnter.
    /// </summary>
    public void OnInit(GameObject popupPanel){
        ParentPanel = popupPanel;
        ItemRecipePanel = CGameUtility.FindObject(ParentPanel, "ItemRecipe");
        itemRecipeAnimator = ItemRecipePanel.GetComponent<Animator>();

        LayerBackgroundEquipPopupPanel = CGameUtility.FindObject(ItemRecipePanel, "layerImage");

        InitItemTrackingIcon();

        InitItemRecipeInfo();

        InitItemRecipeCost();

        InitItemRecipeConfirm();
    }

    private void InitItemTrackingIcon(){
        ItemTrackingIconPanel = CGameUtility.FindObject(ItemRecipePanel, "ItemTrackingIcon");
        itemTrackingBackground = CGameUtility.FindObject(ItemTrackingIconPanel, "BackgroundImage").GetComponent<Image>();

        // The number after the underscore in each slot name is what OnClickTrackingIcon parses
        // back as the list index.
        for (int i = 0; i < ITEM_TRACKING_ICON_MAX; i++){
            itemTrackingIconBtnList.Add(CGameUtility.FindObject(ItemTrackingIconPanel, "ItemRecipeTrackingIcon_" + i).GetComponent<CUGUIButtonBasic>());
            itemTrackingImageList.Add(itemTrackingIconBtnList[i].GetComponent<Image>());
            itemTrackingIconIDList.Add(string.Empty);
        }
    }

    private void InitItemRecipeInfo(){
        ItemRecipeInfoPanel = CGameUtility.FindObject(ItemRecipePanel, "ItemRecipeInfo");

        MainItemPanel = CGameUtility.FindObject(ItemRecipeInfoPanel, "MainItem");
        MainItemImage = CGameUtility.FindObject(MainItemPanel, "MainItemImage").GetComponent<Image>();

        OneSubItemPanel = CGameUtility.FindObject(ItemRecipeInfoPanel, "OneSubItem");
        TwoSubItemPanel = CGameUtility.FindObject(ItemRecipeInfoPanel, "TwoSubItem");
        ThreeSubItemPanel = CGameUtility.FindObject(ItemRecipeInfoPanel, "ThreeSubItem");
        FourSubItemPanel = CGameUtility.FindObject(ItemRecipeInfoPanel, "FourSubItem");

        InitSubItemList("One_SubItem", ONE_SUB_ITEM_MAX, OneSubItemPanel, OneSubItemInfoList, OneSubItemBtnList, OneSubItemIDList);
        InitSubItemList("Two_SubItem", TWO_SUB_ITEM_MAX, TwoSubItemPanel, TwoSubItemInfoList, TwoSubItemBtnList, TwoSubItemIDList);
        InitSubItemList("Three_SubItem", THREE_SUB_ITEM_MAX, ThreeSubItemPanel, ThreeSubItemInfoList, ThreeSubItemBtnList, ThreeSubItemIDList);
        InitSubItemList("Four_SubItem", FOUR_SUB_ITEM_MAX, FourSubItemPanel, FourSubItemInfoList, FourSubItemBtnList, FourSubItemIDList);
    }

    /// <summary>
    /// Finds objects named after the prefix, such as "Two_SubItem_0" and "Two_SubItem_1".
    /// OnClickSubItem splits these names on '_' and reads the first part as the panel and the third
    /// as the slot index.
    /// </summary>
    private void InitSubItemList(string subItemListName, int count, GameObject subItemPanel, List<Dictionary<string, object>> subItemInfoList, List<CUGUIButtonBasic> subItemBtnList, List<string> subItemIDList){
        GameObject subItemDetailPanel = null;
        subItemDic = new Dictionary<string, object>();

        for (int i = 0; i < count; i++){
            subItemDetailPanel = CGameUtility.FindObject(subItemPanel, subItemListName + "_" + i);
            subItemDic = new Dictionary<string, object>();
            subItemDic.Add("Image", subItemDetailPanel.GetComponent<Image>());
            subItemDic.Add("Quantity", CGameUtility.FindObject(subItemDetailPanel, "Quantity").GetComponent<Text>());
            subItemInfoList.Add(subItemDic);
            subItemBtnList.Add(subItemDetailPanel.GetComponent<CUGUIButtonBasic>());
            subItemIDList.Add(string.Empty);
        }
    }

    private void InitItemRecipeCost(){
        ItemRecipeCostPanel = CGameUtility.FindObject(ItemRecipePanel, "ItemRecipeCost");
        itemRecipeCostImage = CGameUtility.FindObject(ItemRecipeCostPanel, "BackgroundImage").GetComponent<Image>();
        itemRecipeCostText = CGameUtility.FindObject(ItemRecipeCostPanel, "Cost").GetComponent<Text>();
    }

    private void InitItemRecipeConfirm(){
        ItemRecipeConfirmPanel = CGameUtility.FindObject(ItemRecipePanel, "ItemRecipeConfirm");
        itemCancelRecipeBtn = CGameUtility.FindObject(ItemRecipeConfirmPanel, "CancelRecipeBtn").GetComponent<CUGUIButton>();
        itemCancleRecipeBtnText = CGameUtility.FindObject(itemCancelRecipeBtn.gameObject, "Text").GetComponent<Text>();
        itemCraftBtn = CGameUtility.FindObject(ItemRecipeConfirmPanel, "CraftBtn").GetComponent<CUGUIButton>();
        itemCraftBtnText = CGameUtility.FindObject(itemCraftBtn.gameObject, "Text").GetComponent<Text>();
    }

    /// <summary>
    /// Called at the end of OnEnter, so the button labels follow the language at the moment the
    /// panel opens.
    /// </summary>
    private void Localize(){
        itemCraftBtnText.text = CLanguageManager.LoadKey("txtCraft");
        itemCancleRecipeBtnText.text = CLanguageManager.LoadKey("txtCancel");
    }

    //=====================================================================================================================
    //進入視窗(開始)
    public void OnEnter(){
        // The parents are activated first so that AddTrackingIcon's activeInHierarchy test below
        // depends on the slot's own active flag. Listeners come next, then the entry item goes
        // onto the tracking row and its recipe is drawn. SetItemEquipPopup and SetItemFind must
        // have been called before this.
        ParentPanel.SetActive(true);
        ItemRecipePanel.SetActive(true);

        itemCancelRecipeBtn.OnButtonClick.AddListener(OnClickCancel);
        itemCraftBtn.OnButtonClick.AddListener(OnClickCraft);

        AddTrackingGUIComponent();

        AddSubItemBtnGUIComponent(OneSubItemBtnList, OnClickSubItem);
        AddSubItemBtnGUIComponent(TwoSubItemBtnList, OnClickSubItem);
        AddSubItemBtnGUIComponent(ThreeSubItemBtnList, OnClickSubItem);
        AddSubItemBtnGUIComponent(FourSubItemBtnList, OnClickSubItem);

        // Uses the same component that OnInvisible later strips with RemoveAllListeners.
        LayerBackgroundEquipPopupPanel.GetComponent<CUGUIButtonBasic>().OnButtonClick.AddListener(OnClickExit);

        AddTrackingIcon();

        SetRecipeInfo(itemRecipeID);

        Localize();
    }

    /// <summary>
    /// Runs only while the parent panel is active, and it removes all listeners, including any that
    /// other code added to these buttons.
    /// </summary>
    public void OnInvisible() {
        if (ParentPanel != null && ParentPanel.activeSelf) {
            itemCancelRecipeBtn.OnButtonClick.RemoveAllListeners();
            itemCraftBtn.OnButtonClick.RemoveAllListeners();

            RemoveTrackingGUIComponent();

            RemoveSubItemBtnGUIComponent(OneSubItemBtnList);
            RemoveSubItemBtnGUIComponent(TwoSubItemBtnList);
            RemoveSubItemBtnGUIComponent(ThreeSubItemBtnList);
            RemoveSubItemBtnGUIComponent(FourSubItemBtnList);
            LayerBackgroundEquipPopupPanel.GetComponent<CUGUIButtonBasic>().OnButtonClick.RemoveAllListeners();
        }
    }

    private void AddTrackingGUIComponent(){
        for (int i = 0; i < itemTrackingIconBtnList.Count; i++){
            itemTrackingIconBtnList[i].OnButtonClick.AddListener(OnClickTrackingIcon);
        }
    }

    /// <summary>
    /// Each sub-item button is registered with CUGUIManager before its click listener is added;
    /// RemoveSubItemBtnGUIComponent undoes both.
    /// </summary>
    private void AddSubItemBtnGUIComponent(List<CUGUIButtonBasic> subItemBtnList, UnityEngine.Events.UnityAction<PointerEventData> OnClickSubItem){
        for (int i = 0; i < subItemBtnList.Count; i++){
            CUGUIManager.Instance.AddUGUIComponent(subItemBtnList[i].gameObject);
            subItemBtnList[i].OnButtonClick.AddListener(OnClickSubItem);
        }
    }

    private void RemoveTrackingGUIComponent(){
        for (int i = 0; i < itemTrackingIconBtnList.Count; i++){
            itemTrackingIconBtnList[i].OnButtonClick.RemoveAllListeners();
        }
    }

    private void RemoveSubItemBtnGUIComponent(List<CUGUIButtonBasic> subItemBtnList){
        for (int i = 0; i < subItemBtnList.Count; i++){
            CUGUIManager.Instance.RemoveUGUIComponent(subItemBtnList[i].gameObject);
            subItemBtnList[i].OnButtonClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Reads the slot index from the clicked object's name, so "ItemRecipeTrackingIcon_2" gives 2;
    /// the object under the pointer must carry the slot's own name. If that item has no recipe, the
    /// find panel opens and the tracking row is left as it is, but itemRecipeID has already
    /// changed.
    /// </summary>
    private void OnClickTrackingIcon(PointerEventData arg0){
        string[] names = arg0.pointerEnter.name.Split('_');
        int index = int.Parse(names[1]);

        string iconID = itemTrackingIconIDList[index];
        itemRecipeID = iconID;

        Dictionary<string, object> itemRecipeDic = CDataManager.Instance.GetItemInfo(itemRecipeID).Recipe;

        if(itemRecipeDic == null){
			ShowItemFindingPanel(itemRecipeID);
			return;
        }

        // Drops the icons after the clicked one, so the row ends at the step the player went back
        // to.
        SetTrackingIconByIndex(index);
        SetRecipeInfo(itemRecipeID);
    }

    /// <summary>
    /// Parses names such as "Three_SubItem_2" into the panel prefix "Three" and slot index 2; any
    /// other prefix falls back to the equipped item's id.
    /// </summary>
    private void OnClickSubItem(PointerEventData arg0){
        string[] names = arg0.pointerEnter.name.Split('_');
        int index = int.Parse(names[2]);

        // The previous id is kept so that an ingredient without a recipe can be shown in the find
        // panel while this panel stays on its current recipe.
        string tmpID = itemRecipeID;

        switch (names[0]){
            case "One":
                itemRecipeID = OneSubItemIDList[index];
                break;
            case "Two":
                itemRecipeID = TwoSubItemIDList[index];
                break;
            case "Three":
                itemRecipeID = ThreeSubItemIDList[index];
                break;
            case "Four":
                itemRecipeID = FourSubItemIDList[index];
                break;
            default:
                itemRecipeID = GetItemEquipID();
                break;
        }

        // Only an id found in ListItemInfo with a null Recipe is sent to the find panel; an id not
        // found there goes on to the tracking row and SetRecipeInfo.
        for (int i = 0; i < CDataManager.Instance.ListItemInfo.Count; i++){
            if(CDataManager.Instance.ListItemInfo[i]._ID.Equals(itemRecipeID) && CDataManager.Instance.ListItemInfo[i].Recipe == null){
                ShowItemFindingPanel(itemRecipeID);
                itemRecipeID = tmpID;
                return;
            }
        }

        // When all four tracking slots are already active no icon is added, but the ingredient's
        // recipe is still shown.
        AddTrackingIcon();
        SetRecipeInfo(itemRecipeID);


    }

    /// <summary>
    /// Slides the equip popup back into view, hides this panel and gives the equip popup its
    /// listeners back, while the equip popup itself stays open.
    /// </summary>
    private void OnClickCancel(PointerEventData arg0){
        itemEquipPopup.GetItemEquipAnimator().Play("ItemPopupPanel_slide_left_to_center");

        HideRecipePanel();

        itemEquipPopup.AddEquipPopupListener();
    }

    /// <summary>
    /// Same as cancel, and it also hides the equip popup.
    /// </summary>
    public void OnClickExit(PointerEventData arg0){
        itemEquipPopup.GetItemEquipAnimator().Play("ItemPopupPanel_slide_left_to_center");

        HideRecipePanel();

        itemEquipPopup.AddEquipPopupListener();

        itemEquipPopup.HidePopup(false);
    }

    //=================================================================================================================
    private void OnClickCraft(PointerEventData arg0){
        // The quantity check is made on the client against the profile's items. The loading popup
        // stays up until onCraftItemComplete hides it.
        if (IsAbleToCraft()){
            JOnlineAction onlineAction = new JOnlineAction();
            onlineAction.Action = EOnlineAction.CraftItem;
            onlineAction.Data["itemRecipeID"] = itemRecipeID;
            JAccount.Instance.AddOnlineAction(onlineAction);
            JAccount.Instance.FlushAction(onCraftItemComplete);
            CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup");
        } else{
            CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup");
            popup.SetContent(CLanguageManager.LoadKey("_main_txtNotenoughresource"), false);
        }
    }

    /// <summary>
    /// On success the recipe is redrawn so the have / need counts update. The equip popup's item
    /// info is refreshed only when the crafted item is the equipped item, and the equip board's
    /// slots are refreshed either way.
    /// </summary>
    private void onCraftItemComplete(bool obj)
    {
        CUGUIManager.Instance.HideLoading();

        if (obj) {
            SetRecipeInfo(itemRecipeID);
            if (itemRecipeID.Equals(GetItemEquipID())) {
                itemEquipPopup.SetItemInfo();
            }
            itemEquipPopup.ItemEquipBoard.RefreshSlotsItem();
            CDialog0ButtonPopup completePopup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup");
            completePopup.SetContent(CLanguageManager.LoadKey("_ch_txtCraftingCompleted"), false);
        } else {
            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup");
            popup.SetContent(CLanguageManager.LoadKey("txtError"), CLanguageManager.LoadKey("_ch_txtCraftingFailed"), CLanguageManager.LoadKey("Close"));
            return;
        }
    }

    /// <summary>
    /// Puts the current recipe id into the first inactive slot; slots fill left to right, and once
    /// all four are active nothing changes.
    /// </summary>
    private void AddTrackingIcon(){
        for (int i = 0; i < itemTrackingIconBtnList.Count; i++){
            if(!itemTrackingIconBtnList[i].gameObject.activeInHierarchy){
                itemTrackingIconBtnList[i].gameObject.SetActive(true);
                itemTrackingIconIDList[i] = itemRecipeID;
                itemTrackingImageList[i].sprite = CUGUIAssetManager.LoadItemIcon(itemRecipeID);
                break;
            }
        }
    }

    /// <summary>
    /// Hides every slot after the given index and clears its id; with four slots and index 1, slots
    /// 3 and 2 are hidden and slots 0 and 1 stay.
    /// </summary>
    public void SetTrackingIconByIndex(int index){
        for (int i = itemTrackingIconBtnList.Count - 1; i > index; i--){
            itemTrackingIconBtnList[i].gameObject.SetActive(false);
            itemTrackingIconIDList[i] = string.Empty;
        }
    }

    /// <summary>
    /// A recipe with one to four ingredients shows only the matching sub-item panel; any other
    /// count hides all four panels and leaves the slot ids as they were.
    /// </summary>
    public void SetRecipeInfo(string itemRecipeID){
        MainItemImage.sprite = CUGUIAssetManager.LoadItemIcon(itemRecipeID);

        itemRecipeDic = CDataManager.Instance.GetItemInfo(itemRecipeID).Recipe;

        switch (itemRecipeDic.Count){
            case 1:
                OneSubItemPanel.SetActive(true);
                TwoSubItemPanel.SetActive(false);
                ThreeSubItemPanel.SetActive(false);
                FourSubItemPanel.SetActive(false);

                FillRecipeData(OneSubItemInfoList, OneSubItemIDList);
                break;
            case 2:
                OneSubItemPanel.SetActive(false);
                TwoSubItemPanel.SetActive(true);
                ThreeSubItemPanel.SetActive(false);
                FourSubItemPanel.SetActive(false);

                FillRecipeData(TwoSubItemInfoList, TwoSubItemIDList);
                break;
            case 3:
                OneSubItemPanel.SetActive(false);
                TwoSubItemPanel.SetActive(false);
                ThreeSubItemPanel.SetActive(true);
                FourSubItemPanel.SetActive(false);

                FillRecipeData(ThreeSubItemInfoList, ThreeSubItemIDList);
                break;
            case 4:
                OneSubItemPanel.SetActive(false);
                TwoSubItemPanel.SetActive(false);
                ThreeSubItemPanel.SetActive(false);
                FourSubItemPanel.SetActive(true);

                FillRecipeData(FourSubItemInfoList, FourSubItemIDList);
                break;
            default:
                OneSubItemPanel.SetActive(false);
                TwoSubItemPanel.SetActive(false);
                ThreeSubItemPanel.SetActive(false);
                FourSubItemPanel.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Slots are filled in the dictionary's enumeration order, and the switch in SetRecipeInfo
    /// keeps the ingredient count within the panel's slot count. The quantity reads "have / need",
    /// such as "3 / 5", with "have" taken from the first profile item with that id, or 0 if there
    /// is none.
    /// </summary>
    private void FillRecipeData(List<Dictionary<string, object>> subItemList, List<string> subItemIDList){
        int index = -1;

        foreach (KeyValuePair<string, object> item in itemRecipeDic){
            index++;

            Image subItemImage = (Image)subItemList[index]["Image"];
            Text subItemQuantity = (Text)subItemList[index]["Quantity"];

            subItemImage.sprite = CUGUIAssetManager.LoadItemIcon(item.Key);

            subItemIDList[index] = item.Key;

            List<JItem> itemList = JUserProfile.Instance.ListItem;
            int requireAmount = int.Parse(item.Value.ToString());
            int currentAmount = 0;

            for (int i = 0; i < itemList.Count; i++){
                if(itemList[i]._ID.Equals(item.Key)){
                    currentAmount = int.Parse(itemList[i].Quantity.ToString());
                    break;
                }
            }

            subItemQuantity.text = currentAmount.ToString() + " / " + requireAmount.ToString();
        }
    }

    /// <summary>
    /// Returns false at the first ingredient whose owned amount is below the required amount, so
    /// needing 5 and having 3 fails. A recipe with no ingredients returns true.
    /// </summary>
    private bool IsAbleToCraft(){
        foreach (KeyValuePair<string, object> item in itemRecipeDic){
            List<JItem> itemList = JUserProfile.Instance.ListItem;
            int requireAmount = int.Parse(item.Value.ToString());
            int currentAmount = 0;

            for (int i = 0; i < itemList.Count; i++){
                if(itemList[i]._ID.Equals(item.Key)){
                    int tmpAmount = itemList[i].Quantity;
                    currentAmount = int.Parse(tmpAmount.ToString());
                    break;
                }
            }

            if(currentAmount < requireAmount){
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Hands over a new copy of the tracking id list, so later changes to this panel's row do not
    /// alter the list the find panel holds. The find panel is initialised on the same parent panel
    /// and then entered.
    /// </summary>
    private void ShowItemFindingPanel(string id){
		itemFindIns.SetItemEquipPopup(itemEquipPopup);
		itemFindIns.SetItemFindID(id);
		itemFindIns.SetItemRecipe(this);
		itemFindIns.SetDoAddItemRecipeListeners(false);
		itemFindIns  .SetItemRecipeTrackingIDList(new List<string>(itemTrackingIconIDList));
		itemFindIns.OnInit(ParentPanel);
		itemFindIns.OnEnter();
    }

    //=================================================================================================================
    //離開視窗(結束)
    public void HideRecipePanel(){
        // Listeners are removed first, while the parent panel is still active, which OnInvisible
        // requires. The reset runs only if this panel was active.
        OnInvisible();

        if (ItemRecipePanel != null && ItemRecipePanel.activeSelf){
            ItemRecipePanel.SetActive(false);
            ResetVariable();
        }
    }
	#region Call Back Function
	/// <summary>
	/// Logs the result it is given.
	/// </summary>
	private void RemoveComplete(bool isSuccessful){
		Debug.Log("Remove status : " + isSuccessful);
	}
	#endregion

	/// <summary>
	/// Hides every tracking icon and clears its id before clearing the lists, because the lists are
	/// the only references this class holds to those icons.
	/// </summary>
	private void ResetVariable(){
        for (int i = 0; i < itemTrackingIconBtnList.Count; i++){
            itemTrackingIconBtnList[i].gameObject.SetActive(false);
            itemTrackingIconIDList[i] = string.Empty;
        }

        itemTrackingIconBtnList.Clear();
        itemTrackingImageList.Clear();
        itemTrackingIconIDList.Clear();

        OneSubItemInfoList.Clear();
        OneSubItemBtnList.Clear();
        OneSubItemIDList.Clear();

        TwoSubItemInfoList.Clear();
        TwoSubItemBtnList.Clear();
        TwoSubItemIDList.Clear();

        ThreeSubItemInfoList.Clear();
        ThreeSubItemBtnList.Clear();
        ThreeSubItemIDList.Clear();

        FourSubItemInfoList.Clear();
        FourSubItemBtnList.Clear();
        FourSubItemIDList.Clear();
    }

    //=================================================================================================================
    #region CBoard
    public string GetItemEquipID(){
        // These accessors delegate to the equip popup, so SetItemEquipPopup must be called first.
        return itemEquipPopup.GetItemEquipID();
    }

    public JCharacter GetChosenChar() {
        return itemEquipPopup.GetChosenChar();
    }

    public JCharacterInfo GetChosenCharInfo() {
        return GetChosenChar().Info;
    }

    public int GetChosenCharCurrentGrade() {
        return GetChosenChar().Grade;
    }

    /// <summary>
    /// Item ids the character info lists for the character's current grade.
    /// </summary>
    public string[] GetCurrentGradeItemList() {
        return GetChosenCharInfo().GetGradeItemIDs(GetChosenCharCurrentGrade());
    }
    #endregion
}
