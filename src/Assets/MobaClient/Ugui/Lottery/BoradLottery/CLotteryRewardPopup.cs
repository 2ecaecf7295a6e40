/*
 * Shows the items won from a lottery draw as a popup and reveals them one at a time. OnEnter turns
 * each reward record in the user profile into a keyed count, then into pooled grid entries, with
 * heroes also kept in parallel info and soul lists. OnUpdateUGUI steps through those entries frame
 * by frame: plain items play a punch animation, while a hero first opens a character panel with
 * its 3D model and waits for ConfirmHero. Closing or buying again is only possible after every
 * entry has been revealed, and OnInvisible returns the pooled entries and drops the listeners that
 * OnEnter added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CLotteryRewardPopup : CUGUIBase
{
    private GameObject mGOLayer;
    private GameObject mGOBG;
    private CUGUIButton mHideLayer;
    private CUGUIButton mConfirm;
    private CUGUIGridLayoutGroup mGridLayout;
    private CLotteryPanel mLotteryPanel;
    private Dictionary<string, int> mRewardMeta;
    private List<GameObject> mRewardItem;
    private Image mIcon;
    private Text mPrice;
    private CUGUIButton mBuy;
    private Text mTextBuy;
    /// <summary>
    /// True for a single draw; picks the buy-again label, the reveal animation speed and the flag
    /// passed to OnClickBuyContinues.
    /// </summary>
    private bool isBuyOne = false;
    /// <summary>
    /// Kept in step with mCharSoul and with the hero entries in mRewardItem, so indexCharInfo can
    /// walk all three in reveal order.
    /// </summary>
    List<JCharacterInfo> mCharInfo;
    List<int> mCharSoul;

    CUGUIButton mConfirmHero;
    GameObject mPanelCharacter;
    Text mButtonCharacterName;
    GameObject mModelDummy;
    GameObject mModel;
    bool isCanTouch = false;
    List<GameObject> mListStar = new List<GameObject>();
    Text mOwnedHero;

    bool isPlayAnim;
    bool isHeroAppear;

    public CLotteryRewardPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
    {
    }

    public event Action OnClose;
    public event Action<bool> OnClickBuyContinues;

    public override void OnInit()
    {
        base.OnInit();
        // The popup object is created from its prefab only when it is not already under
        // PopupPanel.
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupLotteryItem");
        if (ParentPanel == null)
        {
            OnCreate("PopupLotteryItem");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupLotteryItem");
        }
        mHideLayer = CGameUtility.FindObject(ParentPanel, "layerImage").GetComponent<CUGUIButton>();
        mGOLayer = CGameUtility.FindObject(ParentPanel, "layerImage");
        mGOBG = CGameUtility.FindObject(ParentPanel, "BG");
        mConfirm = CGameUtility.FindObject(ParentPanel, "Confirm").GetComponent<CUGUIButton>();
        mGridLayout = CGameUtility.FindObject(ParentPanel, "List").GetComponent<CUGUIGridLayoutGroup>();
        mBuy = CGameUtility.FindObject(ParentPanel, "Buy").GetComponent<CUGUIButton>();
        mTextBuy = CGameUtility.FindObject(ParentPanel, "TextBuy").GetComponent<Text>();
        mIcon = CGameUtility.FindObject(ParentPanel, "Icon").GetComponent<Image>();
        mPrice = CGameUtility.FindObject(ParentPanel, "Price").GetComponent<Text>();
        mConfirmHero = CGameUtility.FindObject(ParentPanel, "ConfirmHero").GetComponent<CUGUIButton>();
        mPanelCharacter = CGameUtility.FindObject(ParentPanel, "Character");
        mButtonCharacterName = CGameUtility.FindObject(ParentPanel, "Character's Name").GetComponent<Text>();
        mModelDummy = CGameUtility.FindObject(ParentPanel, "Model");
        mOwnedHero = CGameUtility.FindObject(ParentPanel, "OwnedHero").GetComponent<Text>();

        GameObject mStars = CGameUtility.FindObject(ParentPanel, "Stars");
        mListStar.Clear();

        // Stars must be named Star_0, Star_1, … in child order; LoadStar lights them by list
        // position.
        for (int i = 0; i < mStars.transform.childCount; i++)
        {
            mListStar.Add(CGameUtility.FindObject(mStars, "Star_" + i));
        }
    }
    public void SetBuyType(bool isOne)
    {
        isBuyOne = isOne;
    }
    public void SetIcon(Sprite sprite)
    {
        mIcon.sprite = sprite;
    }

    public void SetPrice(string price)
    {
        mPrice.text = price;
    }

    private void SetActivePanelReward(bool value)
    {
        mGOLayer.SetActive(value);
        mGOBG.SetActive(value);
    }

    public override void OnEnter()
    {
        // The background layer stays hidden until the first plain item is revealed or a hero is
        // confirmed.
        SetActivePanelReward(false);

        ParentPanel.SetActive(true);
        mRewardMeta = new Dictionary<string, int>();
        mRewardItem = new List<GameObject>();
        mCharInfo = new List<JCharacterInfo>();
        mCharSoul = new List<int>();
        // Listeners are added on every enter and removed in OnInvisible; without that removal a
        // second visit would fire each handler twice.
        mHideLayer.OnButtonClick.AddListener(OnHidePopupClick);
        mConfirm.OnButtonClick.AddListener(OnHidePopupClick);
        mBuy.OnButtonClick.AddListener(OnBuyPopupClick);
        mConfirmHero.OnButtonClick.AddListener(OnButtonDoneClick);

        if (isBuyOne)
            mTextBuy.text = CLanguageManager.LoadKey("_main_btnBuy1");
        else
            mTextBuy.text = CLanguageManager.LoadKey("_main_btnBuy10");

        // Must run before _Refresh, which builds the grid entries from mRewardMeta.
        SummaryRewardMeta();
        _Refresh();
    }

    /// <summary>
    /// Closes the hero panel and resumes the reveal: the held hero entry is shown and animated, and
    /// setting isPlayAnim makes OnUpdateUGUI wait for that animation before moving on.
    /// </summary>
    void OnButtonDoneClick(PointerEventData arg0)
    {
        if (mModel != null)
        {
            GameObject.Destroy(mModel);
            mModel = null;
        }

        SetActivePanelReward(true);
        if (JUserProfile.Instance.Tutorial > 0) CTutorialManager.Instance.LoadTutorialMenu(this);
        mPanelCharacter.SetActive(false);
        isHeroAppear = false;
        isHero = false;

        go.SetActive(true);
        if (isBuyOne)
        {
            anim.speed = 1f;
        }
        else
        {
            anim.speed = 2.0f;
        }
        anim.Play("FXMobaRewardItemPunch");
        isPlayAnim = true;

        go = null;
    }

    bool isHero;
    int index = 0;

    /// <summary>
    /// Reveal loop: one entry is in flight at a time, with index pointing at it and isPlayAnim
    /// telling whether its animation is running.
    /// </summary>
    public override void OnUpdateUGUI(float deltaTime)
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
        {
            // Goes through OnHidePopupClick, so Escape does nothing until every entry has been
            // revealed.
            OnHidePopupClick(null);
        }

        if (!isPlayAnim && index < mRewardItem.Count)
        {
            go = mRewardItem[index];
            anim = go.GetComponent<Animator>();
            // Each entry is hidden here and only shown when its animation starts.
            go.SetActive(false);

            if (IsHeroDetected(go)) isHero = true;
            else isHero = false;

            // When the first entry is a hero the background stays off until OnButtonDoneClick, so
            // the character panel appears on its own.
            if (!isHero && index == 0)
            {
                SetActivePanelReward(true);
            }

            if (isHero)
            {
                // While the hero panel is open isPlayAnim stays false, so this branch runs again
                // every frame; isHeroAppear stops the model and texts from being loaded again.
                if (!isHeroAppear)
                {
                    LoadModelCharacter(mCharInfo[indexCharInfo]._ID);
                    CheckOwnedHero(mCharInfo[indexCharInfo]._ID, mCharSoul[indexCharInfo]);
                    indexCharInfo++;
                    mPanelCharacter.SetActive(true);
                    isHeroAppear = true;
                }

            }
            else
            {
                go.SetActive(true);
                if (isBuyOne)
                {
                    anim.speed = 1f;
                }
                else
                {
                    // A ten-draw plays each reveal at double speed, so the longer list finishes
                    // sooner.
                    anim.speed = 2.0f;
                }
                anim.Play("FXMobaRewardItemPunch");
                isPlayAnim = true;
            }
        }
        else
        {
            if (CGameUtility.CheckAnimationDone(anim, "FXMobaRewardItemPunch"))
            {
                // Advancing here makes the next frame pick up the following entry.
                index++;
                isPlayAnim = false;
            }


            // Once the last entry has finished, touch input and the close, buy, icon and price
            // controls are turned on.
            if (index >= mRewardItem.Count)
            {
                isCanTouch = true;
                mConfirm.gameObject.SetActive(true);
                mBuy.gameObject.SetActive(true);
                mIcon.gameObject.SetActive(true);
                mPrice.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// For example stars = 2 with five star objects turns on Star_0 and Star_1 and turns off the
    /// other three.
    /// </summary>
    public void LoadStar(int stars)
    {
        for (int i = 0; i < mListStar.Count; i++)
        {
            mListStar[i].SetActive(i < stars);
        }
    }

    void LoadModelCharacter(string id)
    {
        JCharacterInfo info = CDataManager.Instance.GetCharacterInfo(id);

        mButtonCharacterName.text = info.Name;

        LoadStar(info.DefaultStar);

        int childCount = mModelDummy.transform.childCount;

        // Removes models left from an earlier hero, found by the "(Clone)" suffix that Unity gives
        // instantiated objects.
        for (int i = 0; i < childCount; i++)
        {
            if (mModelDummy.transform.GetChild(i).name.Contains("Clone"))
            {
                GameObject.Destroy(mModelDummy.transform.GetChild(i).gameObject);
            }
        }

        // Ids that do not start with 'h' use a single shop prefab loaded at once; other ids are
        // built asynchronously from default skins at the shop quality level.
        if (info._ID[0] != 'h')
        {
            string model = CDataManager.Instance.GetCharacterData(info._ID, false)._Model;
            mModel = (GameObject)GameObject.Instantiate(CDlcUtility.GetPrefab("Prefabs/Characters/" + model + "_shop", ".prefab") as GameObject);

            if (mModel != null)
            {
                GameObject dummyModel = mModelDummy;

                Vector3 scale = mModel.transform.localScale;
                Vector3 position = mModel.transform.position;

                // The prefab's own position and scale are reapplied after parenting, so they are
                // read as values local to the Model anchor.
                mModel.transform.parent = dummyModel.transform;
                mModel.transform.localPosition = position;
                mModel.transform.localEulerAngles = Vector3.zero;
                mModel.transform.localScale = scale;
                mModel.SetActive(true);
            }
        }
        else
        {
            // Runs when the asynchronous load completes, so mModel may still be null when the
            // player presses ConfirmHero.
            Action<GameObject, object> f = (asset, extraData) =>
            {
                mModel = asset;
                if (mModel != null)
                {
                    GameObject dummyModel = mModelDummy;

                    Vector3 scale = mModel.transform.localScale;
                    Vector3 position = mModel.transform.position;

                    mModel.transform.parent = dummyModel.transform;
                    mModel.transform.localPosition = position;
                    mModel.transform.localEulerAngles = Vector3.zero;
                    mModel.transform.localScale = scale;
                    mModel.SetActive(true);
                }


                if (JUserProfile.Instance.Tutorial > 0) CTutorialManager.Instance.LoadTutorialMenu(this);
            };
            int qualityLevel = (int)JAutoQualitySetting.GetInstance().QualityShopLOD;
            string[] s = CSkinManager.GetDefaultSkins(info._ID);
            CSkinnedMeshUtility.Instance.LoadAcsync(qualityLevel, info._ID, s, true, true, "Default", f, null);
        }
    }

    void CheckOwnedHero(string id, int soul)
    {
        // A soul count above 1 marks the hero as a duplicate; the message gets the hero name and
        // that count.
        if (soul > 1)
        {
            JCharacterInfo info = CDataManager.Instance.GetCharacterInfo(id);
            mButtonCharacterName.text = info.Name;
            mOwnedHero.text = string.Format(CLanguageManager.LoadKey("_main_txtHeroAlreadyExists"), info.Name, soul);
        }
        else mOwnedHero.text = string.Empty;
    }

    /// <summary>
    /// Relies on the entry's name matching the two hero pool keys used in AddRewardItem.
    /// </summary>
    bool IsHeroDetected(GameObject go)
    {
        if (go == null) return false;

        return go.name.Equals("RewardHero") || go.name.Equals("RewardHeroSoul");
    }

    Animator anim;
    public override bool OnVisible()
    {
        return true;
    }

    int indexCharInfo = 0;

    GameObject go;

    /// <summary>
    /// Returns every pooled entry, then removes the listeners added in OnEnter.
    /// </summary>
    public override bool OnInvisible()
    {
        _Clear();
        mHideLayer.OnButtonClick.RemoveAllListeners();
        mConfirm.OnButtonClick.RemoveAllListeners();
        mBuy.OnButtonClick.RemoveAllListeners();
        mConfirmHero.OnButtonClick.RemoveAllListeners();

        return true;
    }

    private void OnHidePopupClick(PointerEventData arg)
    {
        // Blocked until OnUpdateUGUI has revealed all entries.
        if (!isCanTouch) return;
        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, true, true, false, false, false, false, false, false);
        HidePopup();
        if (JUserProfile.Instance.Tutorial > 0) CTutorialManager.Instance.LoadTutorialMenu(this);
    }

    /// <summary>
    /// Raises OnClickBuyContinues with the draw type and then exits the popup without raising
    /// OnClose.
    /// </summary>
    private void OnBuyPopupClick(PointerEventData arg)
    {
        if (OnClickBuyContinues != null)
        {
            OnClickBuyContinues(isBuyOne);
        }

        State = CUGUIManager.UGUIState.OnExit;
    }

    public void HidePopup()
    {
        if (OnClose != null)
        {
            OnClose();
        }

        State = CUGUIManager.UGUIState.OnExit;
    }

    private void _Clear()
    {
        for (int i = 0; i < mRewardItem.Count; i++)
        {
            CPoolerManager.Instance.Return(mRewardItem[i]);
        }
    }

    /// <summary>
    /// Resets the reveal state so each visit starts from the first entry with the closing and
    /// buying controls hidden.
    /// </summary>
    private void _Refresh()
    {
        mRewardItem.Clear();
        mCharInfo.Clear();
        mCharSoul.Clear();

        indexCharInfo = 0;

        foreach (var item in mRewardMeta)
        {
            // The "|index" suffix added by SummaryReward is stripped, leaving the item or hero id.
            AddRewardItem(item.Key.Split('|')[0], item.Value);
        }

        isPlayAnim = false;
        isCanTouch = false;
        index = 0;
        mConfirm.gameObject.SetActive(false);
        mBuy.gameObject.SetActive(false);
        mIcon.gameObject.SetActive(false);
        mPrice.gameObject.SetActive(false);
    }

    public void SetLotteryPanel(CLotteryPanel lotteryPanel)
    {
        mLotteryPanel = lotteryPanel;
    }

    /// <summary>
    /// An id known as a character gives a hero entry (the soul variant when val &gt; 1); any other
    /// id gives a plain item entry with its avatar sprite and count text.
    /// </summary>
    void AddRewardItem(string item, int val)
    {
        JCharacterInfo heroInfo = CDataManager.Instance.GetCharacterInfo(item);

        if (heroInfo != null)
        {
            mCharInfo.Add(heroInfo);
            mCharSoul.Add(val);

            CUGUIButtonCharacter go;

            if (val > 1)
            {
                go = CPoolerManager.Instance.UseUGUI("RewardHeroSoul").GetComponent<CUGUIButtonCharacter>();
            }
            else
            {
                go = CPoolerManager.Instance.UseUGUI("RewardHero").GetComponent<CUGUIButtonCharacter>();
            }

            go.gameObject.SetActive(false);
            go.Init(false);
            go.SetInfo(heroInfo);
            go.gameObject.transform.SetParent(mGridLayout.transform, false);
            mRewardItem.Add(go.gameObject);
        }
        else
        {
            GameObject go = CPoolerManager.Instance.UseUGUI("RewardItem");
            go.SetActive(false);

            Image image = go.GetComponent<Image>();
            image.sprite = CUGUIAssetManager.LoadAvatar(item);

            Text txt = CGameUtility.FindObject(go, "Value").GetComponent<Text>();
            txt.text = val.ToString();

            go.transform.SetParent(mGridLayout.transform, false);
            mRewardItem.Add(go);
        }
    }

    private void SummaryRewardMeta()
    {
        for (int i = 0; i < JUserProfile.Instance.ListRewardJson.Count; i++)
        {
            Dictionary<string, object> data = JUserProfile.Instance.ListRewardJson[i];
            SummaryReward(data, i);
        }
    }

    /// <summary>
    /// GraduatedItem holds "id@count", with a count of 1 when there is no '@'. The id is mapped to
    /// an item's avatar id or a hero's _ID, and a HeroConvert value, which must contain '@',
    /// overrides both id and count. For example "h01@3" at index 2 becomes key "h01|2" with value
    /// 3; the index suffix keeps equal rewards from different draws as separate keys.
    /// </summary>
    private void SummaryReward(Dictionary<string, object> data, int index)
    {
        if (data.ContainsKey("GraduatedItem"))
        {
            var strVal = data["GraduatedItem"].ToString().Split('@');
            var itemId = strVal[0];
            string itemCount;
            if (strVal.Length >= 2)
                itemCount = strVal[1];
            else
                itemCount = "1";

            JItemInfo itemInfo = CDataManager.Instance.GetItemInfo(itemId);
            if (itemInfo != null)
            {
                itemId = itemInfo.AvatarID;
            }
            JCharacterInfo heroInfo = CDataManager.Instance.GetCharacterInfo(itemId);
            if (heroInfo != null)
            {
                itemId = heroInfo._ID;
            }

            if (data.ContainsKey("HeroConvert"))
            {
                itemId = data["HeroConvert"].ToString().Split('@')[0];
                heroInfo = CDataManager.Instance.GetCharacterInfo(itemId);
                if (heroInfo != null)
                {
                    itemId = heroInfo._ID;
                }
                itemCount = data["HeroConvert"].ToString().Split('@')[1];
            }
            itemId += "|" + index.ToString();
            // int.Parse throws if the count text is not an integer.
            int itemIndex = int.Parse(itemCount);
            mRewardMeta.Add(itemId, itemIndex);
        }
    }
}
