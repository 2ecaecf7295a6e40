/*
 * Fills one list entry for either a guild wish or a guild reply, showing its name, avatar,
 * required VIP level and price, and opens the matching popup when tapped. Init finds the child
 * widgets and must run before Refresh. A SetData overload then picks the entry type, and Refresh
 * draws it. Each SetData overload clears the other info, so Refresh draws whichever was set last.
 */
using UnityEngine;
using UnityEngine.UI;

using PointerEventData = UnityEngine.EventSystems.PointerEventData;

public class CUGUIGuildPackWishReply : MonoBehaviour {
	public CUGUIGuildPackWishReply() {

	}

	public JGuildInfo.WishInfo WishInfo {
		get {
			return mWishInfo;
		}
	}

	public JGuildInfo.ReplyInfo ReplyInfo {
		get {
			return mReplyInfo;
		}
	}

	/// <summary>
	/// Each widget is looked up only while still null, so repeated calls cost nothing. Paired
	/// widgets are looked up again together if either is missing.
	/// </summary>
	public void Init() {
		if(mAvatar == null) {
			mAvatar = CGameUtility.FindObjectChild(this.gameObject, "Avatar").GetComponent<Image>();
		}
		if(mName == null) {
			mName = CGameUtility.FindObjectChild(this.gameObject, "Name").GetComponent<Text>();
		}
		if(mVIP == null || mNotEnoughVIP == null) {
			mVIP = CGameUtility.FindObjectChild(this.gameObject, "VIP").GetComponent<Text>();
			mNotEnoughVIP = CGameUtility.FindObjectChild(this.gameObject, "NotEnoughVIP").GetComponent<Text>();
		}
		if(mPrice == null || mCurrency == null) {
			mPrice = CGameUtility.FindObjectChild(this.gameObject, "Price").GetComponent<Text>();
			mCurrency = CGameUtility.FindObjectChild(mPrice.gameObject, "Icon").GetComponent<Image>();
		}
		if(mFree == null) {
			mFree = CGameUtility.FindObjectChild(this.gameObject, "Free");
		}
		if(mChoose == null) {
			mChoose = CGameUtility.FindObjectChild(this.gameObject, "BG").GetComponent<CUGUIButton>();
		}
	}

	/// <summary>
	/// Only the wish form takes a target ID, which is passed on to the wish popup.
	/// </summary>
	public void SetData(JGuildInfo.WishInfo info, string targetID) {
		mReplyInfo = null;
		mWishInfo = info;
		mTargetID = targetID;
	}

	public void SetData(JGuildInfo.ReplyInfo info) {
		mWishInfo = null;
		mReplyInfo = info;
	}

	public void Refresh() {
		// Listeners are cleared first so refreshing the same entry never stacks click handlers;
		// with neither info set, the button is left with none.
		mChoose.OnButtonClick.RemoveAllListeners();
		if(mWishInfo != null) {
			mName.text = CLanguageManager.LoadKey(mWishInfo.Name);
			mRequiredVIP = CDataManager.Instance.GetVIPByGuildWish(mWishInfo._Level);
			mAvatar.sprite = CUGUIAssetManager.LoadAvatar(mWishInfo.Avatar);
			// The same requirement text is shown either way, in the normal label if the player's
			// VIP meets it and in the other label if not.
			if(JUserProfile.Instance.VIP._VIP >= mRequiredVIP) {
				mNotEnoughVIP.gameObject.SetActive(false);
				mVIP.gameObject.SetActive(true);
				mVIP.text = string.Format(CLanguageManager.LoadKey("_main_txtRequireVIP"), mRequiredVIP);
			}
			else {
				mVIP.gameObject.SetActive(false);
				mNotEnoughVIP.gameObject.SetActive(true);
				mNotEnoughVIP.text = string.Format(CLanguageManager.LoadKey("_main_txtRequireVIP"), mRequiredVIP);
			}
			// Gold takes precedence over diamonds: gold 0 and diamonds 50 shows "50" with the
			// diamond icon, and both at 0 shows the free marker.
			if(mWishInfo.PriceGold > 0) {
				mFree.SetActive(false);
				mPrice.gameObject.SetActive(true);
				mPrice.text = mWishInfo.PriceGold.ToString();
				mCurrency.sprite = CUGUIAssetManager.LoadAvatar("ava_Gold");
			}
			else if(mWishInfo.PriceDiamond > 0) {
				mFree.SetActive(false);
				mPrice.gameObject.SetActive(true);
				mPrice.text = mWishInfo.PriceDiamond.ToString();
				mCurrency.sprite = CUGUIAssetManager.LoadAvatar("ava_Diamond");
			}
			else {
				mFree.SetActive(true);
				mPrice.gameObject.SetActive(false);
			}
			mChoose.OnButtonClick.AddListener(OnClickWish);
		}
		else if(mReplyInfo != null) {
			mName.text = CLanguageManager.LoadKey(mReplyInfo.Name);
			mRequiredVIP = CDataManager.Instance.GetVIPByGuildReply(mReplyInfo._Level);
			mAvatar.sprite = CUGUIAssetManager.LoadAvatar(mReplyInfo.Avatar);
			if(JUserProfile.Instance.VIP._VIP >= mRequiredVIP) {
				mNotEnoughVIP.gameObject.SetActive(false);
				mVIP.gameObject.SetActive(true);
				mVIP.text = string.Format(CLanguageManager.LoadKey("_main_txtRequireVIP"), mRequiredVIP);
			}
			else {
				mVIP.gameObject.SetActive(false);
				mNotEnoughVIP.gameObject.SetActive(true);
				mNotEnoughVIP.text = string.Format(CLanguageManager.LoadKey("_main_txtRequireVIP"), mRequiredVIP);
			}
			// The reply branch uses the same price rules as the wish branch, with the VIP level
			// taken from the reply table.
			if(mReplyInfo.PriceGold > 0) {
				mFree.SetActive(false);
				mPrice.gameObject.SetActive(true);
				mPrice.text = mReplyInfo.PriceGold.ToString();
				mCurrency.sprite = CUGUIAssetManager.LoadAvatar("ava_Gold");
			}
			else if(mReplyInfo.PriceDiamond > 0) {
				mFree.SetActive(false);
				mPrice.gameObject.SetActive(true);
				mPrice.text = mReplyInfo.PriceDiamond.ToString();
				mCurrency.sprite = CUGUIAssetManager.LoadAvatar("ava_Diamond");
			}
			else {
				mFree.SetActive(true);
				mPrice.gameObject.SetActive(false);
			}
			mChoose.OnButtonClick.AddListener(OnClickReply);
		}
	}

	/// <summary>
	/// Opens the wish popup on top with the stored wish and target ID.
	/// </summary>
	private void OnClickWish(PointerEventData arg0) {
		CGuildWishPopup popup = (CGuildWishPopup)CUGUIManager.Instance.ShowPopupOnTop("GuildWishPopup");
		popup.SetInfo(mWishInfo, mTargetID);
	}

	private void OnClickReply(PointerEventData arg0) {
		CGuildReplyPopup popup = (CGuildReplyPopup)CUGUIManager.Instance.ShowPopupOnTop("GuildReplyPopup");
		popup.SetInfo(mReplyInfo);
	}

	private JGuildInfo.WishInfo mWishInfo;
	private JGuildInfo.ReplyInfo mReplyInfo;

	private Image mAvatar;
	private Image mCurrency;
	private Text mName;
	private Text mVIP;
	private Text mNotEnoughVIP;
	private Text mPrice;
	private GameObject mFree;
	private CUGUIButton mChoose;
	private string mTargetID;
	private int mRequiredVIP;
}
