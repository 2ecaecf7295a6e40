/*
 * Shows the results of a mine collection in a popup: the gold amount, the experience reward items
 * and the gem rewards. Callers pass the earned amounts and the gem and border lists through the
 * setters, then OnEnter wires both buttons and fills each section, and EnablePopup makes the popup
 * visible. OnInit must run first, because it finds or creates the popup hierarchy and caches the
 * child widgets and their starting positions, which the fill methods use for layout. A section
 * with nothing earned is hidden, and the sections after it move up into its slot. Either button
 * closes the popup, drops the listeners and sets the state to exit.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CMineCollectionPopup :  CUGUIBase
{


    #region PROPRTIES
    private CMinePanel MinePanel;

    private CUGUIButtonBasic LayerBackgroundPanelBtn;
    private GameObject PopupCollectMine;


    // Collection

    private GameObject CollectionPanel;





    private Text Title, Intro;
    // gold
    private GameObject CollectGold;
    /// <summary>
    /// World position captured in OnInit before any layout move; the fill methods put rows back
    /// here when the rows above them are shown.
    /// </summary>
    private Vector3 CollectGoldPos;
    private Image GoldImg;
    private Text GoldQuantity;

    // xp
    private GameObject CollectExp;
    private Vector3 CollectExpPos;
    private List<Image> ExpImgList;
    private Text ExpValueTurn;
    /// <summary>
    /// Starting position of the "xN" label, used when all four item slots are filled.
    /// </summary>
    private Vector3 expValueTurnPos;


    // gem
    private GameObject CollectGem;
    private Vector3 CollectGemPos;
    private List<Image> GemImgList;
    private List<Image> GemBorderImgList;

    private CUGUIButtonBasic ConfirmBtn;


    /// <summary>
    /// Filled by the setters before OnEnter; zero or less hides the matching section and shifts the
    /// later ones up.
    /// </summary>
    private int GoldEarned;
    private int ExpItemEarned;
    private int GemItemEarned;

    /// <summary>
    /// Gem rewards and their border names, matched by index: entry i of each list describes the
    /// same shown gem.
    /// </summary>
    private List<JGem> mJGemList;
    private List<string> mGemBorderList;


    // Localize Txt
    private Text CollectTitle;
    private Text CollectDescription;

    private Text CollectConfirmTitle;


    #endregion

    #region INHERITED_FUNCTIONALITY

    public CMineCollectionPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state, string.Empty) { }

	public override void OnInit ()
	{
		base.OnInit ();

        // Looks for an existing popup under PopupPanel; if there is none, it calls OnCreate and
        // searches again.
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCollectMine");
        if (ParentPanel == null)
        {
            OnCreate("PopupCollectMine");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCollectMine");
        }
        PopupCollectMine = ParentPanel;

     
        CollectionPanel = CGameUtility.FindObject(PopupCollectMine, "CollectionPanel");
        CollectTitle = CGameUtility.FindObject(CollectionPanel, "Title").GetComponent<Text>();
        CollectDescription = CGameUtility.FindObject(CollectionPanel, "Intro").GetComponent<Text>();
        ConfirmBtn = CGameUtility.FindObject(CollectionPanel, "ConfirmBtn").GetComponent<CUGUIButtonBasic>();
        CollectConfirmTitle = CGameUtility.FindObject(ConfirmBtn.gameObject, "CLAIM").GetComponent<Text>();


        LayerBackgroundPanelBtn = CGameUtility.FindObject(PopupCollectMine, "layerImage").GetComponent<CUGUIButtonBasic>();

        Title = CGameUtility.FindObject(CollectionPanel, "Title").GetComponent<Text>();
        Intro = CGameUtility.FindObject(CollectionPanel, "Intro").GetComponent<Text>();
        CollectGold = CGameUtility.FindObject(CollectionPanel, "CollectGold");
        CollectGoldPos = CollectGold.transform.position;
        GoldImg = CGameUtility.FindObject(CollectGold, "GoldImg").GetComponent<Image>();
        GoldQuantity = CGameUtility.FindObject(CollectGold, "Quantity").GetComponent<Text>();

        CollectExp = CGameUtility.FindObject(CollectionPanel, "CollectExp");
        CollectExpPos = CollectExp.transform.position;
        ExpValueTurn = CGameUtility.FindObject(CollectExp, "ValueTurn").GetComponent<Text>();

        expValueTurnPos = ExpValueTurn.gameObject.transform.position;

        ExpImgList = new List<Image>();
        // Caches slots Item_1 to Item_4 in order and hides them, so list index i is slot
        // Item_(i+1).
        for (int i = 1; i <= 4; i++)
        {
            Image obj = CGameUtility.FindObject(CollectExp, "Item_" + i).GetComponent<Image>();
            obj.gameObject.SetActive(false);
            ExpImgList.Add(obj);
        }
        CollectGem = CGameUtility.FindObject(CollectionPanel, "CollectGem");
        CollectGemPos = CollectGem.transform.position;
        GemImgList = new List<Image>();
        GemBorderImgList = new List<Image>();
        // Keeps the Avatar and Rare images of each gem slot; the slot object, their parent, is
        // what gets shown or hidden later.
        for (int i = 1; i <= 4; i++)
        {
            GameObject obj = CGameUtility.FindObject(CollectGem, "Item_" + i);
            Image gemImg = CGameUtility.FindObject(obj, "Avatar").GetComponent<Image>();
            Image gemBorderImg = CGameUtility.FindObject(obj, "Rare").GetComponent<Image>();
            obj.SetActive(false);
            GemImgList.Add(gemImg);
            GemBorderImgList.Add(gemBorderImg);
        }

        Localize();
    }

    void Localize()
    {
        CollectTitle.text = CLanguageManager.LoadKey("_mine_txtCollectCompleteTitle");
        CollectDescription.text = CLanguageManager.LoadKey("_mine_txtCollectCompleteDes");
        CollectConfirmTitle.text = CLanguageManager.LoadKey("_mine_txtCollectCompleteConfirmBtn");
    }

    public override void OnEnter()
    {

        // Stays hidden after filling until EnablePopup is called; listeners are removed in
        // HideMineUpgradePanel, so entering again after a close registers them afresh.
        PopupCollectMine.SetActive(false);
        ConfirmBtn.gameObject.SetActive(true);
        LayerBackgroundPanelBtn.gameObject.SetActive(true);
        LayerBackgroundPanelBtn.OnButtonClick.AddListener(OnClickCancelPanel);
        ConfirmBtn.OnButtonClick.AddListener(OnClickConfirm);

        Refresh();
        // Reads the fields set through the setters, so those must be called before OnEnter.
        FillResourceEarned();
    }

    public override void OnUpdateUGUI(float dt)
    { 

    }

    /// <summary>
    /// Confirm and background taps both close the popup the same way.
    /// </summary>
    private void OnClickConfirm(PointerEventData arg0)
    {
        HideMineUpgradePanel();
    }

    private void OnClickCancelPanel(PointerEventData arg0)
    {
        HideMineUpgradePanel();

    }


    #endregion

    public void EnablePopup()
    {
        PopupCollectMine.SetActive(true);
    }

    public void SetMinePanel(CMinePanel minePanel)
    {
        MinePanel = minePanel;
    }



    public void SetMineGoldEarned(int goldEarned)
    {
        GoldEarned = goldEarned;
    }

    public void SetMineExpEarned(int expEarned)
    {
        ExpItemEarned = expEarned;
    }

    public void SetMineGemEarned(int gemEarned)
    {
        GemItemEarned = gemEarned;
    }

    /// <summary>
    /// After this call mJGemList refers to the caller's own list, so later changes the caller makes
    /// to it show up here.
    /// </summary>
    public void SetMineGemRewardList(List<JGem> gemRewardList)
    {
        mJGemList = new List<JGem>();
        mJGemList = gemRewardList;
    }

    public void SetMineGemRewardBorderList(List<string> gemBorderRewardList)
    {
        mGemBorderList = new List<string>();
        mGemBorderList = gemBorderRewardList;
    }
    #region CollecCompleteFunction



    public void FillResourceEarned()
    {
        FillGoldEarned();
        FillExpItemEarned();
        FillGemItemEarned();
    }

    void FillGoldEarned()
    {
      
        // For example, 150 earned shows "150"; zero or a negative value hides the gold row.
        if (GoldEarned > 0)
        {
            CollectGold.SetActive(true);
            GoldQuantity.text = GoldEarned.ToString();
        }
        else
        {
            CollectGold.SetActive(false);
        }

    }

    void FillExpItemEarned()
    {
        int expLevel = JUserProfile.Instance.Mine.ExpLevel;
        // A level below 1 or nothing earned hides the row; level L reads ExpDataList[L-1], so
        // level 3 uses index 2.
        if(expLevel - 1 < 0 || ExpItemEarned <= 0)
        {
            CollectExp.SetActive(false);
            return;
        }
        CollectExp.SetActive(true);
        JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(CDataManager.Instance.MineConfig.ExpDataList[expLevel-1].RewardID);
        if (rewardInfo == null)
        {
            CollectExp.SetActive(false);
            return;
        }
        // Hides all four slots first so slots left over from an earlier fill do not stay visible,
        // then shows one slot per reward item in order.
        foreach (Image img in ExpImgList) img.gameObject.SetActive(false);
        for (int i = 0; i < rewardInfo.ListItem.Count; i++)
        {
            ExpImgList[i].gameObject.SetActive(true);
            // Clears the old sprite before the avatar for this item is loaded.
            ExpImgList[i].GetComponent<Image>().sprite = null;
            string avatarName = rewardInfo.GetAvatarItemReward(rewardInfo.ListItem[i].ID);
            ExpImgList[i].GetComponent<Image>().sprite = CUGUIAssetManager.LoadAvatar(avatarName);
        }

        ExpValueTurn.text = "x" + ExpItemEarned.ToString();

        // Places the label right after the last shown item: with 2 items it moves to the slot at
        // index 2 (Item_3); with all 4 it goes back to its starting position.
        if(rewardInfo.ListItem.Count < ExpImgList.Count)
        {
            ExpValueTurn.gameObject.transform.position = ExpImgList[rewardInfo.ListItem.Count].transform.position;
        }
        else
        {
            ExpValueTurn.gameObject.transform.position = expValueTurnPos;
        }
        // CollectGold is never moved, so its position is the gold slot; the exp row takes that
        // slot when gold is hidden.
        if(GoldEarned <= 0)
        {
            CollectExp.transform.position = CollectGold.transform.position;
        }
        else
        {
            CollectExp.transform.position = CollectExpPos;
        }
    }

    void FillGemItemEarned()
    {

        int gemLevel = JUserProfile.Instance.Mine.GemLevel;
        if (gemLevel - 1 < 0 || GemItemEarned <= 0)
        {
            CollectGem.SetActive(false);
            return;
        }

        CollectGem.SetActive(true);
        JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(CDataManager.Instance.MineConfig.GemDataList[gemLevel - 1].RewardID);
        if(rewardInfo == null)
        {
            CollectGem.SetActive(false);
            return;
        }

        foreach (Image img in GemImgList) img.transform.parent.gameObject.SetActive(false);
        // Shows the smaller of the gem count and the reward's MaxItem; for example, 5 gems with
        // MaxItem 3 shows 3.
        int MaxGemShow = mJGemList.Count <= rewardInfo.MaxItem ? mJGemList.Count : rewardInfo.MaxItem;
        for (int i = 0; i < MaxGemShow; i++)
        {
            GemImgList[i].transform.parent.gameObject.SetActive(false);
            if (GemItemEarned > 0 && mJGemList.Count > i)
            {
                // The avatar name comes from the border list entry at the same index, and the
                // rarity frame sprite is "RareGem" plus the gem's Rare value, e.g. "RareGem2".
                string avatarName = rewardInfo.GetAvatarItemReward(mGemBorderList[i]);
                GemImgList[i].transform.parent.gameObject.SetActive(true);
                GemImgList[i].sprite = CUGUIAssetManager.LoadAvatar(avatarName);
                GemBorderImgList[i].sprite = CUGUIAssetManager.LoadAvatar("RareGem" + mJGemList[i].Rare);
            }
        }

        // Nothing from gold or exp puts the gem row in the gold slot. Gold with no exp (gold 0 is
        // taken by the first branch, so here gold is positive) puts it in the exp slot. Any other
        // mix keeps its own slot.
        if(GoldEarned <= 0 && ExpItemEarned <= 0)
        {
            CollectGem.transform.position = CollectGold.transform.position;
        }
        else if(GoldEarned >= 0 &&ExpItemEarned <= 0)
        {
            CollectGem.transform.position = CollectExpPos;
        }
        else
        {
            CollectGem.transform.position = CollectGemPos;
        }
    }

    /// <summary>
    /// Hides the popup, clears every listener on both buttons, and tells the UI manager through
    /// State that this screen is exiting.
    /// </summary>
    void HideMineUpgradePanel()
    {
        PopupCollectMine.SetActive(false);
        LayerBackgroundPanelBtn.OnButtonClick.RemoveAllListeners();
        ConfirmBtn.OnButtonClick.RemoveAllListeners();
     
        State = CUGUIManager.UGUIState.OnExit;
    }



    void Refresh()
    {
      
    }
    #endregion
}
