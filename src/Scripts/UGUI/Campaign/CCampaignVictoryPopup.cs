/*
 * Shows the victory popup after a campaign match. OnInit finds the buttons, texts, star animator,
 * character slots and reward grid, and points the canvases at the main camera; OnEnter then fills
 * them from the current match's node info and the user's latest reward. SetStars must be called
 * before OnEnter, because both the star animation and the wait in OnVisible read that value.
 * OnVisible attaches the Next, Retry and Quit handlers, and OnInvisible removes them, clears the
 * slot lists and returns the pooled reward objects. Next and Retry reopen the node info panel for
 * the following node or the same node, and Quit goes back to the hero info panel or the campaign
 * map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// CCampaignVictoryPopup
/// </summary>
public class CCampaignVictoryPopup : CUGUIBase
{
    public CCampaignVictoryPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state)
    {
        Name = name;
        State = state;
    }

    #region 'Attribute'
    CUGUIButtonBasic mNext;
    CUGUIButtonBasic mRetry;
    CUGUIButtonBasic mQuit;
    Image mDecorTitle;

    Text mAccLev;
    Text mAccExp;
    Text mGold;

    Animator mStar;
    /// <summary>
    /// Holds three star images, found by the names FX_Star_0_01 to FX_Star_2_01; on elite nodes
    /// _LoadAnimStar swaps their sprites.
    /// </summary>
    List<Image> mStarImgList;

    /// <summary>
    /// These three lists run in parallel by slot: index i of each comes from the child Char_i of
    /// Characters.
    /// </summary>
    List<CUGUIButtonCharacter> mChars = new List<CUGUIButtonCharacter>();
    List<Text> mCharEXPs = new List<Text>();
    List<Slider> mCharProgresses = new List<Slider>();

    CUGUIGridLayoutGroup mGridLayout;
    /// <summary>
    /// Holds the pooled objects placed under the grid for the current rewards; _Clear returns each
    /// of them to the pool.
    /// </summary>
    List<GameObject> mRewardItem = new List<GameObject>();
    /// <summary>
    /// Maps each reward id to its total count, rebuilt on each enter. Repeated ids merge, so
    /// "A|A|B" gives A=2 and B=1.
    /// </summary>
    Dictionary<string, int> mRewardMeta = new Dictionary<string, int>();

	#endregion

    #region 'Overide'

    public override void OnInit()
    {
        base.OnInit();

        // Reuses the panel if it already exists under PopupPanel; otherwise it creates the panel
        // through OnCreate and looks it up again.
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCampaignVictory");
        if (ParentPanel == null)
        {
            OnCreate("PopupCampaignVictory");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCampaignVictory");
        }

        mNext = CGameUtility.FindObject(ParentPanel, "Next").GetComponent<CUGUIButtonBasic>();
        mRetry = CGameUtility.FindObject(ParentPanel, "Retry").GetComponent<CUGUIButtonBasic>();
        mQuit = CGameUtility.FindObject(ParentPanel, "Quit").GetComponent<CUGUIButtonBasic>();

        mDecorTitle = CGameUtility.FindObject(ParentPanel, "DecorTitle").GetComponent<Image>();

        GameObject infoCard = CGameUtility.FindObject(ParentPanel, "Info");

        mAccLev = CGameUtility.FindObject(infoCard, "AccountLevel").GetComponent<Text>();
        mAccExp = CGameUtility.FindObject(infoCard, "AccountExp").GetComponent<Text>();
        mGold = CGameUtility.FindObject(ParentPanel, "Gold").GetComponent<Text>();

        mStar = CGameUtility.FindObject(ParentPanel, "FX_Stars").GetComponent<Animator>();
        mStarImgList = new List<Image>();
        for (int i = 0; i < 3; i++)
        {
            Image img = CGameUtility.FindObject(ParentPanel, "FX_Star_" + i + "_01").GetComponent<Image>();
            mStarImgList.Add(img);
        }

        mGridLayout = CGameUtility.FindObject(ParentPanel, "Items").GetComponent<CUGUIGridLayoutGroup>();

        mChars.Clear();
        mCharEXPs.Clear();

        GameObject goCharacters = CGameUtility.FindObject(ParentPanel, "Characters");
        {
            GameObject go, expBar;
            // The slot count is the child count of Characters. The children are looked up by the
            // names Char_0 up to Char_(n-1), not by position.
            for (int i = 0; i < goCharacters.transform.childCount; i++)
            {
                go = CGameUtility.FindObject(goCharacters, "Char_" + i);
                expBar = CGameUtility.FindObject(go, "ExpBar");
                mChars.Add(CGameUtility.FindObject(go, "SampleHeroV2").GetComponent<CUGUIButtonCharacter>());
                mCharEXPs.Add(CGameUtility.FindObject(expBar, "Text").GetComponent<Text>());
                mCharProgresses.Add(CGameUtility.FindObject(expBar, "Progress").GetComponent<Slider>());
            }
        }

        //For fix camera overlay
        CPlayPanel playPanel = (CPlayPanel)CUGUIManager.Instance.GetPanel("PlayPanel");
        // Hides the play panel's graphics when that panel is registered.
        if (playPanel != null)
        {
            playPanel.HideGraphics();
        }
        Camera cam = GameObject.Find("Main Camera").GetComponent<Camera>();
        Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        Canvas canvasOnTop = GameObject.Find("CanvasOnTop").GetComponent<Canvas>();
        // Both canvases render through the main camera, which is switched to orthographic with its
        // color effect turned off.
        canvas.worldCamera = cam;
        canvasOnTop.worldCamera = cam;
        cam.orthographic = true;
        cam.GetComponent<AmplifyColorEffect>().enabled = false;
        cam.transform.parent.transform.position = new Vector3(999, 999, 999);

    }

    /// <summary>
    /// Sets the title sprite for the language, activates the panel, then fills the buttons, stars,
    /// account info, characters and reward items in that order.
    /// </summary>
    public override void OnEnter()
    {
        // English uses the "Result_victory" sprite; every other language uses "Result_chienthang".
        if (CLanguageManager.defaultLanguage == ELanguageMode.ENGLISH)
        {
            mDecorTitle.sprite = CUGUIAssetManager.LoadAtlas_General2("Result_victory");
        }
        else
        {
            mDecorTitle.sprite = CUGUIAssetManager.LoadAtlas_General2("Result_chienthang");
        }

        ParentPanel.SetActive(true);

        _LoadButtonAvailable();
        _LoadAnimStar();
        _LoadInfo();
        _LoadCharacters();
        _LoadItems();
    }

    public override bool OnVisible()
    {
        // Only main-campaign nodes wait here. Until the state matching the star count has finished
        // (star 3 checks FXStar2, the state _LoadAnimStar played), it returns false and attaches
        // no handlers. The other node types go straight to the same steps as below.
        if (CDataManager.Instance.CampaignMatchInfo.NodeInfo.Type == MOBA.ENodeType.Campaign_Main)
        {
            if (!CGameUtility.CheckAnimationDone(mStar, "FXStar" + (star - 1)))
            {
                return false;
            }

            if (JUserProfile.Instance.IsTutorial())
            {
                CTutorialManager.Instance.LoadTutorialMenu(this);
            }
            if (CUserCache.GetUserLevelUp())
            {
                CUGUIManager.Instance.ShowPopupOnTop("UpAccPopup");
            }
            // Handlers are attached here and removed in OnInvisible, so one show and hide cycle
            // adds each handler once.
            mNext.OnButtonClick.AddListener(OnClickNext);
            mRetry.OnButtonClick.AddListener(OnClickRetry);
            mQuit.OnButtonClick.AddListener(OnClickQuit);
            return true;
        }
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }
        if (CUserCache.GetUserLevelUp())
        {
            CUGUIManager.Instance.ShowPopupOnTop("UpAccPopup");
        }
        mNext.OnButtonClick.AddListener(OnClickNext);
        mRetry.OnButtonClick.AddListener(OnClickRetry);
        mQuit.OnButtonClick.AddListener(OnClickQuit);
        return true;
    }

    public override void OnUpdateUGUI(float deltaTime)
    {

    }


    public override void OnExit()
    {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }
    }

    public override bool OnInvisible()
    {
        // Removes the handlers added in OnVisible, empties the slot lists filled in OnInit, and
        // returns the reward objects to the pool.
        mNext.OnButtonClick.RemoveAllListeners();
        mRetry.OnButtonClick.RemoveAllListeners();
        mQuit.OnButtonClick.RemoveAllListeners();
        mChars.Clear();
        mCharEXPs.Clear();
        mCharProgresses.Clear();
        _Clear();
        return true;
    }

    /// <summary>
    /// Pops the UI flow back to NodeInfoPanel before _LoadNextNodeInfoPanel opens the panel for the
    /// next node; the loading popup is shown on top last.
    /// </summary>
    void OnClickNext(PointerEventData arg0)
    {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.HideTutorial();
        }
        CAudioManager.Instance.OnActionpharseEnd();
        CUGUIManager.Instance.PopFlow("NodeInfoPanel");
        _LoadNextNodeInfoPanel();
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup");
    }

    /// <summary>
    /// Follows the same steps as Next, but reopens the info panel for the node just played.
    /// </summary>
    void OnClickRetry(PointerEventData arg0)
    {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.HideTutorial();
        }
        CAudioManager.Instance.OnActionpharseEnd();
        CUGUIManager.Instance.PopFlow("NodeInfoPanel");
        _ReloadNodeInfoPanel();
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup");
    }

    void OnClickQuit(PointerEventData arg0)
    {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.HideTutorial();
        }
        CAudioManager.Instance.OnActionpharseEnd();
        // Returns to the hero info panel when that flow is on the stack, otherwise to the campaign
        // map.
        if (CUGUIManager.Instance.CheckFlowExist("HeroInfoPanel"))
        {
            CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("HeroInfoPanel"), true);
        }
        else
        {
            CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("CampaignMapPanel"), true);
        }
        CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup");
    }
    #endregion

    #region 'Public Function'
    /// <summary>
    /// Holds the star count earned. _LoadAnimStar plays an animation only for the values 1 to 3,
    /// and the default of 0 plays none.
    /// </summary>
    int star = 0;
    public void SetStars(int _star)
    {
        star = _star;
    }
    #endregion

    #region 'Private Function'

    void _LoadAnimStar()
    {
        if (mStar != null)
        {
            JNodeInfo curNodeInfo = CDataManager.Instance.CampaignMatchInfo.NodeInfo;

            int idxElite = -1;
            if (curNodeInfo.Type == MOBA.ENodeType.Campaign_Elite)
            {
                // Elite ids map to a chapter sprite. For example, _ID 22001 gives (2000 / 1000) -
                // 1 = 1, so numOfChap is 2 and the sprite is "Star_elite_2". An id of 20500 gives
                // 0 - 1 = -1, so no sprite is swapped.
                idxElite = (curNodeInfo._ID - 20001) / 1000 - 1;
            }

            if (idxElite >= 0)
            {
                int numOfChap = idxElite + 1;
                string star_material = "Star_elite_" + numOfChap;

                for (int i = 0; i < mStarImgList.Count; i++)
                {
                    mStarImgList[i].sprite = CUGUIAssetManager.LoadAtlas_General(star_material);
                }
            }

            // Star values 1, 2 and 3 play FXStar0, FXStar1 and FXStar2, the same state OnVisible
            // waits on.
            switch (star)
            {
                case 1:
                    mStar.Play("FXStar0");                    
                    break;
                case 2:
                    mStar.Play("FXStar1");
                    break;
                case 3:
                    mStar.Play("FXStar2");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Elite nodes show Retry only while node.Turn &gt; 0, and show Next only when a next elite
    /// node exists. If the elite node is missing, both buttons keep their earlier state. For other
    /// node types, Retry is shown only on Campaign_Main.
    /// </summary>
    void _LoadButtonAvailable()
    {
        JNodeInfo curNodeInfo = CDataManager.Instance.CampaignMatchInfo.NodeInfo;
        if (curNodeInfo != null)
        {
            if (curNodeInfo.Type == MOBA.ENodeType.Campaign_Elite)
            {
                JCampaignEliteNode node = JUserProfile.Instance.Campaign.GetEliteNode(curNodeInfo._ID);
                if (node == null)
                {
                    return;
                }
                mRetry.gameObject.SetActive(node.Turn > 0);

                JCampaignNode nextEliteNodeInfo = JUserProfile.Instance.Campaign.GetNextEliteNode(curNodeInfo._ID);
                mNext.gameObject.SetActive(nextEliteNodeInfo != null);
            }
            else
            {
                mRetry.gameObject.SetActive(curNodeInfo.Type == MOBA.ENodeType.Campaign_Main);

                // Opened from the hero info flow, Next is always hidden.
                if (CUGUIManager.Instance.CheckFlowExist("HeroInfoPanel"))
                {
                    mNext.gameObject.SetActive(false);
                    return;
                }
                #region Normal node
                JCampaignChapterInfo campaignChapterInfo = CDataManager.Instance.GetCampaignChapterInfo(curNodeInfo.Chapter);

                if (campaignChapterInfo != null)
                {
                    int highestChapter = JUserProfile.Instance.Campaign.HighestChapter;
                    int limitChapter = CDataManager.Instance.GeneralInfo.Campaign.LimitChapter;

                    // With no unlock list, Next is hidden. A chapter below both the highest
                    // reached chapter and the limit shows Next; for example, chapter 3 with
                    // highest 5 and limit 10. Otherwise Next is hidden only on the chapter's end
                    // node.
                    if (curNodeInfo.NodeUnlockList == null || curNodeInfo.NodeUnlockList.Count == 0)
                    {
                        mNext.gameObject.SetActive(false);
                    }
                    else if (campaignChapterInfo._Chapter < highestChapter && campaignChapterInfo._Chapter < limitChapter)
                    {
                        mNext.gameObject.SetActive(true);
                    }
                    else
                    {
                        mNext.gameObject.SetActive(curNodeInfo._ID != campaignChapterInfo.EndNodeID);
                    }
                }
                #endregion
            }
        }
    }

    void _LoadInfo()
    {
		mAccLev.text		= "Lv:" + JUserProfile.Instance.Level;
        mAccExp.text 		= "+" + JUserProfile.Instance.CurReward.Exp;
		mGold.text 			= "+" + JUserProfile.Instance.CurReward.Gold;
	}
	
    void _LoadCharacters()
    {
        List<JReward.CharacterExpReward> ListCharacterExp = JUserProfile.Instance.CurReward.ListCharacterExp;
        if (ListCharacterExp != null)
        {
            // The loop runs over the smaller of the two counts: 5 rewarded characters with 4 slots
            // fill 4. Unused slots, and slots whose character is not in the profile, are left
            // untouched.
            int count = ListCharacterExp.Count < mChars.Count ? ListCharacterExp.Count : mChars.Count;
            for (int i = 0; i < count; i++)
            {
                JCharacter character = JUserProfile.Instance.GetCharacter(ListCharacterExp[i]._ID);
                if (character != null)
                {
                    mChars[i].transform.parent.gameObject.SetActive(true);
                    mChars[i].Init(false);
                    mChars[i].SetData(character);
                    mCharEXPs[i].text = "EXP +" + ListCharacterExp[i].IncExp;
                    if (mCharProgresses[i] == null)
                    {
                        Debug.Log("null");
                    }
                    // The bar shows current exp over the exp required at the current level, in
                    // float division; for example, 150 / 300 gives 0.5.
                    mCharProgresses[i].value = (float)character.Exp / (float)CDataManager.Instance.GetCharacterLevelInfo(character.Level).RequiredExp;
                }
            }
        }
    }

    void _LoadItems()
    {
        mRewardMeta.Clear();
        // Reads only the first entry of ListRewardJson, so that list needs at least one element.
        SummaryReward(JUserProfile.Instance.ListRewardJson[0]);

        foreach (KeyValuePair<string, int> reward in mRewardMeta)
        {
            AddRewardItem(reward.Key, reward.Value);
        }
    }
    /// <summary>
    /// An id known as a character becomes a pooled hero card, and its count is not shown. Any other
    /// id becomes a pooled RewardItem with the item's avatar and the count. An item matching the
    /// cached find id plays the OK animation, and the cache is then cleared so that animation plays
    /// once.
    /// </summary>
    void AddRewardItem(string item, int val)
    {        
        JCharacterInfo info = CDataManager.Instance.GetCharacterInfo(item);
        if (info != null)
        {
            CUGUIButtonCharacter heroCard = CPoolerManager.Instance.UseUGUI("SampleHeroV2").GetComponent<CUGUIButtonCharacter>();
            heroCard.Init(false);
            heroCard.SetInfo(info);
            heroCard.gameObject.transform.SetParent(mGridLayout.transform, false);

            mRewardItem.Add(heroCard.gameObject);
        }
        else
        {
            GameObject item_rw = CPoolerManager.Instance.UseUGUI("RewardItem");
            Image img = item_rw.GetComponent<Image>();
            img.sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GetItemInfo(item).AvatarID);
            Text txt = CGameUtility.FindObject(item_rw, "Value").GetComponent<Text>();
            txt.text = val.ToString();
            item_rw.transform.SetParent(mGridLayout.transform, false);

            if (item.Equals(CUserCache.GetIDItemFind()))
            {
                item_rw.GetComponent<Animator>().Play("FXMobaRewardItemOk_01");
                CUserCache.SetIDItemFind(string.Empty);
            }
            else
            {
                item_rw.GetComponent<Animator>().Play("FXMobaRewardItemPunch");
            }

            mRewardItem.Add(item_rw);
        }
    }

    /// <summary>
    /// Reads up to three optional '|' separated lists. Each id is replaced by its info _ID when the
    /// lookup succeeds. ListItemID and ListCharacterID add 1 per entry; GraduatedItem entries may
    /// carry "id@n" to add n. For example, GraduatedItem "A@3|A|B" gives A=4 and B=1.
    /// </summary>
    void SummaryReward(Dictionary<string, object> data)
    {
        //List itemID    
        if (data.ContainsKey("ListItemID"))
        {
            string listItem = data["ListItemID"].ToString();
            string[] listItemArray = listItem.Split('|');
            for (int i = 0; i < listItemArray.Length; i++)
            {
                string item = listItemArray[i];
                JItemInfo itemInfo = CDataManager.Instance.GetItemInfo(item);
                if (itemInfo != null)
                {
                    item = itemInfo._ID;
                }

                if (!mRewardMeta.ContainsKey(item))
                {
                    mRewardMeta[item] = 0;
                }
                mRewardMeta[item]++;
            }
        }

        //list character
        if (data.ContainsKey("ListCharacterID"))
        {
            string listChar = data["ListCharacterID"].ToString();
            string[] listCharArray = listChar.Split('|');
            for (int i = 0; i < listCharArray.Length; i++)
            {
                string character = listCharArray[i];
                JCharacterInfo charInfo = CDataManager.Instance.GetCharacterInfo(character);
                if (charInfo != null)
                {
                    character = charInfo._ID;
                }

                if (!mRewardMeta.ContainsKey(character))
                {
                    mRewardMeta[character] = 0;
                }
                mRewardMeta[character]++;
            }
        }

        //Graduate Items
        if (data.ContainsKey("GraduatedItem"))
        {
            string listGraduated = data["GraduatedItem"].ToString();
            string[] listGraduatedArray = listGraduated.Split('|');

            for (int i = 0; i < listGraduatedArray.Length; i++)
            {
                string reward = listGraduatedArray[i];
                string[] detailReward = reward.Split('@');

                string item = reward;
                string numberItem = "1";

                // Only an entry that splits into exactly two parts is read as id and count.
                // Anything else keeps the whole entry as the id, with a count of 1.
                if (detailReward.Length == 2)
                {
                    item = detailReward[0];
                    numberItem = detailReward[1];
                }
                JItemInfo itemInfo = CDataManager.Instance.GetItemInfo(item);
                if (itemInfo != null)
                {
                    item = itemInfo._ID;
                }

                // The character lookup runs after the item lookup, so an id known to both ends up
                // as the character's _ID.
                JCharacterInfo charInfo = CDataManager.Instance.GetCharacterInfo(item);
                if (charInfo != null)
                {
                    item = charInfo._ID;
                }

                // int.Parse throws on a count that is not numeric.
                int numberAdd = int.Parse(numberItem);
                if (!mRewardMeta.ContainsKey(item))
                {
                    mRewardMeta[item] = 0;
                }
                mRewardMeta[item] += numberAdd;
            }
        }
    }

    void _Clear()
    {
        for (int i = 0; i < mRewardItem.Count; i++)
        {
            CPoolerManager.Instance.Return(mRewardItem[i]);
        }
        mRewardItem.Clear();
    }

    void _LoadNextNodeInfoPanel()
    {
        if (CDataManager.Instance.CampaignMatchInfo.NodeInfo != null)
        {
            JNodeInfo curNodeInfo = CDataManager.Instance.CampaignMatchInfo.NodeInfo;
            int curNodeID = CDataManager.Instance.CampaignMatchInfo.NodeInfo._ID;
            MOBA.ENodeType curNodeType = CDataManager.Instance.CampaignMatchInfo.NodeInfo.Type;

            if (curNodeType == MOBA.ENodeType.Campaign_Elite)
            {
                LoadNextEliteNodeInfoPanel(curNodeID);
            }
            else
            {
                LoadNextNormalInfoPanel(curNodeInfo);
            }
        }
    }

    /// <summary>
    /// Follows the first unlocked node at each step. It skips nodes whose Star is -1 while their id
    /// is below HighestNodeID, and stops at a node that is missing, has a different star value, or
    /// has an id at or above the highest. For example, 101 unlocks 102 (star -1, highest 105), and
    /// 102 unlocks 103 (star 2), so 103 is opened. A chain that runs out of unlocks opens nothing.
    /// </summary>
    void LoadNextNormalInfoPanel(JNodeInfo curNodeInfo)
    {
        if (curNodeInfo.NodeUnlockList == null || curNodeInfo.NodeUnlockList.Count == 0)
        {
            return;
        }

        JCampaignNode nextNodeInfo = null;

        int idNodeToFind = curNodeInfo._ID;

        do
        {
            if (nextNodeInfo == null)
            {
                idNodeToFind = curNodeInfo.NodeUnlockList[0];
            }
            else
            {
                if (nextNodeInfo.Info.NodeUnlockList == null || nextNodeInfo.Info.NodeUnlockList.Count == 0)
                {
                    return;
                }
                idNodeToFind = nextNodeInfo.Info.NodeUnlockList[0];
            }
            nextNodeInfo = JUserProfile.Instance.Campaign.GetNode(idNodeToFind);
        }
        while (nextNodeInfo != null && nextNodeInfo.Star == -1 && nextNodeInfo._ID < JUserProfile.Instance.Campaign.HighestNodeID);

        if (nextNodeInfo != null)
        {
            // Stores the chosen node and its chapter in the user cache before the panel opens.
            CUserCache.SetCampaignCurrentNodeID(nextNodeInfo._ID);
            CUserCache.SetCampaignCurrentChapter(nextNodeInfo.Info.Chapter);
            CAudioManager.Instance.OnActionpharseEnd();

            CUGUIManager.Instance.ShowPanelOfScene("NodeInfoPanel", () =>
            {
                CNodeInfoPanel nodeInfoPanel = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                nodeInfoPanel.SetNornalCampaignNodeInfo(nextNodeInfo.Info);
                nodeInfoPanel.SetNodeInfo(nextNodeInfo.Info);
                // Extra nodes pass -1 instead of the node's star count.
                nodeInfoPanel.SetStars(nextNodeInfo.Info.Type == MOBA.ENodeType.Campaign_Extra ? -1 : nextNodeInfo.Star);
                nodeInfoPanel.InitTabStatus();
                nodeInfoPanel.CheckRaidStatus();
            }, true);

        }
    }

    /// <summary>
    /// With no next elite node, it opens the campaign map marked at its last node. Otherwise it
    /// pairs the elite node with its normal node: the cache stores the elite id with the normal
    /// node's chapter, and the panel receives both infos. If no normal node is paired, nothing
    /// opens.
    /// </summary>
    void LoadNextEliteNodeInfoPanel(int curNodeID)
    {
        JCampaignNode nextEliteNodeInfo = JUserProfile.Instance.Campaign.GetNextEliteNode(curNodeID);
        if (nextEliteNodeInfo == null)
        {
            CUGUIManager.Instance.ShowPanelOfScene("CampaignMapPanel", () =>
            {
                CCampaignMapPanel campaignMapPanel = (CCampaignMapPanel)CUGUIManager.Instance.GetPanel("CampaignMapPanel");
                campaignMapPanel.SetLastNode(true);
            }, true);
            return;
        }

        JCampaignNode nextNormalNodeInfo = JUserProfile.Instance.Campaign.GetNormalNodeOfEliteNode(nextEliteNodeInfo._ID);
        if (nextNormalNodeInfo != null)
        {
            CUserCache.SetCampaignCurrentNodeID(nextEliteNodeInfo._ID);
            CUserCache.SetCampaignCurrentChapter(nextNormalNodeInfo.Info.Chapter);
            CAudioManager.Instance.OnActionpharseEnd();

            CUGUIManager.Instance.ShowPanelOfScene("NodeInfoPanel", () =>
            {
                CNodeInfoPanel nodeInfoPanel = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                nodeInfoPanel.SetNornalCampaignNodeInfo(nextNormalNodeInfo.Info);
                nodeInfoPanel.SetNodeInfo(nextEliteNodeInfo.Info);
                if (nextEliteNodeInfo != null)
                {
                    nodeInfoPanel.SetStars(nextEliteNodeInfo.Star);
                }
                else
                {
                    nodeInfoPanel.SetStars(0);
                }
                nodeInfoPanel.InitTabStatus();
                nodeInfoPanel.CheckRaidStatus();
            }, true);
        }
    }

    /// <summary>
    /// Reopens the info panel for the node just played, using the profile's star count for it, or 0
    /// when the profile has no such node.
    /// </summary>
    void _ReloadNodeInfoPanel()
    {
        CAudioManager.Instance.OnActionpharseEnd();
        JNodeInfo curNodeInfo = CDataManager.Instance.CampaignMatchInfo.NodeInfo;
        if (curNodeInfo != null)
        {            
            CUGUIManager.Instance.ShowPanelOfScene("NodeInfoPanel", () =>
            {
                CNodeInfoPanel nodeInfoPanel = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                JCampaignNode curNode = JUserProfile.Instance.Campaign.GetNode(curNodeInfo._ID);
                nodeInfoPanel.SetNodeInfo(curNodeInfo);
                if (curNode != null)
                {
                    nodeInfoPanel.SetStars(curNode.Star);
                }
                else
                {
                    nodeInfoPanel.SetStars(0);
                }

                nodeInfoPanel.InitTabStatus();
            }, true);
        }
    }
    #endregion
	
}
