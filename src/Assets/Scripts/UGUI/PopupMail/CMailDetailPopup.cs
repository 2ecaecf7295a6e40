/*
 * Shows one mail in a popup and handles claiming its gift. SetMessageData stores either a server
 * message or a community mail and calls Refresh, which shows one of three sections: gift, plain
 * message or tutorial. In gift mode the reward grid is filled with pooled cells from the message's
 * extra data, and ClearAll returns them to the pool. Claiming queues a server action. On success
 * the popup closes, a reward popup shows the stored rewards and OnRefreshGift lets the mail list
 * reload. Click handlers are added in OnEnter and removed in OnExit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CMailDetailPopup : CUGUIBase
{
	public event Action OnRefreshGift;

	public CMailDetailPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}

	CUGUIButton mHideLayer;
	GameObject mGift;
	GameObject mMessage;
	GameObject mTutorial;
	JEmailManager.JEmailMessage mMsgData;
	CUGUIButton mConfirmButtonMsg, mConfirmButtonGift, mConfirmButtonTutorial;
	CUGUIButton mButtonLearn;

	CUGUIGridLayoutGroup mGridReward;
	Dictionary<string,object> extraDataGift = new Dictionary<string, object> ();

	JServerConfig.CommunityEmail mail;
	bool isCommunityEmail = false;
	public override void OnInit ()
	{
		base.OnInit ();

		// An existing panel is reused, and OnCreate builds one only when the lookup finds nothing.
		ParentPanel = CGameUtility.FindObject (PopupPanel, "PopupMailDetail");

		if(ParentPanel == null)
		{
			OnCreate("PopupMailDetail");
			ParentPanel = CGameUtility.FindObject (PopupPanel, "PopupMailDetail");
		}
		mHideLayer = CGameUtility.FindObject (ParentPanel, "layerImage").GetComponent<CUGUIButton> ();
		mGift = CGameUtility.FindObject (ParentPanel, "Gift");
		mMessage = CGameUtility.FindObject (ParentPanel, "NotGift");
		mTutorial = CGameUtility.FindObject (ParentPanel, "Tutorial");
		mGridReward = CGameUtility.FindObject (ParentPanel, "ScrollReward").GetComponent<CUGUIGridLayoutGroup> ();
		mConfirmButtonMsg = CGameUtility.FindObject (mMessage,"Button").GetComponent<CUGUIButton>();
		mConfirmButtonGift = CGameUtility.FindObject (mGift,"Button").GetComponent<CUGUIButton>();
		mConfirmButtonTutorial = CGameUtility.FindObject (mTutorial,"Button").GetComponent<CUGUIButton>();
		mButtonLearn = CGameUtility.FindObject (mTutorial , "Learn").GetComponent<CUGUIButton>();

	}

	public override void OnEnter ()
	{
		ParentPanel.SetActive (true);

		mHideLayer.OnButtonClick.AddListener (OnHidePopupClick);
		mConfirmButtonMsg.OnButtonClick.AddListener (OnConfirmButtonClick);
		mConfirmButtonGift.OnButtonClick.AddListener (OnGiftConfirmButtonClick);
		mConfirmButtonTutorial.OnButtonClick.AddListener (OnTutorialConfirmButtonClick);
		mButtonLearn.OnButtonClick.AddListener (OnTutorialLearnButtonClick);
	}

	public override void OnUpdateUGUI (float dt)
	{
		if (Input.GetKeyDown (KeyCode.Escape)) 
		{
			// Escape is ignored while the tutorial is running.
			if(!JUserProfile.Instance.IsTutorial())
				OnHidePopupClick (null);
		}
	}						

	public override void OnExit ()
	{
		mHideLayer.OnButtonClick.RemoveAllListeners ();
		mConfirmButtonMsg.OnButtonClick.RemoveAllListeners ();
		mConfirmButtonGift.OnButtonClick.RemoveAllListeners ();
		mConfirmButtonTutorial.OnButtonClick.RemoveAllListeners ();
		mButtonLearn.OnButtonClick.RemoveAllListeners ();
		ClearAll ();
	}

	public override bool OnInvisible ()
	{
		return true;
	}

	void OnHidePopupClick (PointerEventData arg)
	{
		ClearAll ();
		HidePopup ();
	}

	void OnConfirmButtonClick(PointerEventData arg)
	{
		ClearAll ();
		HidePopup ();
	}

	void OnTutorialConfirmButtonClick(PointerEventData arg)
	{
		ClearAll ();
		HidePopup ();
	}

	void OnTutorialLearnButtonClick(PointerEventData arg)
	{
		ClearAll ();
		HidePopup ();
		// mail is set only by the community overload of SetMessageData, and the Learn button sits
		// in the tutorial section shown only in that mode.
		Application.OpenURL (mail.link);
	}

	void OnGiftConfirmButtonClick(PointerEventData arg)
	{
		JOnlineAction action = new JOnlineAction();
		if(mMsgData.IsGlobalMessage)
		{
			action.Action = EOnlineAction.MailGiftRecieveGlobal;
		}
		else
		{
			action.Action = EOnlineAction.MailGiftRecieve;
		}

		action.Data["msgID"] = mMsgData.ID;
		action.Data["token"] = JClientV2.JServerConnector.GetInstance().AccessToken;

		JAccount.Instance.AddOnlineAction(action);
		JAccount.Instance.FlushAction (_OnFlushActionCallback);
		// The loading popup is shown above this popup while the queued claim is sent.
		CUGUIManager.Instance.ShowPopupOnTop ("LoadingPopup", string.Empty);
	}

	void _OnFlushActionCallback(bool result)
	{
		CUGUIManager.Instance.HideLoading ();
		// On failure only the loading popup is hidden; the detail stays open with its buttons
		// still active.
		if (!result)
			return;
		HidePopup ();

		// extraDataGift was copied from the message in ShowGiftMode, so the reward popup gets the
		// same entries the grid showed.
		CRewardPopup popup = CUGUIManager.Instance.ShowPopup ("RewardPopup", string.Empty) as CRewardPopup;
		popup.SetReward (extraDataGift);

		if (OnRefreshGift != null)
			OnRefreshGift ();
	}

	public void HidePopup()
	{
		// Closing is requested by setting State to OnExit instead of hiding ParentPanel here.
		State = CUGUIManager.UGUIState.OnExit;
	}

	public void SetMessageData (JEmailManager.JEmailMessage msgData)
	{
		mMsgData = msgData;
		isCommunityEmail = false;
		Refresh ();
	}

	public void SetMessageData (JServerConfig.CommunityEmail mailData)
	{
		mail = mailData;
		isCommunityEmail = true;
		Refresh ();
	}

	void Refresh()
	{
		// All three sections are hidden first so only the chosen mode's section stays visible.
		mGift.SetActive (false);
		mMessage.SetActive (false);
		mTutorial.SetActive (false);

		if (isCommunityEmail) {
			ShowCommunityEmailMode (mail);
		} else {
			if (mMsgData.IsGift ()) 
			{
				ShowGiftMode ();
			} else
			{
				ShowMessageMode ();
			}
		}
	}

	void ClearAll()
	{
		// Each reward cell under the grid goes back to the pool; AddGift takes cells from the same
		// pool again.
		for(int i = 0; i < mGridReward.transform.childCount; i++)
		{
			GameObject itemTemp = mGridReward.transform.GetChild (i).gameObject;
			CPoolerManager.Instance.Return (itemTemp);
		}
	}

	void ShowGiftMode ()
	{
		ClearAll ();

		mGift.SetActive (true);

		Text txtTitle = CGameUtility.FindObject(ParentPanel,"txtTitle").GetComponent<Text>();
		Text txtDes = CGameUtility.FindObject(ParentPanel,"Des_gift").GetComponent<Text>();
		Text txtSender = CGameUtility.FindObject(ParentPanel,"Sender").GetComponent<Text>();
		txtTitle.text = mMsgData.Title;
		txtDes.text = mMsgData.Content;
		txtSender.text = string.Format(@"- {0} -", mMsgData.SenderName);

		extraDataGift.Clear ();
		// A separate dictionary is kept, so the reward popup still gets these entries if
		// SetMessageData later replaces mMsgData.
		extraDataGift = new Dictionary<string, object> (mMsgData.ExtraData);
		foreach (KeyValuePair<string, object> kvp in mMsgData.ExtraData) 
		{
			string key = kvp.Key;
			string value = kvp.Value.ToString ();

			AddGift (key, value);
			if (kvp.Key.Equals ("Gold")) 
			{
				// The Gold value must be boxed as a long, since unboxing any other boxed type to
				// long throws InvalidCastException. Every Gold entry also queues a coin-in
				// analytics report.
				long goldValue = (long)kvp.Value;
				SendCoinInGetEventAnalyticReport (goldValue);
			}
		}
	}

	void SendCoinInGetEventAnalyticReport(long goldValue)
	{
		string rowEvent = "Currency_CoinIn";
		string subRowEvent = "GetEvent";
		string GetTypeEvent = "AdminGift";
		long _GoldValue = goldValue;
		string _GetEventName = mMsgData.Title;
		// Level is zero-padded to three digits and VIP to two: level 7 gives "007", 42 gives
		// "042", 150 stays "150", and VIP 3 gives "03".
		string _PlayerLV = JUserProfile.Instance.Level < 10 ?"00"+JUserProfile.Instance.Level.ToString():JUserProfile.Instance.Level.ToString();
		_PlayerLV = (JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100) ? "0" + JUserProfile.Instance.Level.ToString() : _PlayerLV;
		string _VIP = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
		string _ParameterString = mMsgData.Title;
		CCoinInGetEventReportData _CoinInGetEventReportData = new CCoinInGetEventReportData(rowEvent, subRowEvent, GetTypeEvent, _GoldValue, _GetEventName, _PlayerLV, _VIP, _ParameterString);
		// The rule and its data are appended together, so the two lists grow in step and line up
		// by position.
		CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCoinInGetEvent);
		CAnalyticReportManager.Instance.AnalyticReportDataList.Add(_CoinInGetEventReportData);
	}

	void AddGift(string key, string value)
	{
		// Any other key becomes one cell, with an avatar mapped from the key name and the value as
		// the amount text.
		if (key != "ListItemID") 
		{
			GameObject itemTemp = CPoolerManager.Instance.UseUGUI ("RewardMailBox");
			RectTransform rectTransforesItem = itemTemp.GetComponent<RectTransform> ();
			rectTransforesItem.SetParent (mGridReward.transform, false);

			Image imgReward = CGameUtility.FindObject (itemTemp, "Reward").GetComponent<Image> ();
			string avatar = CDataManager.Instance.GeneralInfo.Avatar.Map (key);
			imgReward.sprite = CUGUIAssetManager.LoadAvatar (avatar);

			Text txtAmount = CGameUtility.FindObject (itemTemp, "amount").GetComponent<Text> ();
			txtAmount.text = value;
		} else
		{
			// ListItemID holds '|'-separated entries of "itemID@count" with an optional count. For
			// example, "A@3|B" yields a cell for A showing 3 and one for B showing 1.
			string[] dataItem = value.Split('|');
			for(int i = 0 ; i < dataItem.Length; i++)
			{
				string[] itemList = dataItem [i].Split ('@');
				string itemID = itemList[0];
				string valueData = "1";

				if (itemList.Length > 1)
					valueData = itemList [1];
				
				GameObject itemTemp = CPoolerManager.Instance.UseUGUI ("RewardMailBox");
				RectTransform rectTransforesItem = itemTemp.GetComponent<RectTransform> ();
				rectTransforesItem.SetParent (mGridReward.transform, false);

				Image imgReward = CGameUtility.FindObject (itemTemp, "Reward").GetComponent<Image> ();
				imgReward.sprite = CUGUIAssetManager.LoadAvatar (CDataManager.Instance.GetItemInfo (itemID).AvatarID);

				Text txtAmount = CGameUtility.FindObject (itemTemp, "amount").GetComponent<Text> ();
				txtAmount.text = valueData;
			}
		}
	}

	void ShowMessageMode ()
	{
		mMessage.SetActive (true);

		Text txtTitle = CGameUtility.FindObject(ParentPanel,"txtTitle").GetComponent<Text>();
		Text txtDes = CGameUtility.FindObject(ParentPanel,"Des_close").GetComponent<Text>();
		Text txtSender = CGameUtility.FindObject(ParentPanel,"Sender_close").GetComponent<Text>();
		txtTitle.text = mMsgData.Title;
		txtDes.text = mMsgData.Content;
		txtSender.text = string.Format(@"- {0} -", mMsgData.SenderName);
	}

	void ShowCommunityEmailMode(JServerConfig.CommunityEmail mail)
	{
		mTutorial.SetActive (true);

		Text txtTitle = CGameUtility.FindObject(ParentPanel,"txtTitle").GetComponent<Text>();
		Text txtDes = CGameUtility.FindObject(ParentPanel,"DesTutorial_close").GetComponent<Text>();
		Text txtSender = CGameUtility.FindObject(ParentPanel,"SenderTutorial_close").GetComponent<Text>();
		txtTitle.text = CLanguageManager.LoadKey(mail.title);
		txtDes.text = CLanguageManager.LoadKey(mail.body);
		txtSender.text = string.Empty;
		// Showing a community mail marks it as done in the user cache.
		CUserCache.SetCommunityEmailDone (mail);
	}
}
