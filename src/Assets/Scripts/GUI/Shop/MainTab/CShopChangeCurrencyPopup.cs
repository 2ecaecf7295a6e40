/*
 * Runs an exchange popup that trades one currency for a reward such as gold, energy or tickets,
 * with a limited number of exchanges. SetCatelog selects the catalog before the popup opens, since
 * OnEnter calls Refresh with mCatalog. Refresh sets the title, icon and exchange limit for that
 * catalog, then calls GetPack. GetPack finds the first still-buyable item in the catalog's shop
 * pack and shows the remaining chances. OnClickBuy checks both the chance and the balance, deducts
 * the price and grants the reward locally, then flushes an online action. OnBuyItemComplete
 * reports analytics, refreshes the popup, runs a one-shot callback and may close the popup.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class CShopChangeCurrencyPopup : CUGUIBase
{
	private Text mTitle;
	private Text mCostAmount;
	private Text mRewardAmount;
	private Text mChance;

	private Image mCostIcon;
	private Image mRewardIcon;

	private CUGUIButton mExit;
	private CUGUIButton mDim;
	private CUGUIButton mBuy;

	/// <summary>
	/// Catalog key that selects the exchange type; it defaults to energy and is replaced by
	/// SetCatelog.
	/// </summary>
	private string mCatalog = "exchangeEnergy";
	/// <summary>
	/// Item currently offered, chosen by GetPack; it is only replaced when GetPack reaches a pack.
	/// </summary>
	private JShopItemInfo mShopItems;
	private JShopPack.JShopPackItem mShopPackInfo;
	private Animator mAnim;

	/// <summary>
	/// One-shot callback: it is cleared after its first successful purchase.
	/// </summary>
	private Action mBuySuccessfulCallback;
	
	/// <summary>
	/// Set by GetPack; it is true only when a buyable item was found within the exchange limit.
	/// </summary>
	private bool mIsCanBuy;
	
	/// <summary>
	/// Exchange limit for the current catalog, set by Refresh and used by GetPack as the number of
	/// pack slots to scan.
	/// </summary>
	private int mCountVIP;
	/// <summary>
	/// When set, the popup closes after a purchase result, unless a success callback ran first.
	/// </summary>
	private bool buyOnebyOne = false;

	public CShopChangeCurrencyPopup (int id, string name, CUGUIManager.UGUIState state) : base (id, name, state, "")
	{
	}

	public override void OnInit ()
	{
		base.OnInit ();
		ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupChangeCurrency ");
		if (ParentPanel == null)
		{
			OnCreate("PopupChangeCurrency");
			ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupChangeCurrency");
		}

		mAnim = ParentPanel.GetComponent<Animator> ();
		mDim = CGameUtility.FindObjectChild (ParentPanel, "Dim").GetComponent<CUGUIButton> ();
		GameObject board = CGameUtility.FindObjectChild (ParentPanel, "Board");

		mTitle = CGameUtility.FindObjectChild (board, "Title").GetComponent<Text> ();
		mBuy = CGameUtility.FindObjectChild (board, "Buy").GetComponent<CUGUIButton> ();
		mExit = CGameUtility.FindObjectChild (board, "Exit").GetComponent<CUGUIButton> ();

		GameObject piece1 = CGameUtility.FindObjectChild (board, "Piece1");
		mCostAmount = CGameUtility.FindObject (piece1, "CostAmount").GetComponent<Text> ();
		mRewardAmount = CGameUtility.FindObject (piece1, "RewardAmount").GetComponent<Text>();

		mCostIcon = CGameUtility.FindObject (piece1, "CostImage").GetComponent<Image> ();
		mRewardIcon = CGameUtility.FindObject (piece1, "RewardImage").GetComponent<Image> ();

		GameObject piece2 = CGameUtility.FindObjectChild (board, "Piece2");
		mChance = CGameUtility.FindObjectChild (piece2, "Count").GetComponent<Text>();
	}

	public override void OnEnter ()
	{
		ParentPanel.SetActive (true);
		mExit.OnButtonClick.AddListener (new UnityAction<PointerEventData> (OnClickHide));
		mDim.OnButtonClick.AddListener (new UnityAction<PointerEventData> (OnClickHide));
		mBuy.OnButtonClick.AddListener (new UnityAction<PointerEventData> (OnClickBuy));

		mAnim.Play ("PopupChangeCurrency_Default");
		Refresh (mCatalog);
	}

	/// <summary>
	/// Removes the listeners that OnEnter added, so they do not stack on the next open.
	/// </summary>
	public override void OnExit ()
	{
		mExit.OnButtonClick.RemoveAllListeners ();
		mDim.OnButtonClick.RemoveAllListeners ();
		mBuy.OnButtonClick.RemoveAllListeners ();
	}

	private void OnClickBuy(PointerEventData arg0)
	{
		if (!mIsCanBuy)
		{
			CDialog1ButtonPopup errNotify =
				CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", "") as
				CDialog1ButtonPopup;
			// Chooses between two localized messages depending on whether the VIP level is at or
			// above the number of VIP info entries.
			if (JUserProfile.Instance.VIP.Info._VIP >= CDataManager.Instance.ListVIPInfo.Count)
			{
				errNotify.SetContent(
					CLanguageManager.LoadKey("_ex_titleReachLimitedTurn"),
					CLanguageManager.LoadKey("_ex_contentReachLimitedTurn"),
					CLanguageManager.LoadKey("_ex_btnOk"));
			}
			else
			{
				errNotify.SetContent(
					CLanguageManager.LoadKey("_ex_titleOutOfTurn"),
					CLanguageManager.LoadKey("_ex_contentOutOfTurn"),
					CLanguageManager.LoadKey("_ex_btnOK"));
			}
			return;
		}

		JShopItemInfo shopItems = mShopItems;
		// The item's Currency string is taken as the name of a profile property, whose value is
		// read as the balance.
		var enumResult = Enum.Parse(typeof(JUserProfile.EProperties), shopItems.Currency);
		if (enumResult == null)
		{
			Debug.LogError("Not valid Currency " + shopItems.Currency);
			return;
		}
		JUserProfile.EProperties eprops = (JUserProfile.EProperties)(int)enumResult;
		int nowValue = (int)JUserProfile.Instance.GetField(eprops);
		if (nowValue < shopItems.Price)
		{
			CDialog1ButtonPopup errNotify = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", "") as CDialog1ButtonPopup;
			errNotify.SetContent("Error", "Not enough money", CLanguageManager.LoadKey("Close"));
			return;
		}

		// The balance and reward change locally before the server action is flushed, so the UI
		// reflects the purchase immediately.
		JUserProfile.Instance.SetField(eprops, nowValue - shopItems.Price);
		JUserProfile.Instance.AddReward(shopItems.RewardID);

		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.UserBuyItemInShopPack;
		onlineAction.Data["shopID"] = shopItems._ID;
		onlineAction.Data["shopPack"] = mShopPackInfo.ID;
		JAccount.Instance.AddOnlineAction(onlineAction);
		JAccount.Instance.FlushAction(OnBuyItemComplete);

		CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup", "");
	}

	private void OnClickHide (PointerEventData arg)
	{
		HidePopup ();
	}

	private void OnBuyItemComplete (bool val)
	{
		CUGUIManager.Instance.HideLoading ();
		if (val)
		{
            // After a successful purchase, the popup reports analytics, re-reads the pack state
            // and restarts the buy animation from its first frame.
            SendGoogleAnalyticReport();

			Refresh(mShopPackInfo.ID);
			mAnim.Play("PopupChangeCurrency_Buy", -1, 0.0f);

			// With a callback set, the early return also skips the buyOnebyOne close below.
			if (mBuySuccessfulCallback != null)
			{
				mBuySuccessfulCallback();
				mBuySuccessfulCallback = null;
				return;
			}
		}
		else
		{
			CDialog1ButtonPopup errNotify =
				CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", "") as
				CDialog1ButtonPopup;
			errNotify.SetContent("Notification", "Buy failed", "Ok");
			errNotify.SetAction(null);
		}

		if (buyOnebyOne)
		{
			buyOnebyOne = false;
			HidePopup();
		}
	}

    private void SendGoogleAnalyticReport()
    {
        // Only the gold and crusade catalogs produce an analytics report; the other cases do
        // nothing.
        switch (mCatalog)
        {
            case "exchangeGold":
                SendCoinInExchangeAnalyticReport();
                break;
            case "exchangeEnergy":
                break;
            case "exchangeAssault":
                break;
            case "exchangeCrusade":
                SendCrusadePurchaseAnalyticReport("Ticket");
                break;
            default:
                break;
        }
    }


    public void HidePopup()
	{
		State = CUGUIManager.UGUIState.OnExit;
	}

	public void SetCatelog (string _catalog, Action buyCallback = null)
	{
		mCatalog = _catalog;
		mBuySuccessfulCallback = buyCallback;
	}

	public void SetBuyOnebyOne(bool value)
	{
		buyOnebyOne = value;
	}

	/// <summary>
	/// Scans pack slots 0 to mCountVIP-1 for the first one that can still be bought. For example,
	/// with a limit of 3 and slots 0 and 1 used up, it picks slot 2 and shows "1/3".
	/// </summary>
	public void GetPack (string catalog)
	{
		mShopPackInfo = JUserProfile.Instance.GetShopPack(catalog);

		// With no pack for the catalog, every field keeps its previous value.
		if (mShopPackInfo == null)
		{
			return;
		}
		int countBuy = 0;

		for (int count = 0; count < mCountVIP; count++)
		{
			if (mShopPackInfo.CanBuyItemAtIndex(count))
			{
				mShopItems = mShopPackInfo.ListItems[count];
				break;
			}
			countBuy++;
		}
		// countBuy stays below the limit only when the loop broke on a buyable slot; with a limit
		// of 3 and none buyable, it reaches 3 and the text reads "0/3".
		mIsCanBuy = countBuy < mCountVIP;

		mChance.text = (mCountVIP - countBuy) + "/" + mCountVIP;

		// With a limit of zero or less, slot 0 is shown and buying is disabled. With all chances
		// used, the last slot inside both the limit and the list is shown, e.g. the limit 3 with 5
		// items shows index 2.
		if (mCountVIP <= 0)
		{
			mShopItems = mShopPackInfo.ListItems[0];
		}
		else if (countBuy >= mCountVIP)
		{
			mShopItems = mShopPackInfo.ListItems[Math.Min(mCountVIP, mShopPackInfo.ListItems.Count) - 1];
		}
		
		if (mShopItems != null)
		{
		mCostAmount.text = mShopItems.DisplayPrice.ToString();

			// Picks the reward field that matches the catalog; an unlisted catalog leaves the
			// reward text unchanged.
			if (catalog == "exchangeGold")
			{
				mRewardAmount.text = CDataManager.Instance.GetRewardInfo(mShopItems.RewardID).Gold.ToString();
			}
			else if (catalog == "exchangeEnergy")
			{
				mRewardAmount.text = CDataManager.Instance.GetRewardInfo(mShopItems.RewardID).Energy.ToString();
			}
			else if (catalog == "exchangeAssault")
			{
				mRewardAmount.text = CDataManager.Instance.GetRewardInfo(mShopItems.RewardID).AssaultTicket.ToString();
			}
			else if (catalog == "exchangeCrusade")
			{
				mRewardAmount.text = CDataManager.Instance.GetRewardInfo(mShopItems.RewardID).CrusadeTicket.ToString();
			}
			else if (catalog == "exchangeSkillPoint")
			{
				mRewardAmount.text = CDataManager.Instance.GetRewardInfo(mShopItems.RewardID).SkillPoint.ToString();
			}
            else if (catalog == "exchangeRaidTicket")
            {
                mRewardAmount.text = CDataManager.Instance.GetRewardInfo(mShopItems.RewardID).RaidTicket.ToString();
            }
        }
    }

	/// <summary>
	/// Returns the exchange limit it set. An unknown catalog falls to default and keeps the
	/// previous title, icon and limit.
	/// </summary>
	public int Refresh (string catalog = "exchangeEnergy")
	{

		switch (catalog)
		{
		case "exchangeGold":
				mTitle.text = CLanguageManager.LoadKey("_ex_titleGold");
				mRewardIcon.sprite = CUGUIAssetManager.LoadAvatar("ava_Gold");
				mCountVIP = JUserProfile.Instance.VIP.Info.ExchangeGoldMax;
				
            break;
        case "exchangeEnergy":
				mTitle.text = CLanguageManager.LoadKey("_ex_titleEnergy");
				mRewardIcon.sprite = CUGUIAssetManager.LoadAvatar ("ava_Energy");
				mCountVIP = JUserProfile.Instance.VIP.Info.ExchangeEnergyMax;
				
            break;
        case "exchangeAssault":
				mTitle.text = CLanguageManager.LoadKey("_ex_titleAssaultTicket");
				mRewardIcon.sprite = CUGUIAssetManager.LoadAvatar("ava_Arenav2");
				mCountVIP = JUserProfile.Instance.VIP.Info.ExchangeAssaultMax;
				
            break;
        case "exchangeCrusade":
				mTitle.text = CLanguageManager.LoadKey("_ex_titleCrusadeTicket");
				mRewardIcon.sprite = CUGUIAssetManager.LoadAvatar("ava_Crusade");
				mCountVIP = JUserProfile.Instance.VIP.Info.ExchangeCrusadeMax;

            break;
        case "exchangeSkillPoint":
				mTitle.text = CLanguageManager.LoadKey("_ex_titleSkillPoint");
				mRewardIcon.sprite = CUGUIAssetManager.LoadAvatar("ava_SkillPoint");
				mCountVIP = JUserProfile.Instance.VIP.Info.ExchangeSkillPointMax;

            break;
        case "exchangeRaidTicket":
				mTitle.text = CLanguageManager.LoadKey("_ex_titleRaidTicket");
				mRewardIcon.sprite = CUGUIAssetManager.LoadAvatar("ava_RaidTicket");
				// This catalog uses a fixed limit of 999 instead of a VIP field.
				mCountVIP = 999;

            break;
        default:
            break;
		}

		GetPack(catalog);

		return mCountVIP;
	}

    private void SendCoinInExchangeAnalyticReport()
    {
        JShopItemInfo shopItems = mShopItems;
        var enumResult = Enum.Parse(typeof(JUserProfile.EProperties), shopItems.Currency);
        JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(shopItems.RewardID);

        // Nothing is reported when the reward carries no gold.
        if (enumResult == null || rewardInfo.Gold == 0)
        {
            return;
        }

        string eventCategory = "Currency_CoinIn";
        string eventAction = "Exchange";
        string eventLabel = "ToCoin";
        long eventValue = rewardInfo.Gold;
        // Pads the level to three digits: 7 becomes "007", 42 becomes "042", and 120 stays "120".
        // The VIP level is padded to two digits, e.g. 3 becomes "03".
        string heroLevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
        heroLevel = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : heroLevel;
        string heroVipLevel = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        string itemName = shopItems.TrackingNote;
        string cost = shopItems.Price.ToString();

        CCoinInExchangeReportData reportdata = new CCoinInExchangeReportData(eventCategory, eventAction, eventLabel, eventValue, heroLevel, heroVipLevel, itemName, cost);
        
        // Appends one rule and its data entry together to the manager's two lists.
        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCoinInExchange);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(reportdata);
    }

    private void SendCrusadePurchaseAnalyticReport(string ticketOrRevive)
    {
        JShopItemInfo shopItems = mShopItems;
        var enumResult = Enum.Parse(typeof(JUserProfile.EProperties), shopItems.Currency);
        JRewardInfo rewardInfo = CDataManager.Instance.GetRewardInfo(shopItems.RewardID);

        // Nothing is reported when the reward carries no crusade tickets.
        if (enumResult == null || rewardInfo.CrusadeTicket == 0)
        {
            return;
        }

        string eventCategory = "Crusade";
        string eventAction = "Purchase";
        string eventLabel = ticketOrRevive;
        long eventValue = mShopItems.Price;
        string heroLevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
        heroLevel = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : heroLevel;
        string heroVipLevel = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
        string itemName = shopItems.TrackingNote;
        string crusadeLevel = CUserCache.GetCrusadeCurrentLevelID().ToString();
        // Strips the "anonymous:" prefix from the profile name before it is reported.
        string userName = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);

        CCrusadePurchaseReportData reportdata = new CCrusadePurchaseReportData(eventCategory, eventAction, ticketOrRevive, eventValue, heroLevel, heroVipLevel, itemName, crusadeLevel, userName);

        CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCrusadePurchase);
        CAnalyticReportManager.Instance.AnalyticReportDataList.Add(reportdata);
    }
}
