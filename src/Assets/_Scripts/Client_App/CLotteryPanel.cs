/*
 * Runs the lottery screen: each entry in the "lottery" shop catalog becomes a pack with buy-one
 * and buy-ten buttons bound to a "TicketLottery (i)" slot in the grid. A purchase queues a Lottery
 * online action and flushes it. The server callback only records the outcome, and the per-frame
 * update waits on the shared gem animator before it shows a reward popup or a not-enough-money
 * dialog. The panel holds state the packs read: which button was pressed and whether each ticket
 * cooldown is over. A one-second timer keeps those flags and the first two packs' timer labels
 * current. Pressing back only plays the disappear animation, and the update loop navigates once it
 * finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using JCore;

/// <summary>
/// Holds isBuyOne and the two cooldown flags that every nested pack reads, plus the background and
/// gem animators that all packs share.
/// </summary>
public class CLotteryPanel : CUGUIBase {
    /// <summary>
    /// One pack per catalog item. Init must run before Show, Refresh or the timer setters, because
    /// they use the UI references that Init finds under mRoot.
    /// </summary>
    class LotteryPack{
		public CLotteryPanel mParent;
        public GameObject mRoot;
        public JShopItemInfo mLotteryInfo;
        public JShopItemInfo mLotteryBuy10Info;
        GameObject BuyOne;
        GameObject Buy10;
        GameObject Timeout;
        Text mTime;
        Text mCoolDown;
        Text mTitle;
        Text mDec;
        Image mIconBuyOne;
        Text mTextBuyOne;
        CUGUIButton mButtonBuyOne;
        Image mIconBuy10;
        Text mTextBuy10;
        CUGUIButton mButtonBuy10;
        bool mCanBuyOne;
        bool mCanBuy10;
        CLotteryRewardPopup mRewardPopup;
        /// <summary>
        /// These three flags are set together by OnBuyItemComplete. isBuyDone gates UpdateLottery,
        /// and isBuyReturnComplete is cleared once the explosion has been started, so it is
        /// triggered once per purchase.
        /// </summary>
        bool isBuyDone = false;
        bool isBuySuccess;
        bool isBuyReturnComplete;

        /// <summary>
        /// A currency other than "Gold" or "Diamond" skips Refresh, so a new pack of that kind
        /// keeps both buy flags false.
        /// </summary>
        public void Show() {
			if (mLotteryInfo.Currency.Equals("Gold"))
				Refresh(mParent.coolDownBuyGold);
			
			if (mLotteryInfo.Currency.Equals("Diamond"))
				Refresh(mParent.coolDownBuyDiamond);
        }

		public void Init(){
            mTitle = CGameUtility.FindObject(mRoot, "Text").GetComponent<Text>();
            mDec = CGameUtility.FindObject(mRoot, "Des").GetComponent<Text>();

            // Child "1" holds the single-draw controls and child "10" the ten-draw controls, each
            // with an icon, a price text and a button.
            GameObject lLotteryOne = CGameUtility.FindObject(mRoot, "1");
            mIconBuyOne = CGameUtility.FindObject(lLotteryOne, "Icon").GetComponent<Image>();
			mTextBuyOne = CGameUtility.FindObject(lLotteryOne, "Text").GetComponent<Text>();
			mButtonBuyOne = CGameUtility.FindObject(lLotteryOne, "BUY1").GetComponent<CUGUIButton>();
			BuyOne = lLotteryOne;
			

            GameObject lLotteryBuy10 = CGameUtility.FindObject(mRoot, "10");
            mIconBuy10 = CGameUtility.FindObject(lLotteryBuy10, "Icon").GetComponent<Image>();
			mTextBuy10 = CGameUtility.FindObject(lLotteryBuy10, "Text").GetComponent<Text>();
			mButtonBuy10 = CGameUtility.FindObject(lLotteryBuy10, "BUY10").GetComponent<CUGUIButton>();
			Buy10 = lLotteryBuy10;

            Timeout = CGameUtility.FindObject(mRoot, "TimeFree");
			mTime = CGameUtility.FindObject(Timeout, "Time").GetComponent<Text>();
			mCoolDown = CGameUtility.FindObject(Timeout, "CoolDown").GetComponent<Text>();

			// Hide removes these listeners. The panel's Clear calls Hide before new packs rebind
			// the same scene buttons, so handlers do not pile up across visits.
			mButtonBuyOne.OnButtonClick.AddListener (OnBuyOneClick);
			mButtonBuy10.OnButtonClick.AddListener (OnBuy10Click);
		}

		/// <summary>
		/// mCanBuyOne comes from the last Refresh. The continue button on the reward popup also
		/// calls this handler with null.
		/// </summary>
		private void OnBuyOneClick(PointerEventData arg0){
			if (mCanBuyOne){
				// Tells CalculateItemComplete which info (single or ten) to use for price, icon
				// and analytics.
				mParent.isBuyOne = true;
				DoRequest(mLotteryInfo._ID);
            }
            else
            {
                // The popup is still open when this click came from its continue button, so the
                // dialog's close action restores the top bar and background effect.
                if (mRewardPopup != null && mRewardPopup.State == CUGUIManager.UGUIState.OnUpdateUGUI)
                {
                    CDialog0ButtonPopup Popup = CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", string.Empty) as CDialog0ButtonPopup;
                    Popup.SetContent(CLanguageManager.LoadKey("_main_contentNotEnoughMoney"));
                    Popup.SetAction(rewardPopup_OnCloseFail);
                } else {
                    CDialog0ButtonPopup lPopup = CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", string.Empty) as CDialog0ButtonPopup;
                    lPopup.SetContent(CLanguageManager.LoadKey("_main_contentNotEnoughMoney"));
                }
            }
		}

		/// <summary>
		/// Unlike the single-draw path, an unaffordable ten-draw always attaches the restore action
		/// to the dialog.
		/// </summary>
		private void OnBuy10Click(PointerEventData arg0){
			if(mCanBuy10){
				mParent.isBuyOne = false;
                DoRequest(mLotteryBuy10Info._ID);
            }
            else
            {
                CDialog0ButtonPopup lPopup = CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", string.Empty) as CDialog0ButtonPopup;
                lPopup.SetContent(CLanguageManager.LoadKey("_main_contentNotEnoughMoney"));
                lPopup.SetAction(rewardPopup_OnCloseFail);
            }
		}

        /// <summary>
        /// During the tutorial the checkpoint is only raised to 20000, never lowered. The
        /// background effect and top-bar change start as soon as the action is flushed, before the
        /// callback reports an outcome.
        /// </summary>
        private void DoRequest(int itemID)
        {
            if (JUserProfile.Instance.IsTutorial())
            {
                CTutorialManager.Instance.HideTutorial();
                if (JUserProfile.Instance.Tutorial < 20000)
                {
                    CTutorialManager.Instance.SaveTutorialCheckPoint(20000);
                }
            }
            JOnlineAction lOnlineAction = new JOnlineAction();
			lOnlineAction.Action = EOnlineAction.Lottery;
			lOnlineAction.Data["shopID"] = itemID;
			JAccount.Instance.AddOnlineAction(lOnlineAction);
            JAccount.Instance.FlushAction(OnBuyItemComplete);
			if (!mParent.FX_BG.gameObject.activeSelf)
				mParent.FX_BG.gameObject.SetActive (true);
			mParent.FX_BG.Play ("FXLottery_BG_0");
            CUGUIManager.Instance.HUDPanel.SetActiveTopBar(false, true, true, true, true, true, true);
        }

		/// <summary>
		/// Records the result only. Reward handling is deferred to UpdateLottery so that it lines
		/// up with the gem animation.
		/// </summary>
		public void OnBuyItemComplete(bool obj){
			isBuyDone = true;
			isBuyReturnComplete = true;
			isBuySuccess = obj;
		}

		/// <summary>
		/// A success shows the reward popup only when ListRewardJson is non-null. Resetting
		/// isBuyDone stops UpdateLottery from calling this again for the same purchase.
		/// </summary>
		void CalculateItemComplete(){
			if (isBuySuccess) {
				if (JUserProfile.Instance.ListRewardJson != null)
                {
					mRewardPopup = CUGUIManager.Instance.ShowPopup ("LotteryRewardPopup", string.Empty) as CLotteryRewardPopup;
					mRewardPopup.SetLotteryPanel (mParent);
					if (mParent.isBuyOne){
                        SendLotteryPurchaseTypeAnalyticReport(true, mLotteryInfo);
                        mRewardPopup.SetIcon (CUGUIAssetManager.LoadItemIcon (mLotteryInfo.Currency));
						mRewardPopup.SetPrice (mLotteryInfo.DisplayPrice.ToString());
						int v1 = JUserProfile.Instance.GetCurrencyValueByString("LGTicket");
						int v2 = JUserProfile.Instance.GetCurrencyValueByString("LDTicket");
						// Example: a Gold single draw with LGTicket at 1 and the gold cooldown
						// over shows the FREE label instead of DisplayPrice.
						if(mLotteryInfo.Currency == "Gold" && v1 > 0){
							if(mParent.coolDownBuyGold)
								mRewardPopup.SetPrice(CLanguageManager.LoadKey("_main_txtFREE"));
						}
						if(mLotteryInfo.Currency == "Diamond" && v2 > 0){
							if (mParent.coolDownBuyDiamond)
								mRewardPopup.SetPrice(CLanguageManager.LoadKey("_main_txtFREE"));
						}
					} else {
                        SendLotteryPurchaseTypeAnalyticReport(false, mLotteryBuy10Info);
                        mRewardPopup.SetIcon (CUGUIAssetManager.LoadItemIcon(mLotteryBuy10Info.Currency));
						mRewardPopup.SetPrice (mLotteryBuy10Info.DisplayPrice.ToString());
					}
					mRewardPopup.SetBuyType (mParent.isBuyOne);
					// The handlers are subscribed on every new popup, and each one unsubscribes
					// itself when it fires.
					mRewardPopup.OnClose += rewardPopup_OnClose;
					mRewardPopup.OnClickBuyContinues += rewardPopup_OnClickBuyContinues;
				}
			}else {
                CDialog0ButtonPopup lPopup = CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", string.Empty) as CDialog0ButtonPopup;
                lPopup.SetContent(CLanguageManager.LoadKey("_main_contentNotEnoughMoney"));
                lPopup.SetAction(rewardPopup_OnCloseFail);
            } 
			// Cooldowns are checked again before every pack is reshown, so balances changed by the
			// purchase reach all buttons.
			isBuyDone = false;
			mParent.CheckCoolDown ();
			mParent.RefreshPack ();
		}

        /// <summary>
        /// Any currency other than "Gold" is labelled Diamond in the pack name, e.g.
        /// "BuyTen_Diamond".
        /// </summary>
        private void SendLotteryPurchaseTypeAnalyticReport(bool doBuyOne, JShopItemInfo purchaseInfo)
        {
            string reportType = "Lottery";

            string pack = string.Empty;
            if (doBuyOne)
            {
                if (purchaseInfo.Currency.Equals("Gold"))
                    pack = "BuyOne_" + purchaseInfo.Currency;
                else
                    pack = "BuyOne_Diamond";
            }
            else
            {
                if (purchaseInfo.Currency.Equals("Gold"))
                    pack = "BuyTen_" + purchaseInfo.Currency;
                else
                    pack = "BuyTen_Diamond";
            }

            // Pads the level to three digits: 7 gives "007", 42 gives "042" on the next line, and
            // 150 stays "150". VIP is padded to two digits, e.g. 3 gives "03".
            string playerLevelExtension = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString(): JUserProfile.Instance.Level.ToString();
            playerLevelExtension = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : playerLevelExtension;
            string playerVipExtension = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();

            string rewardCurrency = string.Empty;
            // A TrackingNote with one part reports that part and one with two parts reports the
            // second. Three or more parts, e.g. "a|b|c", send no report at all.
            string[] splittedTrackingNote = purchaseInfo.TrackingNote.Split('|');
            if (splittedTrackingNote.Length == 1)
            {
                rewardCurrency = splittedTrackingNote[0];
            }
            else if (splittedTrackingNote.Length == 2)
            {
                rewardCurrency = splittedTrackingNote[1];
            }
            else
                return;

            // The price goes into the field matching the currency and the other field is "0". Any
            // currency that is neither gives "0" for both.
            string priceGold = purchaseInfo.Currency == "Gold" ? purchaseInfo.Price.ToString() : "0";
            string priceDiamond = purchaseInfo.Currency == "Diamond" ? purchaseInfo.Price.ToString() : "0";

            CLotteryPurchaseTypeReportData reportData = new CLotteryPurchaseTypeReportData(reportType, pack, playerLevelExtension, playerVipExtension, rewardCurrency, priceGold, priceDiamond);
            // The action and its data are appended to two parallel lists in the same call, so
            // their indices stay paired.
            CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportLotteryPurchaseType);
            CAnalyticReportManager.Instance.AnalyticReportDataList.Add(reportData);
        }
		
		/// <summary>
		/// Refresh runs here only when the pack's currency string is one of the ticket names. The
		/// top bar and the background state are restored either way.
		/// </summary>
		void rewardPopup_OnCloseFail() {
			CUGUIManager.Instance.HUDPanel.SetActiveTopBar (true, false, true, true, true, true, true);
			if (mLotteryInfo.Currency.Equals("LGTicket"))
				Refresh(mParent.coolDownBuyGold);
			if(mLotteryInfo.Currency.Equals("LDTicket"))
				Refresh(mParent.coolDownBuyDiamond);
			mParent.FX_BG.Play ("FXLottery_BG 1");
		}

		void rewardPopup_OnClose() {
			mRewardPopup.OnClose -= rewardPopup_OnClose;
			if (mLotteryInfo.Currency.Equals("LGTicket"))
				Refresh(mParent.coolDownBuyGold);
			if(mLotteryInfo.Currency.Equals("LDTicket"))
				Refresh(mParent.coolDownBuyDiamond);
			mParent.FX_BG.Play ("FXLottery_BG 1");
		}

		/// <summary>
		/// true repeats a single draw and false a ten draw, through the same affordability checks
		/// as a button press.
		/// </summary>
		void rewardPopup_OnClickBuyContinues(bool value) {
            mRewardPopup.OnClickBuyContinues -= rewardPopup_OnClickBuyContinues;
            if (value)
				OnBuyOneClick(null);
			else
                OnBuy10Click(null);
		}

        /// <summary>
        /// Two-phase state machine. While the result is fresh, it starts the gem explosion, after a
        /// full idle loop or when the explosion is already 60% through. It then waits for the
        /// explosion to reach 60% on success, or continues at once on failure, and calls
        /// CalculateItemComplete.
        /// </summary>
        public void UpdateLottery(float dt)
        {
            if (isBuyDone)
			{
				if (isBuyReturnComplete){
					if (mParent.FX_Gem.GetCurrentAnimatorStateInfo (0).IsName ("FXLottery_Gem_Idle")) {
						// normalizedTime of 1.0 or more means the idle clip has played at least
						// one full cycle, so the explosion does not cut it mid-loop.
						if(mParent.FX_Gem.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1.0f){
							mParent.FX_Gem.Play ("FXLottery_Gem_Explosion");
							isBuyReturnComplete = false;
							// Returning keeps the explosion branch below from testing the state in
							// the same frame the clip was just switched.
							return;
						}
					}
					if (mParent.FX_Gem.GetCurrentAnimatorStateInfo (0).IsName ("FXLottery_Gem_Explosion")) {
						if(mParent.FX_Gem.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.6f){
							mParent.FX_Gem.Play ("FXLottery_Gem_Explosion");
							isBuyReturnComplete = false;
						}
					}
				}else{
					if(isBuySuccess){
						if (mParent.FX_Gem.GetCurrentAnimatorStateInfo (0).IsName ("FXLottery_Gem_Explosion")) {
							if(mParent.FX_Gem.GetCurrentAnimatorStateInfo (0).normalizedTime >= 0.6f){
								CalculateItemComplete();
							}
						}
					} else {
						CalculateItemComplete();
					}
				}
				
            }
            
        }

		/// <summary>
		/// Removes every listener on both buttons, including any added outside Init.
		/// </summary>
		public void Hide(){
			mButtonBuyOne.OnButtonClick.RemoveAllListeners ();
			mButtonBuy10.OnButtonClick.RemoveAllListeners ();
		}

		/// <summary>
		/// Both buy flags are reset and then derived again. Example: a Gold pack priced 500 with 2
		/// LGTicket and the cooldown over switches to ticket currency at price 1, and 2 &gt;= 1
		/// sets mCanBuyOne. With 0 tickets the gold balance must reach 500.
		/// </summary>
		public void Refresh(bool coolDownComplete = true){
			Buy10.SetActive (false);
			BuyOne.SetActive (false);
			mCanBuyOne = false;
			mCanBuy10 = false;
			BuyOne.SetActive (true);
			Buy10.SetActive (true);
            // Title and description are localisation keys taken from the pack's reward info.
            JRewardInfo lRewardInfo = mLotteryInfo.GetRewardInfo();
            mTitle.text = CLanguageManager.LoadKey(lRewardInfo.Name);
            mDec.text = CLanguageManager.LoadKey(lRewardInfo.Description);

            string currency = mLotteryInfo.Currency;
            int price = mLotteryInfo.Price;
            int value;
            int gold = JUserProfile.Instance.GetCurrencyValueByString("LGTicket");
            int gem = JUserProfile.Instance.GetCurrencyValueByString("LDTicket");
            if (coolDownComplete){
                if (mLotteryInfo.Currency == "Gold" && gold > 0){
					currency = "LGTicket";
					price = 1;
					_SetTimeout("LGTicket");
				}
				if(mLotteryInfo.Currency == "Diamond" && gem > 0){
					currency = "LDTicket";
					price = 1;
					_SetTimeout("LDTicket");
				}
			}
			
			
			// The icon always uses the pack's own currency, even when the price has switched to a
			// ticket.
			mIconBuyOne.sprite = CUGUIAssetManager.LoadItemIcon (mLotteryInfo.Currency);
			if(currency.Equals("LGTicket")){
				if(mParent.coolDownBuyGold)
					mTextBuyOne.text = CLanguageManager.LoadKey("_main_txtFREE");
				else
					mTextBuyOne.text = mLotteryInfo.DisplayPrice.ToString();
			}else if(currency.Equals("LDTicket")){
				if(mParent.coolDownBuyDiamond)
					mTextBuyOne.text = CLanguageManager.LoadKey("_main_txtFREE");
				else
					mTextBuyOne.text = mLotteryInfo.DisplayPrice.ToString();
			}else{
				mTextBuyOne.text = mLotteryInfo.DisplayPrice.ToString();
			}
			// value is reused: first the single-draw balance, then below the balance in the
			// ten-draw currency.
			value = JUserProfile.Instance.GetCurrencyValueByString (currency);
			if (value >= price) {
				mCanBuyOne = true;
			} 

			// The ten-draw item comes from catalog "lottery_<id>" and only its first entry is
			// used. An empty result returns early with mCanBuy10 false and mLotteryBuy10Info
			// unchanged.
			List<JShopItemInfo> itemInfoList = new List<JShopItemInfo> ();
			CDataManager.Instance.GetShopItemByShopCatalog ("lottery_" + mLotteryInfo._ID, itemInfoList);
			if (itemInfoList.Count == 0)
				return;
			mLotteryBuy10Info = itemInfoList[0];
			mIconBuy10.sprite = CUGUIAssetManager.LoadItemIcon (mLotteryBuy10Info.Currency);
			mTextBuy10.text = mLotteryBuy10Info.DisplayPrice.ToString ();
			value = JUserProfile.Instance.GetCurrencyValueByString (mLotteryBuy10Info.Currency);
			if (value >= mLotteryBuy10Info.Price) {
				mCanBuy10 = true;
			}
		}

		/// <summary>
		/// Shows the ticket count over the daily allowance (e.g. 2 tickets with DailyNumber 3 gives
		/// "2/3") and hides the cooldown text. SetCoolDown does the reverse.
		/// </summary>
		public void _SetTimeout(string currency){
			if (!mTime.gameObject.activeSelf)
				mTime.gameObject.SetActive (true);
			if (mCoolDown.gameObject.activeSelf)
				mCoolDown.gameObject.SetActive (false);

			JCurrencyInfo lCurrencyInfo = CDataManager.Instance.GetCurrencyInfo (currency);
			int Value = JUserProfile.Instance.GetCurrencyValueByString (currency);
			mTime.text = string.Format("{0}/{1}", Value.ToString(), lCurrencyInfo.DailyNumber.ToString());
		}

		/// <summary>
		/// Shows already formatted remaining time and hides the ticket count.
		/// </summary>
		public void SetCoolDown(string value){
			if (mTime.gameObject.activeSelf)
				mTime.gameObject.SetActive (false);
			if (!mCoolDown.gameObject.activeSelf)
				mCoolDown.gameObject.SetActive (true);
			mCoolDown.text = value;
		}
	}

    CUGUIButton mBack;
    List<LotteryPack> mListPacks;
    CUGUIGridLayoutGroup mLayoutGroup;
    bool isBuyOne = false;
    Animator FX_BG;
	Animator FX_Gem;
	Animator FX_Lotter;
    JTimer mTimer;
    bool isExit = false;
    Camera mCamera3D;

    /// <summary>
    /// Scratch value reused within one timer tick, first for the gold ticket and then for the
    /// diamond ticket.
    /// </summary>
    long coolDownMillisecond = 0;
    /// <summary>
    /// true means the ticket block has no remaining time. CheckCoolDown only sets these flags,
    /// while the timer in OnUpdateUGUI can clear them again.
    /// </summary>
    public bool coolDownBuyGold = false;
    public bool coolDownBuyDiamond = false;

    public CLotteryPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName) {
    }


    /// <summary>
    /// mListPacks is created once here and reused by every later Refresh.
    /// </summary>
    public override void OnInit() {
	    base.OnInit(); 
		Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
        mCamera3D = GameObject.Find("3DCamera").GetComponent<Camera>();
        ParentPanel = CGameUtility.FindObject(GameObject.Find("Canvas"), PrefabName);
		mLayoutGroup = CGameUtility.FindObject (ParentPanel, "Grid").GetComponent<CUGUIGridLayoutGroup> ();
        mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();
		FX_BG = CGameUtility.FindObject (ParentPanel, "FXLottery_BG").GetComponent<Animator>();
		FX_Gem = CGameUtility.FindObject (ParentPanel, "FXLottery_Gem").GetComponent<Animator> ();
		FX_Lotter = ParentPanel.GetComponent<Animator>();
		mListPacks = new List<LotteryPack>();
    }

    /// <summary>
    /// The 3D camera is drawn above with a depth-only clear while the panel is shown. OnInvisible
    /// restores depth 1 and a solid-colour clear.
    /// </summary>
    public override void OnEnter() {
        mCamera3D.depth = 3.0f;
        mCamera3D.clearFlags = CameraClearFlags.Depth;

		ParentPanel.SetActive (true);
        mBack.OnButtonClick.AddListener(OnClickBack);
        Refresh();
        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, true, true, false);
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);
        CUGUIManager.Instance.PushFlow(this);
        CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");
		SetProjectionCamera (true);


        // The background effect stays hidden until a purchase, when DoRequest activates it.
        FX_BG.gameObject.SetActive(false);
		FX_Lotter.Play("FXLottery_Panel_Appear");
		mTimer = new JTimer();
		// A 0.01 s first countdown makes the first cooldown update run almost at once. Later ticks
		// use 1 s.
		mTimer.SetCountDown(0.01f);
		isExit = false;
	}

	public override void OnExit() {
	}

    /// <summary>
    /// Catalog order decides the UI slot: item i binds to "TicketLottery (i)". CheckCoolDown runs
    /// before the packs so that Show reads current flags.
    /// </summary>
    void Refresh(){
		Clear ();
		List<JShopItemInfo> itemInfoList = new List<JShopItemInfo> ();
		CDataManager.Instance.GetShopItemByShopCatalog ("lottery", itemInfoList);
		
        CheckCoolDown();
		for (int i = 0; i < itemInfoList.Count; i++) {
			JShopItemInfo purchaseInfo = itemInfoList[i];
			LotteryPack pack = new LotteryPack ();
			pack.mParent = this;
			pack.mLotteryInfo = purchaseInfo;
			pack.mRoot = CGameUtility.FindObject (mLayoutGroup.gameObject, "TicketLottery (" + i + ")");
			pack.mRoot.GetComponent<RectTransform>().SetParent(mLayoutGroup.transform, false);
			pack.Init ();
			pack.Show ();
			mListPacks.Add (pack);
		}
    }

    public void CheckCoolDown()
    {
        if (JUserProfile.Instance.CurrencyBlock.GetRemainingTimeMs("LGTicket") <= 0)
        {
            coolDownBuyGold = true;
        }

        if (JUserProfile.Instance.CurrencyBlock.GetRemainingTimeMs("LDTicket") <= 0)
        {
            coolDownBuyDiamond = true;
        }
    }

	/// <summary>
	/// Reshows every pack with the current cooldown flag for its currency.
	/// </summary>
	public void RefreshPack(){
		for(int i = 0; i < mListPacks.Count; i++){
			mListPacks[i].Show ();
		}
	}

    void Clear() {
		for (int i=0;i<mListPacks.Count;i++) {
			mListPacks[i].Hide ();
		}
		mListPacks.Clear();
    }

    public override bool OnVisible() {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }
        return true;
    }

    /// <summary>
    /// After the disappear animation ends, the previous flow is popped once and isExit then blocks
    /// all later updates. Returning to NodeInfoPanel reloads the current campaign node's info,
    /// stars and tabs.
    /// </summary>
    public override void OnUpdateUGUI(float deltaTime) {
        if (isExit)
            return;

		for (int i = 0; i < mListPacks.Count; i++) {
			mListPacks[i].UpdateLottery(deltaTime);
        }

        if (CGameUtility.CheckAnimationDone(FX_Lotter, "FXLottery_Panel_Disappear")){
            string PopFlow = CUGUIManager.Instance.GetPopFlow();
            if (PopFlow.Equals("NodeInfoPanel"))
            {
                JCampaignNode campaignNode = JUserProfile.Instance.Campaign.GetNode(CUserCache.GetCampaignCurrentNodeID());
                CUGUIManager.Instance.ShowPanelOfScene(PopFlow, () =>
                {
                    CNodeInfoPanel nodeInfoPanel = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                    nodeInfoPanel.SetNodeInfo(campaignNode.Info);
                    nodeInfoPanel.SetStars(campaignNode.Star);
                    nodeInfoPanel.InitTabStatus();
                }, true);
            } else {
                CUGUIManager.Instance.ShowPanelOfScene(PopFlow, true);
            }
            isExit = true;
        }

		// Escape is ignored while a popup is on screen or during the tutorial.
		if (Input.GetKeyDown(KeyCode.Escape) && !CUGUIManager.Instance.IsPopupOnScene() && (JUserProfile.Instance.IsTutorial() == false))
		{
			OnClickBack(null);
		}

		// Once a second, pack 0 is treated as the gold lottery and pack 1 as the diamond lottery,
		// so at least two packs must exist.
		mTimer.Update (deltaTime);
		if (mTimer.IsJustDone ()) {
			int v1 = JUserProfile.Instance.GetCurrencyValueByString ("LGTicket");
			int v2 =JUserProfile.Instance.GetCurrencyValueByString ("LDTicket");
			coolDownMillisecond = JUserProfile.Instance.CurrencyBlock.GetRemainingTimeMs ("LGTicket");

			// Either no time left or zero gold tickets counts as the cooldown being over. The flag
			// change triggers RefreshPack only when the value actually flips.
			if (coolDownMillisecond <= 0 || v1 <= 0) {
				if (coolDownBuyGold == false){
					coolDownBuyGold = true;
					RefreshPack ();
				}
				mListPacks [0]._SetTimeout ("LGTicket");
			} else {
				if(coolDownBuyGold == true){
					coolDownBuyGold = false;
					RefreshPack ();
				}
				mListPacks [0].SetCoolDown (JTextHelper.FormatDisplayTime(TimeSpan.FromMilliseconds(coolDownMillisecond),true));
			}

            coolDownMillisecond = JUserProfile.Instance.CurrencyBlock.GetRemainingTimeMs ("LDTicket");
            if (coolDownMillisecond <= 0 || v2 <= 0) {
				if(coolDownBuyDiamond == false){
					coolDownBuyDiamond = true;
					RefreshPack ();
				}
				mListPacks [1]._SetTimeout ("LDTicket");
			} else {
				if(coolDownBuyDiamond == true){
					coolDownBuyDiamond = false;
					RefreshPack();
				}
				mListPacks [1].SetCoolDown (JTextHelper.FormatDisplayTime(TimeSpan.FromMilliseconds(coolDownMillisecond),true));
			}
			mTimer.SetCountDown (1.0f);
		}
    }


    /// <summary>
    /// Clears the packs (removing their button listeners) and the back listener, so the next
    /// OnEnter starts from fresh bindings.
    /// </summary>
    public override bool OnInvisible() {
        Clear();
        mBack.OnButtonClick.RemoveAllListeners();
		mCamera3D.depth = 1.0f;
		mCamera3D.clearFlags = CameraClearFlags.SolidColor;
        return true;
    }

    /// <summary>
    /// Only starts the disappear animation. Navigation happens in OnUpdateUGUI once that animation
    /// is done.
    /// </summary>
    void OnClickBack(PointerEventData arg0) {
        if (JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.HideTutorial();
        }
        FX_Lotter.Play("FXLottery_Panel_Disappear");
    }
}
