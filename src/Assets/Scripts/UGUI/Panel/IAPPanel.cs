/*
 * Builds and runs the in-app purchase screen. On entry it fills a scroll view with pooled pack
 * widgets, choosing each widget by the pack's PackType. It then shows the player's VIP level, an
 * experience bar, and one marker per VIP bonus reward placed along that bar. Refresh must create
 * the marker list before ProcessVipReward fills it, and OnInvisible unhooks and destroys the
 * markers. RequestVIPPointUpgrade queues a purchase for the server, and its completion handler
 * announces a level-up, rebuilds the markers and redraws the bar.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using JCore;

using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CIAPPanel : CUGUIBase
{
    /// <summary>
    /// Scale given to each instantiated reward marker, so it keeps unit size once it is reparented
    /// under the Reward object.
    /// </summary>
    private Vector3 mDefaulScale = new Vector3(1.0f, 1.0f, 1.0f);
    /// <summary>
    /// Reused buffer for a marker's anchored position. CreateRewardIndicator overwrites all three
    /// components before each use, so the starting value here reaches no marker.
    /// </summary>
    private Vector3 mRewardIndicatorPos = new Vector3(1.0f,1.0f,1.0f);

    // Panel object
    private CUGUIButton back;
    private GameObject backGround;
    private GameObject panelShop;
    private CUGUIButtonBasic vipInfoBtn;
    private CUGUIButtonBasic shopbtn;
    private Text vipInfoTxt;
    private CUGUIScrollView scroll;
    private GameObject vipData;
    private GameObject VIPInfo;
    private Image fill;
    private Slider slider;
    private Text point;
    private Text currentVIP;
    private Text nextVIP;
    private GameObject mReward;
    /// <summary>
    /// Reward marker instances for the current VIP level, in the same order as the bonus list they
    /// were built from. UpdateRewardIndicatorStatus depends on that order.
    /// </summary>
    private List<GameObject> mRewardIndicatorList;
    /// <summary>
    /// Holds both the On and Off buttons of every marker, two entries per marker, so their
    /// listeners can be removed in one pass.
    /// </summary>
    private List<CUGUIButtonBasic> mRewardIndicatorBtnList;

    /// <summary>
    /// UpdateRewardIndicatorStatus sets this to true when at least one marker's VIPPoint threshold
    /// has been reached.
    /// </summary>
    private bool mDoUnlockBonusReward;

    /// <summary>
    /// After a purchase this is compared with the profile's VIP level to decide whether the
    /// level-up dialog appears. This class changes it only through the PreviousVIPLevel setter.
    /// </summary>
    private int mPreviousVIPLevel;
    public int PreviousVIPLevel
    {
        get { return this.mPreviousVIPLevel; }
        set { this.mPreviousVIPLevel = value; }
    }

    public CIAPPanel( int id, string name, CUGUIManager.UGUIState state, string prefabName ) : base( id, name, state, prefabName )
    {
    }

    /// <summary>
    /// Resolves the panel's widgets once, by name, under the canvas child named after PrefabName.
    /// The later methods use these fields without null checks.
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();

        ParentPanel = CGameUtility.FindObject( GameObject.Find( "Canvas" ), PrefabName );

        panelShop = CGameUtility.FindObject( ParentPanel, "PanelShop" );

        backGround = CGameUtility.FindObject( ParentPanel, "BackGround" );
        VIPInfo = CGameUtility.FindObject( backGround, "VIPInfo" );
        vipInfoTxt = CGameUtility.FindObject( VIPInfo, "txtVIPInfo" ).GetComponent<Text>();
        vipInfoBtn = VIPInfo.GetComponent<CUGUIButtonBasic>();

        shopbtn = CGameUtility.FindObject( ParentPanel, "Shop" ).GetComponent<CUGUIButtonBasic>();
        back = CGameUtility.FindObject( ParentPanel, "Back" ).GetComponent<CUGUIButton>();
        scroll = CGameUtility.FindObject( panelShop, "Scroll" ).GetComponent<CUGUIScrollView>();
        vipData = CGameUtility.FindObject( backGround, "VIPData" );
        fill = CGameUtility.FindObject( vipData, "Fill" ).GetComponent<Image>();
        slider = CGameUtility.FindObject( vipData, "Slider" ).GetComponent<Slider>();
        point = CGameUtility.FindObject( vipData, "Point" ).GetComponent<Text>();

        currentVIP = CGameUtility.FindObject( vipData, "CurrentVIP" ).GetComponent<Text>();
        nextVIP = CGameUtility.FindObject( vipData, "NextVIP" ).GetComponent<Text>();
        mReward = CGameUtility.FindObject( vipData, "Reward" );
    }

    /// <summary>
    /// The order matters here: listeners and packs come first, then Refresh creates an empty marker
    /// list, and only then does ProcessVipReward fill it.
    /// </summary>
    public override void OnEnter()
    {
        base.OnInit();

        ParentPanel.SetActive( true );
        CUGUIManager.Instance.HUDPanel.SetActiveTopBar( false );
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar( false, true, true );

        CUGUIManager.Instance.PushFlow( this );

        //AddEvents
        back.OnButtonClick.AddListener( OnClickBack );
        shopbtn.OnButtonClick.AddListener( OnClickShop );
        vipInfoBtn.OnButtonClick.AddListener( OnClickVIPInfo );

        //Create Scroll
        List<JPackInfo> packInfoAvailable = CDataManager.Instance.GetListPackInfoAvailable();
        for ( int i = 0 ; i < packInfoAvailable.Count ; i++ )
        {
            JPackInfo pack = packInfoAvailable[i];

            if ( pack.PackType == "One" )
            {
                GameObject obj = CPoolerManager.Instance.UseUGUI( "IAPPack_One" );
                CIAPPack_One IAPOne = obj.GetComponent<CIAPPack_One>();
                IAPOne.storeInfo = CDataManager.Instance.GetStoreInfoByStoreInfoID( pack.StoreInfoID );
                IAPOne.Reset();
                IAPOne.SetIAPPanel( this );
                IAPOne.Init( pack.TimeEnd , pack.StoreImageURL );
                scroll.AddItem( obj );
            }
            else if ( pack.PackType == "BigOne" )
            {
                GameObject obj = CPoolerManager.Instance.UseUGUI( "IAPPack_BigOne" );
                CIAPPack_BigOne IAPBigOne = obj.GetComponent<CIAPPack_BigOne>();
                IAPBigOne.storeInfo = CDataManager.Instance.GetStoreInfoByStoreInfoID( pack.StoreInfoID );
                IAPBigOne.Reset();
                IAPBigOne.SetIAPPanel( this );
                IAPBigOne.Init( pack.TimeEnd , pack.StoreImageURL );
                scroll.AddItem( obj );
            }
            else if ( pack.PackType == "BigThree" )
            {
                GameObject obj = CPoolerManager.Instance.UseUGUI( "IAPPack_BigThree" );
                CIAPPack_BigThree IAPBigThree = obj.GetComponent<CIAPPack_BigThree>();
                JStoreInfo[] infos = new JStoreInfo[3];
                // StoreInfoID must hold at least three IDs separated by '|', for example "a|b|c".
                // With fewer parts, the indexing below throws.
                string[] storeInfoIDs = pack.StoreInfoID.Split( '|' );
                infos[0] = CDataManager.Instance.GetStoreInfoByStoreInfoID( storeInfoIDs[0] );
                infos[1] = CDataManager.Instance.GetStoreInfoByStoreInfoID( storeInfoIDs[1] );
                infos[2] = CDataManager.Instance.GetStoreInfoByStoreInfoID( storeInfoIDs[2] );
                IAPBigThree.storeInfo_0 = infos[0];
                IAPBigThree.storeInfo_1 = infos[1];
                IAPBigThree.storeInfo_2 = infos[2];
                IAPBigThree.Reset();
                IAPBigThree.SetIAPPanel( this );
                IAPBigThree.Init( pack.TimeEnd , pack.StoreImageURL );
                scroll.AddItem( obj );
            }
        }
        // Lays out every item added above before the scroll is moved.
        scroll.Reposition( true );
        scroll.MoveToStartInstance();//先移到起始位置

        // Must run before ProcessVipReward, because CreateRewardIndicator appends to the list that
        // Refresh creates.
        Refresh();

        Localize();//本地化语言

        ProcessVipInfo();

        ProcessVipReward();
    }

    public override void OnUpdateUGUI( float dt )
    {
        // Escape acts like the back button, but only when no popup is open and the tutorial is not
        // running. OnClickBack does not read its argument, so it is passed null.
        if ( Input.GetKeyDown( KeyCode.Escape ) && !CUGUIManager.Instance.IsPopupOnScene() && !JUserProfile.Instance.IsTutorial() )
        {
            OnClickBack( null );
        }
    }

    public override void OnExit()
    {
        // Resets every pack widget by testing for each of the three pack components in turn, then
        // empties the scroll view. The VIP info button and the reward markers are released in
        // OnInvisible instead.
        back.OnButtonClick.RemoveAllListeners();
        shopbtn.OnButtonClick.RemoveAllListeners();
        for ( int i = 0 ; i < scroll.Count ; i++ )
        {
            if ( scroll.GetListItems()[i].GetComponent<CIAPPack_One>() != null )
            {
                scroll.GetListItems()[i].GetComponent<CIAPPack_One>().Reset();
            }
            else if ( scroll.GetListItems()[i].GetComponent<CIAPPack_BigOne>() != null )
            {
                scroll.GetListItems()[i].GetComponent<CIAPPack_BigOne>().Reset();
            }
            else if ( scroll.GetListItems()[i].GetComponent<CIAPPack_BigThree>() != null )
            {
                scroll.GetListItems()[i].GetComponent<CIAPPack_BigThree>().Reset();
            }
        }
        scroll.RemoveAllItem();
    }

    public override bool OnInvisible()
    {
        // Unhooks every marker button, destroys the markers and empties the list, then drops the
        // VIP info button's listener.
        RemoveRewardIndicatorListener();
        DestroyRewardIndicator();

        vipInfoBtn.OnButtonClick.RemoveAllListeners();
        return true;
    }

    // EVENT
    private void OnClickBack( PointerEventData arg0 )
    {
        // Goes back to the panel whose name GetPopFlow returns.
        CUGUIManager.Instance.ShowPanelOfScene( CUGUIManager.Instance.GetPopFlow(), true );
    }

    private void OnClickShop( PointerEventData arg0 )
    {
        CUGUIManager.Instance.ShowPanelOfScene( "ShopPanel" , true );
    }

    private void OnClickVIPInfo( PointerEventData arg0 )
    {
        CUGUIManager.Instance.ShowPopup( "PopupVIPInfo" , string.Empty );
    }

    //-----------------------------

    #region Save Load Image IAP
    private void Refresh()
    {
        // Starts a new, empty marker list. Any earlier instances are not destroyed here;
        // DestroyRewardIndicator is what removes them from the scene.
        mRewardIndicatorList = new List<GameObject>();
    }

    public void SaveTextureToFile(Texture2D texture, string filename)
    {
        // The file name is the JCrypto.CalculateMD5 result for filename plus ".tmp", placed under
        // persistentDataPath. LoadTextureToFile builds the identical path, so a name saved here is
        // read back there. The texture is stored PNG-encoded.
        string path = Application.persistentDataPath + "/" + JCrypto.CalculateMD5(filename) + ".tmp";
        File.WriteAllBytes(path, texture.EncodeToPNG());
    }

    public byte[] LoadTextureToFile(string filename)
    {
        string path = Application.persistentDataPath + "/" + JCrypto.CalculateMD5(filename) + ".tmp";
        // Returns null both when the file is absent and when reading it throws, so a caller cannot
        // tell the two cases apart.
        if (File.Exists(path))
        {
            try
            {
                return File.ReadAllBytes(path);
            }
            catch
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }
    #endregion

    //----------------------------

    private void Localize()
    {
        vipInfoTxt.text = CLanguageManager.LoadKey("_vip_txtVIPInfoBtn");
    }

    private void ProcessVipInfo()
    {
        // Needs a VIP level of at least 1, because level L reads vipInfo[L - 1]. A level greater
        // than vipInfo.Count throws on that read.
        int currentUserVipLevel = JUserProfile.Instance.VIP._VIP;
        int currentUserVipPoint = JUserProfile.Instance.VIP.Exp;
        List<JVIPInfo> vipInfo = CDataManager.Instance.ListVIPInfo;    
                    
        JVIPInfo currentVIPInfo = vipInfo[currentUserVipLevel - 1];

        currentVIP.text = "VIP " + currentUserVipLevel.ToString();

        // Below the top level, the bar shows Exp divided by the RequiredExp of entry L - 1, and
        // the next label shows L + 1.
        if (currentUserVipLevel < vipInfo.Count)
        {
            int nextUserVipLevel = currentUserVipLevel + 1;
            nextVIP.text = "VIP " + nextUserVipLevel.ToString();

            // Example: Exp 250 with RequiredExp 1000 gives 0.25, and the point text reads
            // "250/1000". The slider mirrors the fill.
            fill.fillAmount = ((float)currentUserVipPoint / (float)currentVIPInfo.RequiredExp);
            slider.value = fill.fillAmount;
        }
        else
        {
            // At the top level (L equal to vipInfo.Count), the bar is full and both labels show L.
            // The point text switches to the RequiredExp of entry L - 2.
            currentVIPInfo = vipInfo[currentUserVipLevel - 2];
            nextVIP.text = "VIP " + currentUserVipLevel.ToString();

            fill.fillAmount = 1.0f;
            slider.value = 1.0f;
        }

        point.text = currentUserVipPoint.ToString() + "/" + currentVIPInfo.RequiredExp.ToString();
    }

    private void ProcessVipReward()
    {
        // Builds one marker per bonus reward of the current level, placing each at VIPPoint /
        // RequiredExp along the bar, then hooks up their buttons. With an empty bonus list no
        // markers are made, and the button list is replaced by an empty one.
        int currentUserVipLevel = JUserProfile.Instance.VIP._VIP;
        List<JVIPInfo> vipInfo = CDataManager.Instance.ListVIPInfo;
        
        JVIPInfo currentVIPInfo = vipInfo[currentUserVipLevel - 1];
        List<JVIPBonusReward> bonusList = CDataManager.Instance.GetVIPBonusRewardList( currentUserVipLevel );

        if ( bonusList.Count > 0 )
        {
            for ( int i = 0; i < bonusList.Count; i++ )
            {
                // Example: VIPPoint 300 against RequiredExp 1000 gives 0.3, which places the
                // marker at 30% of the bar's width.
                float percent = (float) bonusList[i].VIPPoint / (float) currentVIPInfo.RequiredExp;
                CreateRewardIndicator( bonusList[ i ] , percent );
            }
        }

        AddRewardIndicatorListener();
    }

    /// <summary>
    /// Instantiates the marker prefab loaded through CDlcUtility under Reward. It names the marker
    /// "Item_" plus the reward ID so OnClickBonusReward can recover the ID, and places it at
    /// percent of Reward's rect width while keeping Reward's own y and z.
    /// </summary>
    private void CreateRewardIndicator( JVIPBonusReward bonusReward , float percent )
    {
        string path = "Prefabs/VIP/RewardIndicator";
        UnityEngine.Object obj = CDlcUtility.GetPrefab(path, ".prefab");
        RectTransform mRewardRectTransform = mReward.GetComponent<RectTransform>();
        GameObject current = GameObject.Instantiate( obj ) as GameObject;
        GameObject on = CGameUtility.FindObject( current , "On" );
        current.name = "Item_" + bonusReward.RewardID;
        current.transform.parent = mReward.transform;
        current.transform.localScale = mDefaulScale;
        RectTransform currentTransform = current.GetComponent<RectTransform>();
        // Example: a Reward rect 400 wide with percent 0.3 puts the marker at x = 120.
        mRewardIndicatorPos.Set( mRewardRectTransform.rect.width * percent , mRewardRectTransform.anchoredPosition3D.y , mRewardRectTransform.anchoredPosition3D.z );
        currentTransform.anchoredPosition3D = mRewardIndicatorPos;


        int currentUserVipPoint = JUserProfile.Instance.VIP.Exp;

        // The On child is visible only once the player's Exp reaches the reward's VIPPoint. An Exp
        // equal to VIPPoint counts as reached.
        if ( currentUserVipPoint < bonusReward.VIPPoint )
        {
            on.SetActive( false );
        }
        else
        {
            on.SetActive( true );
        }

        mRewardIndicatorList.Add( current );
    }

    private void AddRewardIndicatorListener()
    {
        // Replaces the button list instead of appending to it. Both On and Off route to
        // OnClickBonusReward, which works out the reward from the marker's name.
        mRewardIndicatorBtnList = new List<CUGUIButtonBasic>();
        for ( int i = 0; i < mRewardIndicatorList.Count; i++ )
        {
            CUGUIButtonBasic on = CGameUtility.FindObject( mRewardIndicatorList[i] , "On" ).GetComponent<CUGUIButtonBasic>();
            CUGUIButtonBasic off = CGameUtility.FindObject( mRewardIndicatorList[i] , "Off" ).GetComponent<CUGUIButtonBasic>();
            on.OnButtonClick.AddListener( OnClickBonusReward );
            off.OnButtonClick.AddListener( OnClickBonusReward );
            mRewardIndicatorBtnList.Add( on );
            mRewardIndicatorBtnList.Add( off );
        }
    }

    private void RemoveRewardIndicatorListener()
    {
        // Only the listeners are cleared; the buttons stay in the list until
        // AddRewardIndicatorListener replaces it.
        for ( int i = 0; i < mRewardIndicatorBtnList.Count; i++ )
        {
            mRewardIndicatorBtnList[ i ].OnButtonClick.RemoveAllListeners();
        }
    }

    private void UpdateRewardIndicatorStatus()
    {
        // Re-evaluates each existing marker against the current Exp without rebuilding anything.
        // bonusList[i] must describe the same reward as marker i, which holds when both come from
        // the same level's list in the same order.
        int currentUserVipLevel = JUserProfile.Instance.VIP._VIP;
        int currentUserVipPoint = JUserProfile.Instance.VIP.Exp;
        List<JVIPBonusReward> bonusList = CDataManager.Instance.GetVIPBonusRewardList( currentUserVipLevel );
        mDoUnlockBonusReward = false;

        for ( int i = 0; i < mRewardIndicatorList.Count; i++ )
        {
            GameObject on = CGameUtility.FindObject( mRewardIndicatorList[ i ] , "On" );

            if ( currentUserVipPoint < bonusList[ i ].VIPPoint )
            {
                on.SetActive( false );
            }
            else
            {
                on.SetActive( true );
                mDoUnlockBonusReward = true;
            }
        }
    }

    private void DestroyRewardIndicator()
    {
        // Destroys every marker and then clears the list, so a second call finds the list empty.
        for ( int i = mRewardIndicatorList.Count - 1; i >= 0; i-- )
        {
            GameObject.Destroy( mRewardIndicatorList[ i ] );
        }

        mRewardIndicatorList.Clear();
    }

    public void RequestVIPPointUpgrade(int package, string jsonreceipt )
    {
        // package is an index into VIPBundleConfig.VIPDataList. That entry's VIPPoint and the
        // receipt JSON are queued as an IAPPurchase online action, and FlushAction runs
        // OnProcessVIPPointUpgradeComplete with the result.
        List<CVIPBundleData> dataList = CDataManager.Instance.VIPBundleConfig.VIPDataList;

        JOnlineAction resetAction = new JOnlineAction();
        resetAction.Action = EOnlineAction.IAPPurchase;
        resetAction.Data["vipExp"] = dataList[package].VIPPoint;
        resetAction.Data["receipt"] = jsonreceipt;
        JAccount.Instance.AddOnlineAction(resetAction);
        JAccount.Instance.FlushAction( OnProcessVIPPointUpgradeComplete );
    }

    public void OnProcessVIPPointUpgradeComplete( bool isSuccessful )
    {
        // A failed flush leaves the screen unchanged.
        if ( isSuccessful )
        {
            int currentLevel = JUserProfile.Instance.VIP._VIP;
            // On a level-up, a dialog names the new level and the markers are rebuilt, because
            // both the bonus list and RequiredExp belong to the new level.
            if ( mPreviousVIPLevel < currentLevel )
            {
            CDialog1ButtonPopup prompt = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
        string promptTitle = CLanguageManager.LoadKey("_vip_txtUpVIPCompleteTitle");
        string promptContent = CLanguageManager.LoadKey("_vip_txtUPVIPCompleteContent") + " " + currentLevel;
        string promptConfrim = CLanguageManager.LoadKey("_vip_txtUpVIPCompleteConfirm");
        prompt.SetContent(promptTitle, promptContent, promptConfrim);

                // The old markers are removed first, so ProcessVipReward starts from an empty list
                // and registers the buttons again.
                DestroyRewardIndicator();
                ProcessVipReward();
            }

            List<Dictionary<string, object>> bonusReceivedList = JUserProfile.Instance.ListVIPBonusReward;
            // If the profile records any received bonus rewards, they are shown in the
            // received-rewards popup.
            if ( bonusReceivedList != null && bonusReceivedList.Count > 0 )
            {
                CVIPBonusRewardPopup prompt = ( CVIPBonusRewardPopup ) CUGUIManager.Instance.ShowPopup( "VIPBonusRewardPopup" , string.Empty );
                prompt.SetTitleReceived( "_vip_txtVIPBonusRewardReceived" );
                prompt.SetRewardReceived();
            }

            // Runs after any rebuild, so the On states reflect the updated Exp; the bar is redrawn
            // last.
            UpdateRewardIndicatorStatus();
            ProcessVipInfo();
        }
    }

    private void OnClickBonusReward( PointerEventData arg0 )
    {
        // The pressed object is a marker's On or Off child, so its parent carries the name
        // "Item_<RewardID>". For example, "Item_42" splits into "Item" and "42" and looks up
        // reward 42. A name without '_' is ignored, and a non-numeric second part makes int.Parse
        // throw.
        string name = arg0.pointerPress.transform.parent.name;
        string[] tempName = name.Split("_".ToCharArray());
        if ( tempName.Length < 2 ) { return; }
        int index = int.Parse( tempName[1] );
        JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo( index );

        // An ID with no matching reward is logged, and no popup is opened.
        if ( rewardInfo == null )
        {
            Debug.LogError( "[CVIPInfoPopup] : Error message - Something wrong with reward info - reward ID : " + index );
            return;
        }

        CVIPBonusRewardPopup prompt = ( CVIPBonusRewardPopup ) CUGUIManager.Instance.ShowPopupOnTop( "VIPBonusRewardPopup" , string.Empty );
        prompt.SetTitleInfo( "_vip_txtVIPBonusRewardInfo" );
        prompt.SetRewardInfo( rewardInfo );
    }
}
