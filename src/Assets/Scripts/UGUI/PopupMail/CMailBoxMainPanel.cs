/*
 * Builds the mail list from server data and lets the player claim every gift at once. Refresh
 * starts a request and clears the list. OnRefreshComplete then turns community mails, valid global
 * news and personal messages into pooled EmailItem rows, sorts them newest first and decides
 * whether Claim All is enabled. Each EmailItem opens CMailDetailPopup on click and asks this panel
 * to Refresh after a gift is claimed there. ClearAll hides every row and empties mListEmailItems.
 */
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JClientV2;
public class CMailBoxMainPanel
{
	GameObject ParentPanel;

	GameObject mNoMessage;
	CUGUIScrollView mScrollView;
	/// <summary>
	/// Set while a refresh request is pending so repeated Refresh calls do not start overlapping
	/// requests; cleared in OnRefreshComplete.
	/// </summary>
	private bool isRequesting;

	CUGUIButton ClaimAll;
	List<EmailItem> mListEmailItems = new List<EmailItem>();

	public CMailBoxMainPanel(GameObject parent)
	{
		ParentPanel = parent;
	}

	public void OnInit()
	{
		GameObject mailBox = CGameUtility.FindObject (ParentPanel, "PanelMail");
		mNoMessage = CGameUtility.FindObject (mailBox, "txtNomessages");
		mScrollView = CGameUtility.FindObject (mailBox, "Scroll").GetComponent<CUGUIScrollView>();
		ClaimAll = CGameUtility.FindObject (mailBox, "ClaimAll").GetComponent<CUGUIButton>();


		// Claim All starts disabled and grey until a refresh finds at least one claimable message.
		ClaimAll.SetEnable (false);
		ClaimAll.SetImage (CUGUIAssetManager.LoadAtlas_General ("N_BTT_grey_a"));
	}

	public void OnEnter()
	{
		mNoMessage.SetActive (false);
		// Listeners are removed before adding, so entering the board several times leaves one
		// claim handler.
		ClaimAll.OnButtonClick.RemoveAllListeners ();
		ClaimAll.OnButtonClick.AddListener(OnClaimAllRewardClick);
	}

	public void OnInvisible()
	{
		ClearAll ();
	}

	public void Refresh()
	{
		if (isRequesting) return;
		isRequesting = true;
		JServerManager.Instance.EmailManager.Refresh (OnRefreshComplete);
		JServerManager.Instance.GetOnlineConfig(JServerManager.GAME_CONFIG_KEY, null);
		ClearAll ();
		// The old rows are cleared right after the request is sent, while the loading popup is
		// shown.
		CUGUIManager.Instance.ShowPopup ("LoadingPopup", string.Empty);
	}

	void OnRefreshComplete(JResponse response)
	{
		CUGUIManager.Instance.HideLoading ();
		isRequesting = false;
		// On a null response the flag and loading popup are already reset, and the list stays
		// empty with Claim All unchanged.
		if (response == null)
			return;

		bool isClaimAll = false;

		for(int i = 0, count = JServerConfig.Instance.ListCommunityEmail.Count; i < count; i++)
		{
			EmailItem item = new EmailItem ();
			item.LoadItem (this, JServerConfig.Instance.ListCommunityEmail[i]);
			item.Show ();
			mListEmailItems.Add (item);
		}

		for(int i = 0, count = JServerManager.Instance.EmailManager.NewsMessageList.Count; i < count; i++)
		{
			JEmailManager.JEmailMessage data = JServerManager.Instance.EmailManager.NewsMessageList [i];

			// News messages are listed only when the user profile reports that global gift ID as
			// valid.
			if (!JUserProfile.Instance.IsGlobalGiftValid(data.ID))
				continue;

			EmailItem item = new EmailItem ();
			item.LoadItem (this, data);
			item.Show ();
			mListEmailItems.Add (item);
			// Only the community loop creates items with isCommunityEmail set, so any news or
			// personal message added here enables Claim All.
			if (!isClaimAll && !item.isCommunityEmail) {
				isClaimAll = true;
			}
		}

		for(int i = 0, count = JServerManager.Instance.EmailManager.MessageList.Count; i < count; i++)
		{
			EmailItem item = new EmailItem ();
			item.LoadItem (this, JServerManager.Instance.EmailManager.MessageList[i]);
			item.Show ();
			mListEmailItems.Add (item);
			if (!isClaimAll && !item.isCommunityEmail)
			{
				isClaimAll = true;
			}
		}

		mNoMessage.SetActive(mListEmailItems.Count == 0);

		if (isClaimAll)
		{
			ClaimAll.SetEnable (true);
			ClaimAll.SetImage (CUGUIAssetManager.LoadAtlas_General ("N_BTT_yellow_a"));
		}
		else
		{
			ClaimAll.SetEnable (false);
			ClaimAll.SetImage (CUGUIAssetManager.LoadAtlas_General ("N_BTT_grey_a"));
		}

		IComparer<EmailItem> cmp = new CompareCollectionSortMailDateTime();
		mListEmailItems.Sort (cmp);
		// The comparer sorts by mDate ascending, so reversing gives newest first. Community mails
		// carry a fixed constant date and sort below messages created after it.
		mListEmailItems.Reverse ();

		for(int i = 0; i < mListEmailItems.Count; i++)
		{
			// Sibling index and name follow the sorted position, so the scroll view lays the rows
			// out in that order on Reposition.
			mListEmailItems [i].Root.transform.SetSiblingIndex (i);
			mListEmailItems [i].Root.name = i.ToString();
		}
		mScrollView.Reposition (true);
		mScrollView.MoveToStartInstance ();

	}

	void ClearAll()
	{
		mScrollView.RemoveAllItem ();
		for(int i = 0; i < mListEmailItems.Count; i++)
		{
			mListEmailItems [i].Hide ();
		}

		mListEmailItems.Clear ();
	}

	void OnClaimAllRewardClick(PointerEventData arg)
	{
		CUGUIManager.Instance.ShowPopup ("LoadingPopup", string.Empty);
		// Only server messages get a claim action, not community mails. Each action is queued, and
		// FlushAction sends them all together.
		for(int i = mListEmailItems.Count, j = 0; j < i; j++)
		{
			if (!mListEmailItems[j].isCommunityEmail) {
				JOnlineAction action = new JOnlineAction ();
				// Global and personal gifts use different claim actions, each keyed by message ID
				// and the current access token.
				if (mListEmailItems [j].Msg.IsGlobalMessage) {
					action.Action = EOnlineAction.MailGiftRecieveGlobal;
				} else {
					action.Action = EOnlineAction.MailGiftRecieve;
				}

				action.Data ["msgID"] = mListEmailItems [j].Msg.ID;
				action.Data ["token"] = JClientV2.JServerConnector.GetInstance ().AccessToken;

				JAccount.Instance.AddOnlineAction (action);
			}
		}
		JAccount.Instance.FlushAction (OnClaimAllRewardComplete);
		CUGUIManager.Instance.ShowPopup ("LoadingPopup", string.Empty);
	}

	void OnClaimAllRewardComplete (bool obj)
	{
		if (obj) 
		{
			CDialog1ButtonPopup dialogPopup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup ("Dialog1ButtonPopup", string.Empty);
			dialogPopup.SetContent (CLanguageManager.LoadKey("_main_txtClaimAll"), CLanguageManager.LoadKey("_main_txtClaimAllSuccessful"), CLanguageManager.LoadKey("_main_btnClose"));
			dialogPopup.SetEffect (true , false);
		} else 
		{
			CDialog1ButtonPopup dialogPopup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup ("Dialog1ButtonPopup", string.Empty);
			dialogPopup.SetContent (CLanguageManager.LoadKey("_main_txtClaimAll"), CLanguageManager.LoadKey("_main_txtClaimAllSuccessfulError"), CLanguageManager.LoadKey("_main_btnClose"));
		}

		// Reloads the list whether or not the claim succeeded, so the rows reflect the server
		// state afterwards.
		Refresh ();
		CUGUIManager.Instance.HideLoading ();
	}

	/// <summary>
	/// One row in the mail list, backed by either a server message or a community mail;
	/// isCommunityEmail tells which field holds the data.
	/// </summary>
	public class EmailItem
	{
		CMailBoxMainPanel Parent;
		public GameObject Root; 
		public JEmailManager.JEmailMessage Msg;
		public JServerConfig.CommunityEmail MsgCommunityEmail;
		public DateTime mDate;

		Text mTitle;
		Text mTimeSend;
		Text mSendBy;
		GameObject mGiftIcon;
		GameObject mMessageIcon;
	
		CUGUIButton mButton;
		CMailDetailPopup mailDetailPopup;

		public bool isCommunityEmail = false;

		public EmailItem ()
		{
		}

		public void LoadItem(CMailBoxMainPanel parent, JEmailManager.JEmailMessage data)
		{
			Parent = parent;
			Msg = data;

			// Rows come from the pool and are added to the parent's scroll view; Hide deactivates
			// the root rather than destroying it.
			Root = CPoolerManager.Instance.UseUGUI ("MailBoxPanel");
			Parent.mScrollView.AddItem(Root);
			mDate = data.CreateTime;

			mTitle = CGameUtility.FindObject (Root, "Title").GetComponent<Text>();
			mTimeSend = CGameUtility.FindObject (Root, "Time").GetComponent<Text>();
			mSendBy = CGameUtility.FindObject (Root, "Send").GetComponent<Text>();

			mGiftIcon = CGameUtility.FindObject (Root, "Gift");
			mMessageIcon = CGameUtility.FindObject (Root, "NotGift");

			mButton = CGameUtility.FindObject (Root, "Button").GetComponent<CUGUIButton>();

		}

		public void LoadItem(CMailBoxMainPanel parent, JServerConfig.CommunityEmail email)
		{
			Parent = parent;
			MsgCommunityEmail = email;
			isCommunityEmail = true;
			Root = CPoolerManager.Instance.UseUGUI ("MailBoxPanel");
			Parent.mScrollView.AddItem(Root);
			// Community mails have no send time, so this constant date serves only for sorting.
			mDate = new DateTime(2015,1,1,1,1,1);
			mTitle = CGameUtility.FindObject (Root, "Title").GetComponent<Text>();
			mTimeSend = CGameUtility.FindObject (Root, "Time").GetComponent<Text>();
			mSendBy = CGameUtility.FindObject (Root, "Send").GetComponent<Text>();

			mGiftIcon = CGameUtility.FindObject (Root, "Gift");
			mMessageIcon = CGameUtility.FindObject (Root, "NotGift");

			mButton = CGameUtility.FindObject (Root, "Button").GetComponent<CUGUIButton>();
		}

		public void Show()
		{
			mGiftIcon.SetActive (false);
			mMessageIcon.SetActive (false);
			if (isCommunityEmail) {
				mTitle.text = CLanguageManager.LoadKey (MsgCommunityEmail.title);
				mTimeSend.text = string.Empty;
				mSendBy.text = CLanguageManager.LoadKey ("_mail_sendby");

				mMessageIcon.SetActive (true);
			} else {
				mTitle.text = Msg.Title;
				mTimeSend.text = string.Format (@"{0}", Msg.CreateTime.ToShortDateString ());
				mSendBy.text = string.Format (@"From:{0}", Msg.SenderName);

				if (Msg.IsGift ())
				{
					mGiftIcon.SetActive (true);
				} else
				{
					mMessageIcon.SetActive (true);
				}
			}
			// A listener is added on every Show and Hide removes all of them, so Show and Hide are
			// expected to alternate.
			mButton.OnButtonClick.AddListener(OnShowDetail);
		}

		public void Hide()
		{
			mButton.OnButtonClick.RemoveAllListeners ();
			Root.SetActive (false);
		}

		void OnShowDetail(PointerEventData arg)
		{
			mailDetailPopup = CUGUIManager.Instance.ShowPopup ("MailDetail", string.Empty) as CMailDetailPopup;
			// Lets a gift claimed in the popup trigger a list reload. The handler unsubscribes
			// itself before refreshing, so each subscription fires at most once.
			mailDetailPopup.OnRefreshGift += mailDetailPopup_OnRefreshGift;

			if (isCommunityEmail) {
				mailDetailPopup.SetMessageData (MsgCommunityEmail);
			} else {
				mailDetailPopup.SetMessageData (Msg);
			}
				
		}

		void mailDetailPopup_OnRefreshGift ()
		{
			if (mailDetailPopup != null) {
				mailDetailPopup.OnRefreshGift -= mailDetailPopup_OnRefreshGift;
			}
			Parent.Refresh ();
		}
	}
}

public class CompareCollectionSortMailDateTime : IComparer<CMailBoxMainPanel.EmailItem> {
	public CompareCollectionSortMailDateTime() {}
	public int Compare(CMailBoxMainPanel.EmailItem a,CMailBoxMainPanel.EmailItem b) 
	{ 
		// Ascending by mDate; CMailBoxMainPanel reverses the result to show newest first.
		return a.mDate.CompareTo (b.mDate);
	}
}
