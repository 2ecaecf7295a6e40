/*
 * Drives the equipment tab of the hero info panel for the chosen character: six item slots,
 * buttons to promote the grade, raise the star and raise the quality, plus the exp and soul-stone
 * bars. OnInit finds the UI objects once. OnEnter attaches the click listeners and redraws, and
 * OnInvisible removes them and resets the effects. Each upgrade action changes the character or
 * queues a JOnlineAction, flushes through JAccount, then starts an animator and sets a flag.
 * OnUpdateUGUI polls that flag every frame until the animation ends, then shows the result.
 * Attribute gains are summed or diffed into dictionaries and shown as floating text by
 * CGameUtility.ShowTextAttributes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

using UnityEngine.UI;
using MOBA;

/// <summary>
/// The equipment board is created by CHeroInfoPanel and runs through the base board's OnInit,
/// OnEnter, OnUpdateUGUI and OnInvisible calls.
/// </summary>
public class CHeroInfoEquipBoard : CHeroInfoBaseBoard
{
    /// <summary>
    /// Pairs a slot's button with its child text label so both can be reset together.
    /// </summary>
    public class ItemSlotInfo : object
    {
        public CUGUIButton ItemButton;
        public Text ItemTextInfo;

        public ItemSlotInfo()
        {

        }

        public void Refresh()
        {
            ItemTextInfo.text = string.Empty;
        }

        /// <summary>
        /// Passing false swaps the sprite for the "ava_itempet" placeholder and disables the
        /// button. Passing true only re-enables it and keeps the current sprite. The label is
        /// cleared in both cases.
        /// </summary>
        public void SetEnableButton(bool value)
        {
            if (!value) ItemButton.image.sprite = CUGUIAssetManager.LoadAvatar("ava_itempet");
            ItemButton.interactable = value;

            ItemTextInfo.text = string.Empty;
        }
    };

    /// <summary>
    /// Holds one entry per child of "Items", in order Item_0, Item_1 and so on. Entry i matches
    /// item-ID index i and the one-based slot number i + 1 used by JCharacter.
    /// </summary>
    List<ItemSlotInfo> mListItemSlotInfo = new List<ItemSlotInfo>();

    CUGUIButton mEquipAll;
    GameObject mLock;

    CUGUIButton mEvolveGrade;
    CUGUIButton mEvolveGradePet;
    Animator mFXEvolveGrade;

    CUGUIButton mEvolveStar;
    CUGUIButton mEvolveStarDis;
    Animator mFXEvolveStar;

    CUGUIButton mEvolveQuality;
    CUGUIButton mEvolveQualityDis;
    Animator mFXEvolveQuality;

    CUGUIButton mAddExp;
    CUGUIButton mAddSoul;
    CUGUIButton mInfoSoul;

    Image mExpBar;
    Text mNumExp;
    Slider mSliderExpBar;
    Text mNumSoulStar;
    Image mSoulBarStar;
    Slider mSliderSoulBarStar;
    Image mSoulAdd;
    Image mSoulAddDisable;

    /// <summary>
    /// Kept so that clicking another slot first hides the popup opened by the previous click.
    /// </summary>
    CItemEquipPopupV2 mItemEquipPopup;

    /// <summary>
    /// Kept so OnUseExpPopupClose can unsubscribe from the same popup instance it subscribed to.
    /// </summary>
    CInventoryUseExpPopup useExpPopup;

    /// <summary>
    /// The owning panel, used to reach ParentPanel, RightPanel, LoadStar and m_pAutoCastComponent.
    /// </summary>
    private CHeroInfoPanel mParentScript;

    /// <summary>
    /// These animators sit on the owning panel, not on this board. OnEnter looks them up the first
    /// time it runs.
    /// </summary>
    Animator Game_FXPromote;
    Animator Game_FXUpStar;
    Animator Game_FXUpQuality;

    /// <summary>
    /// Each flag is set when its effect animation is started. OnUpdateUGUI handles the finished
    /// animation once, then clears the flag and returns the animator to its default state.
    /// </summary>
    bool isAnimPromoteActive = false;
    bool isAnimUpStarActive = false;
    bool isAnimUpQualityActive = false;

    /// <summary>
    /// Marks the world position where the floating attribute text appears. It is found under the
    /// parent of ParentPanel, outside this board.
    /// </summary>
    GameObject textModelPosition;

    /// <summary>
    /// Sums the attribute bonuses gained during one equip-all run. It is cleared when that run
    /// starts and shown once when it ends.
    /// </summary>
    public Dictionary<string, object> attribute = new Dictionary<string, object>();

    public CHeroInfoEquipBoard(GameObject parent, CHeroInfoPanel _heroInfoV2)
        : base(parent, _heroInfoV2)
    {
        mParentScript = _heroInfoV2;
    }

    /// <summary>
    /// Runs once before OnEnter. It finds every UI object under "Board_Equip" and builds
    /// mListItemSlotInfo, so later methods assume these fields are set.
    /// </summary>
    public override void OnInit()
    {
     
        base.OnInit();

        // Board is the base-class field. Every later FindObject on this board searches under it.
        Board = CGameUtility.FindObject(ParentPanel, "Board_Equip");

        mEquipAll = CGameUtility.FindObject(Board, "EquipAll").GetComponent<CUGUIButton>();
        mLock = CGameUtility.FindObject(Board, "Lock");

        mFXEvolveGrade = CGameUtility.FindObject(Board, "EvolveGrade").GetComponent<Animator>();
        mEvolveGrade = CGameUtility.FindObject(Board, "FXEvolveGrade").GetComponent<CUGUIButton>();
        mEvolveGradePet = CGameUtility.FindObject(Board, "EvolveGradePet").GetComponent<CUGUIButton>();

        mFXEvolveStar = CGameUtility.FindObject(Board, "EvolveStar").GetComponent<Animator>();
        mEvolveStar = CGameUtility.FindObject(Board, "FXEvolveStar").GetComponent<CUGUIButton>();
        mEvolveStarDis = CGameUtility.FindObject(Board, "EvolveStarDis").GetComponent<CUGUIButton>();

        mFXEvolveQuality = CGameUtility.FindObject(Board, "EvolveQuality").GetComponent<Animator>();
        mEvolveQuality = CGameUtility.FindObject(Board, "FXEvolveQuality").GetComponent<CUGUIButton>();
        mEvolveQualityDis = CGameUtility.FindObject(Board, "EvolveQualityDis").GetComponent<CUGUIButton>();

        textModelPosition = CGameUtility.FindObject(ParentPanel.transform.parent.gameObject, "TextModelPosition");

        // Gameobject item
        GameObject items = CGameUtility.FindObject(Board, "Items");

        // The loop assumes the children of "Items" are named Item_0 to Item_{childCount-1}. A
        // missing name would leave item null and throw on the next line.
        for (int i = 0; i < items.transform.childCount; i++)
        {
            GameObject item = CGameUtility.FindObject(items, "Item_" + i);

            // Each slot gets its own material instance, so the _Control value set later by
            // RefreshSlotsItem and UpdateSlotStatus affects only that slot's image.
            Material mat = new Material(Shader.Find("MOBA/2DGreyScale"));
            item.GetComponent<Image>().material = mat;
            item.GetComponent<Image>().material.SetFloat("_Control", 0.0f);

            ItemSlotInfo info = new ItemSlotInfo();
            info.ItemButton = item.GetComponent<CUGUIButton>();
            // The slot's text label must be the first child of the slot object.
            info.ItemTextInfo = item.transform.GetChild(0).gameObject.GetComponent<Text>();

            mListItemSlotInfo.Add(info);
        }

        // Gameobject soul
        GameObject soulBar = CGameUtility.FindObject(Board, "SoulBar");
        // The soul bar's "Add" object serves both as this button and as the mSoulAdd image, which
        // _LoadStar shows or hides.
        mAddSoul = CGameUtility.FindObject(soulBar, "Add").GetComponent<CUGUIButtonBasic>();
        mInfoSoul = CGameUtility.FindObject(soulBar, "Add").GetComponent<CUGUIButtonBasic>();
        mNumSoulStar = CGameUtility.FindObject(soulBar, "Text").GetComponent<Text>();
        mSoulBarStar = CGameUtility.FindObject(soulBar, "Bar").GetComponent<Image>();
        mSliderSoulBarStar = CGameUtility.FindObject(soulBar, "SliderSoulBar").GetComponent<Slider>();
        mSoulAdd = CGameUtility.FindObject(soulBar, "Add").GetComponent<Image>();
        mSoulAddDisable = CGameUtility.FindObject(soulBar, "Dis").GetComponent<Image>();


        // Gameobject exp
        GameObject expBar = CGameUtility.FindObject(Board, "ExpBar");
        mAddExp = CGameUtility.FindObject(expBar, "Add").GetComponent<CUGUIButtonBasic>();
        mExpBar = CGameUtility.FindObject(expBar, "Bar").GetComponent<Image>();
        mNumExp = CGameUtility.FindObject(expBar, "Text").GetComponent<Text>();
        mSliderExpBar = CGameUtility.FindObject(expBar, "SliderExpBar").GetComponent<Slider>();

        // The three evolve animators are enabled here so that RefreshSlotsItem can call Play on
        // them.
        mFXEvolveGrade.enabled = true;
        mFXEvolveStar.enabled = true;
        mFXEvolveQuality.enabled = true;
    }

    /// <summary>
    /// Listeners are added on each entry and removed with RemoveAllListeners in OnInvisible.
    /// Entering twice without OnInvisible in between would register each handler twice.
    /// </summary>
    public override void OnEnter()
    {
        // anim control
        if (Game_FXPromote == null)
        {
            Game_FXPromote = CGameUtility.FindObject(mParentScript.ParentPanel, "Game_FXPromote").GetComponent<Animator>();
        }

        if (Game_FXUpStar == null)
        {
            Game_FXUpStar = CGameUtility.FindObject(mParentScript.ParentPanel, "Game_FXUpStar").GetComponent<Animator>();
        }

        if (Game_FXUpQuality == null)
        {
            Game_FXUpQuality = CGameUtility.FindObject(mParentScript.ParentPanel, "Game_FXUpQuality").GetComponent<Animator>();
        }

        // Every effect is forced back to its default state and every flag is cleared. This stops
        // an animation left from an earlier visit from firing its popup or refresh. The quality
        // animator uses the same state names as the star animator.
        Game_FXPromote.Play("FXUpPromote_Default");
        Game_FXUpStar.Play("FXUpStar_Default");
        Game_FXUpQuality.Play("FXUpStar_Default");

        isAnimPromoteActive = false;
        isAnimUpStarActive = false;
        isAnimUpQualityActive = false;

        for (int i = 0; i < mListItemSlotInfo.Count; ++i)
        {
            mListItemSlotInfo[i].ItemButton.OnButtonClick.AddListener(OnClickItem);
        }

        mAddExp.OnButtonClick.AddListener(OnClickAddExp);
        mAddSoul.OnButtonClick.AddListener(OnClickAddSoul);
        mEquipAll.OnButtonClick.AddListener(OnClickEquipAll);
        mEvolveGrade.OnButtonClick.AddListener(OnClickEvolveGrade);
        mEvolveStar.OnButtonClick.AddListener(OnClickEvolveStar);
        mEvolveQuality.OnButtonClick.AddListener(OnClickEvolveQuality);

        // RefreshSlotsItem runs after the listeners are attached, so the slots drawn here can
        // already be clicked.
        RefreshSlotsItem();

        // During the tutorial, the tutorial menu is loaded with all three flags false.
        // RefreshSlotsItem above may already have loaded it with the first flag true when a
        // promotion is possible.
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(mParentScript, false, false, false);
        }
    }

    /// <summary>
    /// Redraws the whole board. Refresh loads the icons, stars and exp first. Each upgrade button
    /// is then swapped for its disabled variant when the character is at that cap, each highlight
    /// animation is chosen, and finally every slot is updated from the current grade's item list.
    /// </summary>
    public void RefreshSlotsItem()
    {
        GameObject items = CGameUtility.FindObject(Board, "Items");

        Refresh();

        JCharacter character = GetChosenChar();

        if (character.CheckMaxEvolveGrade() && character.IsHero())
        {
            mEvolveGrade.gameObject.SetActive(false);
            mEvolveGradePet.gameObject.SetActive(true);
            mEvolveGradePet.SetInteractable(false);
        }
        else
        {
            mEvolveGrade.gameObject.SetActive(true);
            mEvolveGradePet.gameObject.SetActive(false);
        }
        // quality
        if (character.CheckMaxStarDefault())
        {
            mEvolveQuality.gameObject.SetActive(false);
            mEvolveQualityDis.gameObject.SetActive(true);
        }
        else
        {
            mEvolveQuality.gameObject.SetActive(true);
            mEvolveQualityDis.gameObject.SetActive(false);
        }
        // max star
        if (character.CheckMaxStar())
        {
            mEvolveStar.gameObject.SetActive(false);
            mEvolveStarDis.gameObject.SetActive(true);
        }
        else
        {
            mEvolveStar.gameObject.SetActive(true);
            mEvolveStarDis.gameObject.SetActive(false);
        }

        // When a promotion is possible, its highlight animation plays, and in the tutorial the
        // menu is reloaded with its first flag set to true.
        if (character.CheckCanEvolveGrade())
        {
            if (JUserProfile.Instance.IsTutorial())
            {
                CTutorialManager.Instance.LoadTutorialMenu(mParentScript, true, false, false);
            }

            mFXEvolveGrade.Play("FXHeroInfoV2_Equip01");
        }
        else
        {
            mFXEvolveGrade.Play("FXHeroInfoV2_Equip_Default");
        }

        if (character.CheckCanEvolveStar())
        {
            mFXEvolveStar.Play("FXHeroInfoV2_EvolveStar01");
        }
        else
        {
            mFXEvolveStar.Play("FXHeroInfoV2_EvolveStar_Default");
        }

        if (character.CheckCanEvolveQuality())
        {
            mFXEvolveQuality.Play("FXHeroInfoV2_EvolveStar01");
        }
        else
        {
            mFXEvolveQuality.Play("FXHeroInfoV2_EvolveStar_Default");
        }

        // Gets the item IDs that the character's current grade needs to be equipped.
        string[] itemIDs = character.Info.GetGradeItemIDs(character.Grade);

        // Equip-all starts hidden. UpdateSlotStatus shows it again as soon as any slot reports
        // CanEquip.
        mEquipAll.gameObject.SetActive(false);
        mLock.SetActive(false);
        // Any grade whose list does not hold exactly six IDs is shown as locked: every slot is
        // greyed with _Control 1, its badges and effect are hidden, its button is disabled, and
        // the Lock object is shown. The method then returns before any per-slot status is read.
        if (itemIDs.Length != 6)
        {
            for (int i = 0; i < mListItemSlotInfo.Count; ++i)
            {
                GameObject go = CGameUtility.FindObject(items, "Item_" + i);
                GameObject goOK = CGameUtility.FindObject(go, "OK");
                GameObject goLV = CGameUtility.FindObject(go, "NeedupLV");

                GameObject fx = CGameUtility.FindObject(go, "FX_UI_HeroInfo_Item");

                go.GetComponent<Image>().material.SetFloat("_Control", 1.0f);
                goOK.SetActive(false);
                goLV.SetActive(false);
                
                fx.SetActive(false);

                mListItemSlotInfo[i].SetEnableButton(false);
            }
            mLock.SetActive(true);
            return;
        }
        // This indexes itemIDs[i] for each slot, so the board must not have more than six slot
        // children.
        for (int i = 0; i < mListItemSlotInfo.Count; ++i)
        {
            // Slot numbers passed on are one-based, so Item_0 becomes slot 1.
            UpdateSlotStatus(mListItemSlotInfo[i].ItemButton.gameObject, itemIDs[i], i + 1);
        }
    }

    /// <summary>
    /// Clears both badges first, then sets one state. An equipped slot gets _Control 1 and no
    /// badge. For an unequipped slot, CanEquip shows "OK" and reveals equip-all, NeedLevelUp shows
    /// "NeedupLV", and any other status shows no badge.
    /// </summary>
    void UpdateSlotStatus(GameObject go, string itemID, int slotIndex)
    {
        GameObject goOK = CGameUtility.FindObject(go, "OK");
        GameObject goLV = CGameUtility.FindObject(go, "NeedupLV");

        JCharacter character = GetChosenChar();

        goOK.SetActive(false);
        goLV.SetActive(false);
        go.GetComponent<Image>().material.SetFloat("_Control", 0.0f);
        if (character.CheckItemEquipped(slotIndex))
        {
            goOK.SetActive(false);
            goLV.SetActive(false);
            go.GetComponent<Image>().material.SetFloat("_Control", 1.0f);
        }
        else
        {
            // CheckItemEquipped above takes the one-based slot number, while GetItemSlotStatus is
            // given the zero-based index.
            JCharacter.EItemSlotStatus status = character.GetItemSlotStatus(slotIndex - 1);
            if (status == JCharacter.EItemSlotStatus.CanEquip)
            {
                goOK.SetActive(true);
                goLV.SetActive(false);
                mEquipAll.gameObject.SetActive(true);
            }
            else if (status == JCharacter.EItemSlotStatus.NeedLevelUp)
            {
                goOK.SetActive(false);
                goLV.SetActive(true);
            }
            go.GetComponent<Image>().material.SetFloat("_Control", 0.0f);
        }
    }

    /// <summary>
    /// Returns the board's own list, so callers see and change the live slot entries.
    /// </summary>
    public List<CHeroInfoEquipBoard.ItemSlotInfo> ListItemInfo()
    {
        return mListItemSlotInfo;
    }

    /// <summary>
    /// Runs every frame. Each block fires only when its flag is set and its animator has finished
    /// the named active state, so the follow-up happens exactly once per upgrade.
    /// </summary>
    public override void OnUpdateUGUI(float deltaTime)
    {
        // After the promotion animation ends, a dialog shows the new grade's name, read after the
        // grade has already changed.
        if (isAnimPromoteActive && CGameUtility.CheckAnimationDone(Game_FXPromote, "FXUpPromote_Active"))
        {
            JCharacter character = GetChosenChar();
            CDialog1ButtonPopup ppp = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
            ppp.SetContent(CLanguageManager.LoadKey("_ch_titlePromoteSuccessful"),
                           string.Format(CLanguageManager.LoadKey("_ch_contentPromoteSuccessful"), character.GradeInfo.Name),
                           CLanguageManager.LoadKey("_main_btnClose"));
            ppp.SetEffect(false, true);

            isAnimPromoteActive = false;
            Game_FXPromote.Play("FXUpPromote_Default");
        }

        // After a star or quality animation ends, the right panel, the slots and the star display
        // are redrawn, so the new values appear only when the effect is over.
        if (isAnimUpStarActive && CGameUtility.CheckAnimationDone(Game_FXUpStar, "FXUpStar_Active"))
        {
            mParentScript.RightPanel._Refresh();
            RefreshSlotsItem();
            mParentScript.LoadStar();

            isAnimUpStarActive = false;
            Game_FXUpStar.Play("FXUpStar_Default");
        }

        // The quality animator is checked against the "FXUpStar_Active" state, matching the state
        // that SetCharData plays.
        if (isAnimUpQualityActive && CGameUtility.CheckAnimationDone(Game_FXUpQuality, "FXUpStar_Active"))
        {
            mParentScript.RightPanel._Refresh();
            RefreshSlotsItem();
            mParentScript.LoadStar();

            isAnimUpQualityActive = false;
            Game_FXUpQuality.Play("FXUpStar_Default");
        }
    }

    /// <summary>
    /// Undoes what OnEnter set up. Listeners are removed, each slot's equip effect is hidden, and
    /// the animators and flags are reset so nothing finishes while the board is hidden.
    /// </summary>
    public override void OnInvisible()
    {
        base.OnInvisible();

        mEvolveGrade.OnButtonClick.RemoveAllListeners();
        mEvolveStar.OnButtonClick.RemoveAllListeners();
        mEvolveQuality.OnButtonClick.RemoveAllListeners();
        mEquipAll.OnButtonClick.RemoveAllListeners();
        mAddExp.OnButtonClick.RemoveAllListeners();
        mAddSoul.OnButtonClick.RemoveAllListeners();

        for (int i = 0; i < mListItemSlotInfo.Count; ++i)
        {
            mListItemSlotInfo[i].ItemButton.OnButtonClick.RemoveAllListeners();

            // Hides the effect restarted by equip-all, so it is not still showing when the board
            // is entered again.
            GameObject fx = CGameUtility.FindObject(mListItemSlotInfo[i].ItemButton.gameObject, "FX_UI_HeroInfo_Item");
            fx.SetActive(false);
        }

        Game_FXPromote.Play("FXUpPromote_Default");
        Game_FXUpStar.Play("FXUpStar_Default");
        Game_FXUpQuality.Play("FXUpStar_Default");

        isAnimPromoteActive = false;
        isAnimUpStarActive = false;
        isAnimUpQualityActive = false;
    }

    /// <summary>
    /// Opens the exp item popup and shares the panel's auto-cast component with it. The close
    /// handler redraws the board and removes itself.
    /// </summary>
    private void OnClickAddExp(PointerEventData arg0)
    {
        UnityEngine.Debug.Log("OnClickAddExp");
        useExpPopup = CUGUIManager.Instance.ShowPopup("UseExp") as CInventoryUseExpPopup;
        useExpPopup.mAutoCastComponent = mParentScript.m_pAutoCastComponent;
        useExpPopup.OnPopupClose += OnUseExpPopupClose;
    }

    /// <summary>
    /// Only shows a guide dialog about soul stones. No item changes here.
    /// </summary>
    private void OnClickAddSoul(PointerEventData arg0)
    {
        UnityEngine.Debug.Log("OnClickAddSoul");
        CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
        popup.SetContent(CLanguageManager.LoadKey("_ch_titleGuideSoulStone"),
                         CLanguageManager.LoadKey("_ch_contentGuideSoulStone"),
                         CLanguageManager.LoadKey("_main_btnClose"));
    }

    /// <summary>
    /// Runs when the exp popup closes, so the bars and slot badges pick up any level or exp the
    /// popup gave.
    /// </summary>
    private void OnUseExpPopupClose()
    {
        RefreshSlotsItem();

        useExpPopup.OnPopupClose -= OnUseExpPopupClose;

        _LoadExp();
    }

    /// <summary>
    /// Asks for confirmation first. The first button has no action and the second runs
    /// OnClickYesEquipAll.
    /// </summary>
    void OnClickEquipAll(PointerEventData arg0)
    {
        CDialog2ButtonsPopup popup = (CDialog2ButtonsPopup)CUGUIManager.Instance.ShowPopup("Dialog2ButtonsPopup");
        popup.SetContent(CLanguageManager.LoadKey("_ch_titleEquipAll"),
                         CLanguageManager.LoadKey("_ch_contentConfirmEquipAll"),
                         CLanguageManager.LoadKey("_main_btnNo"),
                         CLanguageManager.LoadKey("_main_btnYes"));
        popup.SetAction(null, OnClickYesEquipAll);
    }

    void EquipComplete(bool isSuccessful)
    {

    }

    void RemoveComplete(bool isSuccessful)
    {

    }
    /// <summary>
    /// Equips every unequipped slot the character can take. A slot is used when one of its item is
    /// in stock and the level is met, or when it is out of stock but GetReadyItem allows it. The
    /// second path removes one of each ID that GetItemsRecipeID returns instead of the item itself.
    /// Each equip queues an online action without flushing, adds to attribute, and redraws. The
    /// summed bonuses are shown once at the end.
    /// </summary>
    void OnClickYesEquipAll()
    {
        if (attribute != null)
        {
            attribute.Clear();
        }

        JCharacter currentChar = GetChosenChar();
        string[] itemIDs = GetCurrentGradeItemList();
        // i is the zero-based index into itemIDs. Slot numbers and the queued "itemIndex" use i +
        // 1.
        for (int i = 0; i < itemIDs.Length; i++)
        {
            if (currentChar.CheckItemEquipped(i + 1))
            {
                continue;
            }

            string itemID = itemIDs[i];

            JItem inventoryItem = JUserProfile.Instance.GetItem(itemID);
            // Out of stock: this path checks the item's static info for the level requirement
            // instead of an inventory entry.
            if (inventoryItem == null || inventoryItem.Quantity <= 0)
            {
                JItemInfo itemInfo = CDataManager.Instance.GetItemInfo(itemID);
                // Unknown items and items above the character's level are skipped quietly, without
                // a message.
                if (itemInfo == null || itemInfo.RequiredLevel > currentChar.Level)
                {
                    continue;
                }
                else
                {
                    if (JUserProfile.Instance.GetReadyItem(itemID))
                    {
                        currentChar.EquipItem(i + 1, EquipComplete);

                        // Removes one unit of each returned ID from the inventory. Each ID must
                        // exist there, because GetItem's result is used without a null check.
                        List<string> listResult = JUserProfile.Instance.GetItemsRecipeID(itemID, 1);

                        for (int j = 0; j < listResult.Count; ++j)
                        {
                            JItem item = JUserProfile.Instance.GetItem(listResult[j]);
                            item.Remove(1, RemoveComplete);
                        }

                        // attribute
                        _UpdateAttribute(itemInfo.Attributes);

                        currentChar.UpdateItemSlotStatus();

                        Refresh();

                        // The action is only queued here. It reaches the server when JAccount
                        // flushes its queue later.
                        JOnlineAction onlineAction = new JOnlineAction();
                        onlineAction.Action = EOnlineAction.CharacterEquipItem;
                        onlineAction.Data["heroID"] = currentChar._ID;
                        onlineAction.Data["itemIndex"] = i + 1;
                        JAccount.Instance.AddOnlineAction(onlineAction);

                        // Turning the effect off and then on restarts it on this slot even if it
                        // was already active.
                        GameObject fx = CGameUtility.FindObject(ListItemInfo()[i].ItemButton.gameObject, "FX_UI_HeroInfo_Item");
                        fx.SetActive(false);
                        fx.SetActive(true);

                        // Redrawing after each equip keeps the badges and equip-all button in step
                        // with the slots equipped so far.
                        RefreshSlotsItem();
                    }
                }
            }
            else
            {
                if (inventoryItem.Info.RequiredLevel > currentChar.Level)
                {
                    continue;
                }
                // The stock path equips the slot and removes one unit of that same item.
                currentChar.EquipItem(i + 1, EquipComplete);
                inventoryItem.Remove(1, RemoveComplete);

                _UpdateAttribute(inventoryItem.Info.Attributes);

                currentChar.UpdateItemSlotStatus();

                Refresh();

                JOnlineAction onlineAction = new JOnlineAction();
                onlineAction.Action = EOnlineAction.CharacterEquipItem;
                onlineAction.Data["heroID"] = currentChar._ID;
                onlineAction.Data["itemIndex"] = i + 1;
                JAccount.Instance.AddOnlineAction(onlineAction);

                GameObject fx = CGameUtility.FindObject(ListItemInfo()[i].ItemButton.gameObject, "FX_UI_HeroInfo_Item");
                fx.SetActive(false);
                fx.SetActive(true);

                RefreshSlotsItem();
            }
        }

        // Shows the total of every bonus gained in this run as one floating text. It is called
        // even when nothing was equipped.
        ShowTextAttributes(currentChar);
    }

    /// <summary>
    /// Adds each non-zero bonus to the cached additional data of the hero at
    /// CUserCache.MemCache_CharacterSelectionIndex, and also to the running attribute total. Values
    /// are read through ToString and float.Parse, and each key must be an EEntityDataFields name or
    /// Enum.Parse throws. Example: two items that each give 12 to the same key leave attribute at
    /// 24.
    /// </summary>
    public void _UpdateAttribute(Dictionary<string, object> attributes)
    {
        CCharacterAdditionalAttributes mCache = JUserProfile.Instance.ListHero[CUserCache.MemCache_CharacterSelectionIndex].AdditionalData;

        foreach (KeyValuePair<string, object> kv in attributes)
        {
            string attributeName = kv.Key;
            float bonus = (float)float.Parse(kv.Value.ToString());

            // Zero bonuses are skipped, so they neither change the cache nor add a zero entry to
            // the floating text.
            if (bonus == 0) continue;

            EEntityDataFields field = (EEntityDataFields)(System.Enum.Parse(typeof(EEntityDataFields), attributeName));
            mCache.UpdateAttribute(field, bonus);

            if (attribute == null)
            {
                attribute = new Dictionary<string, object>();
            }

            if (attribute.ContainsKey(attributeName))
            {
                attribute[attributeName] = float.Parse(attribute[attributeName].ToString()) + float.Parse(bonus.ToString());
            }
            else
            {
                attribute.Add(attributeName, bonus);
            }
        }
    }

    /// <summary>
    /// Returns without showing anything when the character, its info or the accumulated attributes
    /// are missing, or when the owner panel or text anchor is not set.
    /// </summary>
    public void ShowTextAttributes(JCharacter character)
    {
        if (character == null)
            return;

        if (character.Info == null)
            return;

        if (attribute == null)
            return;

        if (mParentScript != null && textModelPosition != null)
        {
            CAutoCastCompoment pAutoCastComponent = mParentScript.m_pAutoCastComponent;
            Vector3 pPos = textModelPosition.transform.position;
            CGameUtility.ShowTextAttributes(character, attribute, pAutoCastComponent, pPos);
        }
        else
        {
        }
    }

    /// <summary>
    /// Handles a click on a slot. The slot index is read from the pressed object's name, for
    /// example "Item_3" splits on '_' into index 3. That zero-based index and its item ID are
    /// stored in CUserCache before the equip popup opens, so the popup can read them.
    /// </summary>
    private void OnClickItem(PointerEventData arg0)
    {
        if (mItemEquipPopup != null)
        {
            mItemEquipPopup.HidePopup(true);
        }

        // This requires every slot object to be named in the form Item_N, or int.Parse throws.
        string[] t = arg0.pointerPress.name.Split('_');
        int index = int.Parse(t[1]);

        CUserCache.MemCache_HeroSelectionEquipIndex = index;
        CUserCache.MemCache_HeroSelectionEquipItemID = _GetItemEquipID();

        mItemEquipPopup = CUGUIManager.Instance.ShowPopup("ItemEquipPopupV2") as CItemEquipPopupV2;
        mItemEquipPopup.ItemEquipBoard = this;
        // Hands Refresh to the popup side through the cache, so the board can be redrawn after an
        // equip made from the popup.
        CUserCache.MemCache_RefreshEquipBoard = Refresh;
    }

    /// <summary>
    /// Tries the promotion locally. If it fails, a dialog names the next grade; when no next grade
    /// info exists, the dialog opens without content. If it succeeds, an event is raised and the
    /// loading popup stays up until the queued actions flush and _OnFlushActionComplete runs. The
    /// tutorial is hidden either way.
    /// </summary>
    private void OnClickEvolveGrade(PointerEventData arg)
    {
        JCharacter character = GetChosenChar();
        if (!character.EvolveGrade())
        {
            CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
            JCharacterGradeInfo gradeInfo = CDataManager.Instance.GetCharacterGradeInfo(character.Grade + 1);

            if (gradeInfo != null)
                popup.SetContent(CLanguageManager.LoadKey("_ch_titlePromoteNotEnoughItem"),
                             string.Format(CLanguageManager.LoadKey("_ch_contentPromoteNotEnoughItem"), gradeInfo.Name),
                             CLanguageManager.LoadKey("_main_btnClose"));
        }
        else
        {
            RaiseOnGradeUpEvent();
            CUGUIManager.Instance.ShowPopup("LoadingPopup");
            JAccount.Instance.FlushAction(_OnFlushActionComplete);
        }

        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.HideTutorial();
        }
    }

    /// <summary>
    /// Runs after the promotion flush. It redraws, hides loading and starts the promotion
    /// animation, whose success dialog comes later from OnUpdateUGUI. It then sends analytics and
    /// shows which grade attributes changed.
    /// </summary>
    private void _OnFlushActionComplete(bool res)
    {
        RefreshSlotsItem();
        CUGUIManager.Instance.HideLoading();

        Game_FXPromote.Play("FXUpPromote_Active");
        isAnimPromoteActive = true;

        SendProgressionCharPromoteAnalyticReport();

        JCharacter character = GetChosenChar();
        Dictionary<string, object> preAttributeData = character.Info.GetGradeAttributesData(character.Grade - 1);
        Dictionary<string, object> currentAttributeData = character.Info.GetGradeAttributesData(character.Grade);
        Dictionary<string, object> newAttributeData = new Dictionary<string, object>();
        
        // Keeps only keys present at both grades whose text differs, and shows the new total
        // rather than the gain. Example: previous "100" and current "120" shows 120. Keys new at
        // this grade are not shown.
        foreach (KeyValuePair<string, object> kv in currentAttributeData)
        {
            if (preAttributeData.ContainsKey(kv.Key) &&
                preAttributeData[kv.Key].ToString() != kv.Value.ToString())
            {
                if (newAttributeData.ContainsKey(kv.Key))
                {
                    newAttributeData[kv.Key] = float.Parse(newAttributeData[kv.Key].ToString()) + float.Parse(kv.Value.ToString());;
                }
                else
                {
                    newAttributeData.Add(kv.Key, kv.Value);
                }
            }
        }

        if (mParentScript != null && textModelPosition != null)
        {
            CAutoCastCompoment pAutoCastComponent = mParentScript.m_pAutoCastComponent;
            Vector3 pPos = textModelPosition.transform.position;
            CGameUtility.ShowTextAttributes(character, newAttributeData, pAutoCastComponent, pPos);
        }
        else
        {
        }
    }

    /// <summary>
    /// Uses the item list of grade - 1, meaning the items that were needed for the promotion just
    /// made. Levels are padded to three digits (7 becomes "007", 42 becomes "042", 150 stays
    /// "150"), VIP to two digits (3 becomes "03"), and item IDs are joined with commas.
    /// </summary>
    private void SendProgressionCharPromoteAnalyticReport()
    {
        JCharacter character = GetChosenChar();
        string[] itemIDs = character.Info.GetGradeItemIDs(character.Grade - 1);
        string party = "Progression_Character";
        string action = "Promote";
        string userlevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
        userlevel = (JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100) ? "0" + JUserProfile.Instance.Level.ToString() : userlevel;
        string vippoint = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        string mainCharacter = character._ID;
        string characterSkills = string.Empty;
        string weapons = string.Empty;
        string summonDate = character._ID; ;
        string characterPromote = character.Grade.ToString();
        for (int i = 0; i < itemIDs.Length; ++i)
        {
            if (i != itemIDs.Length - 1)
            {
                weapons = weapons + itemIDs[i] + ",";
            }
            else
            {
                weapons += itemIDs[i];
            }
        }

        CProgressionCharPromoteReportData analyticReportData = new CProgressionCharPromoteReportData(party, action, userlevel, vippoint, mainCharacter, weapons, summonDate, characterSkills, characterPromote);
        // The report rule and its data are appended as a pair, so the two lists stay
        // index-aligned.
        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportProgressionCharPromote);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(analyticReportData);
    }

    /// <summary>
    /// Acts only while the star is below the quality's cap and star info exists. With enough soul
    /// stones it starts the online star-up, otherwise it shows a not-enough-soul dialog.
    /// </summary>
    private void OnClickEvolveStar(PointerEventData arg0)
    {
        JCharacter character = GetChosenChar();
        int maxStar = character.QualityInfo.MaxStar;

        if (character.Star < maxStar)
        {
            JCharacterStarInfo starInfo = character.StarInfo;
            if (starInfo == null)
            {
                return;
            }

            if (character.Star >= character.QualityInfo.MaxStar)
            {
                CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup");
                popup.SetContent(CLanguageManager.LoadKey("_ch_txtNeedUpUnitQuality"), false);
                return;
            }

            // The stone count is compared to starInfo.UpgradeSoul for the current star. The stones
            // are not removed here.
            if ((character.SoulStone != null) && (character.SoulStone.Quantity >= starInfo.UpgradeSoul))
            {
                OnEvolveStar(character._ID);
            }
            else
            {
                CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup");
                popup.SetContent(CLanguageManager.LoadKey("_ch_titleEvolveNotEnoughSoul"),
                                 CLanguageManager.LoadKey("_ch_contentEvolveNotEnoughSoul"),
                                 CLanguageManager.LoadKey("_main_btnClose"));
            }
        }
    }

    /// <summary>
    /// Opens the quality upgrade popup only when CheckMaxQualityStar passes, and gives the popup
    /// this board. Otherwise a message is shown on top of the current popups.
    /// </summary>
    private void OnClickEvolveQuality(PointerEventData arg0)
    {
        JCharacter character = GetChosenChar();
        if (character.CheckMaxQualityStar())
        {
            CEvolveQualityPopup popup = CUGUIManager.Instance.ShowPopup("EvolveQualityPopup") as CEvolveQualityPopup;
            popup.SetCharacter(character);
            popup.SetHeroInfoEquipBoard(this);
        }
        else
        {
            CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup");
            popup.SetContent(CLanguageManager.LoadKey("_ch_txtNeedMaximumQualityStar"), false);

            return;
        }
    }

    /// <summary>
    /// Queues the star-up action for the given hero and flushes it right away. The loading popup
    /// stays until _OnActionEvolveStarComplete runs.
    /// </summary>
    internal void OnEvolveStar(string charID)
    {
        CUGUIManager.Instance.ShowPopup("LoadingPopup");
        JOnlineAction evolveStarAction = new JOnlineAction();
        evolveStarAction.Action = EOnlineAction.CharacterEvolveStar;
        evolveStarAction.Data["heroID"] = charID;
        JAccount.Instance.AddOnlineAction(evolveStarAction);

        JAccount.Instance.FlushAction(_OnActionEvolveStarComplete);
    }

    /// <summary>
    /// On a failed flush, loading is hidden and a generic error is shown. No animation or analytics
    /// run.
    /// </summary>
    private void _OnActionEvolveStarComplete(bool s)
    {
        if (!s)
        {
            CUGUIManager.Instance.HideLoading();
            CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup");
            popup.SetContent(CLanguageManager.LoadKey("_ch_txtSomethingWrong"), false);
            return;
        }
        _OnEvolveStarComplete();
    }

    /// <summary>
    /// Starts the star animation, whose redraw comes later from OnUpdateUGUI. It sends both star-up
    /// reports and shows the bonus values that differ between the star - 1 and star level data,
    /// using the same rule as the promotion diff.
    /// </summary>
    private void _OnEvolveStarComplete()
    {
        CUGUIManager.Instance.HideLoading();

        Game_FXUpStar.Play("FXUpStar_Active");
        isAnimUpStarActive = true;

        SendCharSoulStoneStarUpAnalyticReport();
        SendProgressionCharStarUpAnalyticReport();

        JCharacter character = GetChosenChar();
        Dictionary<string, object> preAttributeData = character.LevelData.GetLevelBonusData(character.Star - 1);
        Dictionary<string, object> currentAttributeData = character.LevelData.GetLevelBonusData(character.Star);
        Dictionary<string, object> newAttributeData = new Dictionary<string, object>();
        
        foreach (KeyValuePair<string, object> kv in currentAttributeData)
        {
            if (preAttributeData.ContainsKey(kv.Key) &&
                preAttributeData[kv.Key].ToString() != kv.Value.ToString())
            {
                if (newAttributeData.ContainsKey(kv.Key))
                {
                    newAttributeData[kv.Key] = float.Parse(newAttributeData[kv.Key].ToString()) + float.Parse(kv.Value.ToString());
                }
                else
                {
                    newAttributeData.Add(kv.Key, kv.Value);
                }
            }
        }

        if (mParentScript != null && textModelPosition != null)
        {
            CAutoCastCompoment pAutoCastComponent = mParentScript.m_pAutoCastComponent;
            Vector3 pPos = textModelPosition.transform.position;
            CGameUtility.ShowTextAttributes(character, newAttributeData, pAutoCastComponent, pPos);
        }
        else
        {
        }
    }

    /// <summary>
    /// Completion callback for a quality upgrade. It always hides loading, and on success plays the
    /// effect and redraws the slots.
    /// </summary>
    public void _OnEvolveQualityComplete(bool isSucessful)
    {
        CUGUIManager.Instance.HideLoading();

        if (isSucessful)
        {
            SetCharData();
            RefreshSlotsItem();
        }
        else
        {
            CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup");
            popup.SetContent(CLanguageManager.LoadKey("_ch_txtSomethingWrong"), false);
        }
    }

    /// <summary>
    /// Starts the quality animation and shows the quality bonuses that differ from quality - 1.
    /// Only keys present at both levels appear, with their new values.
    /// </summary>
    private void SetCharData()
    {
        Game_FXUpQuality.Play("FXUpStar_Active");
        isAnimUpQualityActive = true;

        JCharacter character = GetChosenChar();
        Dictionary<string, object> preAttributeData = character.LevelData.GetQualityBonus(character.Quality - 1);
        Dictionary<string, object> currentAttributeData = character.LevelData.GetQualityBonus(character.Quality);
        Dictionary<string, object> newAttributeData = new Dictionary<string, object>();
       
        foreach (KeyValuePair<string, object> kv in currentAttributeData)
        {
            if (preAttributeData.ContainsKey(kv.Key) &&
                preAttributeData[kv.Key].ToString() != kv.Value.ToString())
            {
                if (newAttributeData.ContainsKey(kv.Key))
                {
                    newAttributeData[kv.Key] = float.Parse(newAttributeData[kv.Key].ToString()) + float.Parse(kv.Value.ToString());
                }
                else
                {
                    newAttributeData.Add(kv.Key, kv.Value);
                }
            }
        }

        if (mParentScript != null && textModelPosition != null)
        {
            CAutoCastCompoment pAutoCastComponent = mParentScript.m_pAutoCastComponent;
            Vector3 pPos = textModelPosition.transform.position;
            CGameUtility.ShowTextAttributes(character, newAttributeData, pAutoCastComponent, pPos);
        }
        else
        {
        }
    }

    /// <summary>
    /// Reads the star info one below the current star to get the soul stones spent on this upgrade.
    /// At star 4, for example, star 3's UpgradeSoul is reported. If no such info exists, no report
    /// is queued.
    /// </summary>
    private void SendCharSoulStoneStarUpAnalyticReport()
    {
        JCharacter character = GetChosenChar();
        string party = "CharSoulStone_" + character._ID;
        string action = "StarUp";
        string characterLevel = character.Star.ToString();
        JCharacterStarInfo preStarInfo = CDataManager.Instance.GetCharacterStarInfo(character.Star - 1);
        if (preStarInfo == null)
        {
            return;
        }
        long soulStone = preStarInfo.UpgradeSoul;
        string summonData = character._ID;
        string mainCharacter = character.Star.ToString();
        string userLevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
        userLevel = (JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100) ? "0" + JUserProfile.Instance.Level.ToString() : userLevel;
        string vippoint = JUserProfile.Instance.VIP._VIP < 10  ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        // The soul-stone item must be in the inventory, because its _ID is read without a null
        // check.
        JItem soulStoneItem = JUserProfile.Instance.GetItem(character.Info.SoulStoneID);
        string weaponName = soulStoneItem._ID;
        CCharSoulStoneStarUpReportData analyticReportData = new CCharSoulStoneStarUpReportData(party, action, characterLevel, soulStone, summonData, mainCharacter, userLevel, vippoint, weaponName);
        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCharSoulStoneStarUp);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(analyticReportData);
    }

    /// <summary>
    /// Builds the progression star-up report with the same level and VIP padding as the promotion
    /// report.
    /// </summary>
    private void SendProgressionCharStarUpAnalyticReport()
    {
        JCharacter character = GetChosenChar();
        string party = "Progression_Character";
        string action = "StarUp";
        string userlevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
        userlevel = (JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100) ? "0" + JUserProfile.Instance.Level.ToString() : userlevel;
        string vippoint = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        string summonDate = character._ID;
        string mainCharacter = character._ID;
        string characterLevelUp = character.Star.ToString();
        CProgressionCharStarUpReportData analyticReportData = new CProgressionCharStarUpReportData(party, action, userlevel, vippoint, summonDate, mainCharacter, characterLevelUp);
        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportProgressionCharStarUp);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(analyticReportData);
    }

    public override void SetActive(bool val)
    {
        base.SetActive(val);
    }

    /// <summary>
    /// Redraws the slot icons, soul bar and exp bar from the chosen character without touching the
    /// badges or upgrade buttons.
    /// </summary>
    public void Refresh()
    {
        _LoadGrade();
        _LoadStar();
        _LoadExp();
    }

    /// <summary>
    /// Clears every slot label and sets each slot to the placeholder sprite and non-interactable.
    /// Pets stop there. For other characters, each grade item whose icon loads gets its icon and
    /// becomes clickable. The grade list must not be longer than the slot list.
    /// </summary>
    void _LoadGrade()
    {
        JCharacter character = GetChosenChar();

        for (int i = 0; i < mListItemSlotInfo.Count; ++i)
        {
            ItemSlotInfo slot = mListItemSlotInfo[i];
            slot.Refresh();

            

            if (character.CheckItemEquipped(i + 1))
            {
                ColorBlock colors = slot.ItemButton.colors;
                slot.ItemButton.colors = colors;
            }
            else
            {
                ColorBlock colors = slot.ItemButton.colors;
                slot.ItemButton.colors = colors;
            }

        }

        for (int i = 0; i < mListItemSlotInfo.Count; ++i)
        {
            mListItemSlotInfo[i].ItemButton.image.sprite = CUGUIAssetManager.LoadAvatar("ava_itempet");
            mListItemSlotInfo[i].ItemButton.interactable = false;
        }

        if (character.IsPet())
        {
            return;
        }

        string[] itemIDs = GetCurrentGradeItemList();
        for (int i = 0; i < itemIDs.Length; i++)
        {
            Sprite icon = CUGUIAssetManager.LoadItemIcon(itemIDs[i]);
            if (icon != null)
            {
                mListItemSlotInfo[i].ItemButton.image.sprite = icon;
                mListItemSlotInfo[i].ItemButton.interactable = true;
            }
        }
    }

    /// <summary>
    /// Fills the soul bar with the ratio of stones owned to stones needed. For example, 30 of 80
    /// gives 0.375 and the text "30 / 80". Image.fillAmount clamps extra stones to a full bar. With
    /// no star info or at the quality's star cap, the bar is full, the text shows the max-star
    /// label, and the disabled add icon appears.
    /// </summary>
    private void _LoadStar()
    {
        JCharacter character = GetChosenChar();
        int currentStar = character.Star;
        int maxStar = character.QualityInfo.MaxStar;
        JCharacterStarInfo starInfo = character.StarInfo;

        if ((starInfo != null) && (currentStar < maxStar))
        {
            int SoulStoneQuantity = character.SoulStone != null ? character.SoulStone.Quantity : 0;
            mSoulBarStar.fillAmount = (float)SoulStoneQuantity / (float)starInfo.UpgradeSoul;
            mSliderSoulBarStar.value = mSoulBarStar.fillAmount;
            mNumSoulStar.gameObject.SetActive(true);
            mNumSoulStar.text = SoulStoneQuantity.ToString() + " / " + starInfo.UpgradeSoul;
            mSoulAdd.gameObject.SetActive(true);
            mSoulAddDisable.gameObject.SetActive(false);
        }
        else
        {
            mSoulBarStar.fillAmount = 1.0f;
            mSliderSoulBarStar.value = mSoulBarStar.fillAmount;
            mNumSoulStar.text = CLanguageManager.LoadKey("_ch_desMaxStar");
            mSoulAdd.gameObject.SetActive(false);
            mSoulAddDisable.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Fills the exp bar with current exp over the level's required exp. For example, 250 of 1000
    /// gives 0.25 and the text "250 / 1000".
    /// </summary>
    private void _LoadExp()
    {
        JCharacter character = GetChosenChar();
        JCharacterLevelInfo levelInfo = character.LevelInfo;
        mExpBar.fillAmount = (float)character.Exp / (float)levelInfo.RequiredExp;
        mSliderExpBar.value = mExpBar.fillAmount;
        mNumExp.text = character.Exp.ToString() + " / " + levelInfo.RequiredExp;
    }

    /// <summary>
    /// Returns the grade item ID at the zero-based slot index that OnClickItem stored in the cache,
    /// so that index must be set before this is called.
    /// </summary>
    private string _GetItemEquipID()
    {
        JCharacter character = GetChosenChar();
        JCharacterInfo info = GetChosenCharInfo();
        int grade = GetChosenCharCurrentGrade();
        string[] itemIDs = GetCurrentGradeItemList();

        return itemIDs[CUserCache.MemCache_HeroSelectionEquipIndex];
    }
}
