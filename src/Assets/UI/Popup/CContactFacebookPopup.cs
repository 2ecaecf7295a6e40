/*
 * Shows a customer-service popup with an email-support button and a Facebook link toggle. The
 * toggle is handled by the nested SnsGroup, which shows linked or unlinked state and starts the
 * link flow only while unlinked. Linking is a chain of steps: Facebook SDK login, then
 * OnLoginResult, then a LinkFacebook online action carrying the session access token and the
 * Facebook ID and token, then _OnLinkAccountComplete. That last step updates stored credentials
 * and closes the popup on success, and logs out of Facebook on failure. Dim and Exit both just
 * close the popup.
 */
using JClientV2;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CCustomerServicesPopup : CUGUIBase
{
	#region member

	private CUGUIButton mDim;
	private CUGUIButton mCustomerService;
	private CUGUIButton mExit;

	private SnsGroup mFBGroup;

	private List<CUGUIAvatarItem> mListAvatar = new List<CUGUIAvatarItem>();

	#endregion

	public CCustomerServicesPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}

	public override void OnInit()
	{
		base.OnInit();

		ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCustomerService");
		if (ParentPanel == null) { OnCreate("PopupCustomerService"); ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCustomerService"); }

		mDim = CGameUtility.FindObject(ParentPanel, "Dim").GetComponent<CUGUIButton>();
		mCustomerService = CGameUtility.FindObject(ParentPanel, "Customer").GetComponent<CUGUIButton>();
		mExit = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();

		// SnsGroup looks up its objects under ParentPanel in its constructor, so it must be built
		// after ParentPanel is set above.
		mFBGroup = new SnsGroup(this, SNSType.Facebook);
	}

	public override void OnEnter()
	{
		ParentPanel.SetActive(true);

		mDim.OnButtonClick.AddListener(OnClickSave);
		mExit.OnButtonClick.AddListener(OnClickSave);
		mCustomerService.OnButtonClick.AddListener(OnClickCustomerService);

		mFBGroup.OnEnter();
		LoadSnsStatus();
	}

	public override void OnExit()
	{
		mDim.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();
		mCustomerService.OnButtonClick.RemoveAllListeners();

		mFBGroup.OnExit();

		// Drops the login subscription so a later login result does not reach this closed popup.
		JServerManager.Instance.FacebookSdk.OnLoginResult -= FacebookSdk_OnLoginResult;
	}

	public override void OnUpdateUGUI(float dt)
	{
	}

	
	private void OnClickSave(PointerEventData arg0)
	{
        State = CUGUIManager.UGUIState.OnExit;
    }

	private void OnClickCustomerService(PointerEventData arg0)
	{
		JServerManager.Instance.CustomerServices.OpenEmailSupport();
	}

	private void _OnLinkSns(SNSType type, string userName, string pass)
	{
		JOnlineAction aRequest = new JOnlineAction();
		aRequest.Action = EOnlineAction.LinkFacebook;
		// Sends the current server session token along with the Facebook user ID (snsID) and
		// access token (snsToken).
		aRequest.Data["token"] = JClientV2.JServerConnector.GetInstance().AccessToken;
		aRequest.Data["snsID"] = userName;
		aRequest.Data["snsToken"] = pass;

		JAccount.Instance.AddOnlineAction(aRequest);
		JAccount.Instance.FlushAction(_OnLinkAccountComplete);
	}

	void _OnLinkAccountComplete(bool res)
	{
		// Hides the loading popup opened by ProcessLinkFacebook, on both success and failure.
		CUGUIManager.Instance.HideLoading();
		if (res)
		{
			JResponse response = JAccount.Instance.LastFlushActionResponse;
			Dictionary<string, object> m_Data = response.DecodeDataAsDic();
			// The credential data sits at profile, then m_Data, in the decoded response, and is
			// passed as-is to UpdateCredentialList.
			Dictionary<string, object> m_Profile = m_Data["profile"] as Dictionary<string, object>;
			Dictionary<string, object> m_Data2 = m_Profile["m_Data"] as Dictionary<string, object>;
			JAccount.Instance.UpdateCredentialList(m_Data2);

			mFBGroup.SetStatus(true);
			
			State = CUGUIManager.UGUIState.OnExit;
		}
		else
		{
            CDialog1ButtonPopup pop = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup");
            pop.SetContent("Error", CLanguageManager.LoadKey("_facebookaccountalreadyused"), CLanguageManager.LoadKey("Close") );

            // On failure the dialog reports the Facebook account as already used, and the SDK
            // session is logged out.
            JServerManager.Instance.FacebookSdk.Logout();
		}

	}

	private void LoadSnsStatus() 
	{
		if (JAccount.Instance.HasSns(SNSType.Facebook))
			mFBGroup.SetStatus(true);
		else
			mFBGroup.SetStatus(false);
	}

	void LinkSns(SNSType snsType) 
	{
		if (snsType == SNSType.Facebook) 
		{
			ProcessLinkFacebook();
		}
	}

	void ProcessLinkFacebook()
	{
		// Removing before adding keeps exactly one subscription, even when the link button is
		// pressed several times.
		JServerManager.Instance.FacebookSdk.OnLoginResult -= FacebookSdk_OnLoginResult;
		JServerManager.Instance.FacebookSdk.OnLoginResult += FacebookSdk_OnLoginResult;

		// Requests the public_profile, email and user_friends permissions. The result arrives in
		// FacebookSdk_OnLoginResult.
		JServerManager.Instance.FacebookSdk.Login("public_profile,email,user_friends");

		CUGUIManager.Instance.ShowPopupOnTop("LoadingPopup");
	}


	void FacebookSdk_OnLoginResult(bool res, object obj)
	{
		if (!res)
		{
			CUGUIManager.Instance.HideLoading();

			CDialog1ButtonPopup pop = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup");
			pop.SetContent("Error", "Failed to deal with Facebook!", CLanguageManager.LoadKey("Close"));

			return;
		}

		string snsID = JServerManager.Instance.FacebookSdk.ID;
		string token = JServerManager.Instance.FacebookSdk.Token;
		_OnLinkSns(SNSType.Facebook, snsID, token);
	}

	

	#region class 

	/// <summary>
	/// Ties one SNS type to its "FB" block in the popup. Value records whether the account is
	/// linked, and it blocks repeat link attempts.
	/// </summary>
	private class SnsGroup
	{
		public CCustomerServicesPopup Parent { get; set; }
		public SNSType SnsType { get; private set; }

		public bool Value { get; private set; }

		#region ui handle

		private GameObject mRoot;
		private CUGUIButton mHandleClick;

		private GameObject mEnable;
		private GameObject mDisable;

		#endregion

		public SnsGroup(CCustomerServicesPopup parent, SNSType type) 
		{
			Parent = parent;
			SnsType = type;

			Init();
		}

		private void Init()
		{
			mRoot = CGameUtility.FindObject(Parent.ParentPanel, "FB");
			mHandleClick = CGameUtility.FindObject(mRoot, "Confirm").GetComponent<CUGUIButton>();
			mEnable = CGameUtility.FindObject(mHandleClick.gameObject, "Enable");
			mDisable = CGameUtility.FindObject(mHandleClick.gameObject, "Disable");
		}

		public void OnEnter()
		{
			mHandleClick.OnButtonClick.AddListener(onButtonClick);
		}

		void onButtonClick(PointerEventData arg0)
		{
			// Once linked, clicks are ignored, so no second link request is made.
			if (Value == true) { return; }

			Parent.LinkSns(SnsType);
		}

		public void OnExit()
		{
			mHandleClick.OnButtonClick.RemoveAllListeners();
		}

		public void SetStatus(bool val)
		{
			Value = val;
			// Both objects are hidden first, then only the one matching val is shown, so exactly
			// one is ever visible.
			mEnable.SetActive(false);
			mDisable.SetActive(false);

			if (val == true)
				mEnable.SetActive(true);
			else
				mDisable.SetActive(true);
		}
	}

	#endregion
}
