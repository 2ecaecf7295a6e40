/*
 * Shows the guild creation popup and sends the create request. OnInit finds the "PopupGuildCreate"
 * panel under PopupPanel, building it with OnCreate if it isn't found, and caches its buttons.
 * OnEnter shows the panel, wires the Dim, Exit and Create listeners, and greys out Create when the
 * player can't afford it. OnExit hides the panel and removes the listeners. Create shows a loading
 * popup and sends the request, and the response handler either shows an error dialog or closes
 * this popup and opens the guild panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using JCore;
using JClientV2;

public class CGuildCreatePopup : CUGUIBase
{
	private Text mPrice;

	private CUGUIButton mDim;
	private CUGUIButton mExit;
	private CUGUIButton mCreate;

	public CGuildCreatePopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}

	public override void OnInit(){
		base.OnInit();

		ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupGuildCreate");
		// When the lookup fails, OnCreate builds the panel, and a second lookup with FindObject
		// fetches it so the later child searches have a parent.
		if(ParentPanel == null) {
			OnCreate("PopupGuildCreate");
			ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupGuildCreate");
		}

		mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();
		var panel = CGameUtility.FindObjectChild(ParentPanel, "Panel");
		mExit = CGameUtility.FindObjectChild(panel, "Exit").GetComponent<CUGUIButton>();

		panel = CGameUtility.FindObjectChild(panel, "Bot");
		mPrice = CGameUtility.FindObjectChild(panel, "Price").GetComponent<Text>();
		mCreate = CGameUtility.FindObjectChild(panel, "Create").GetComponent<CUGUIButton>();
	}

	public override void OnEnter(){
		ParentPanel.SetActive(true);

		mDim.OnButtonClick.AddListener(OnClickClose);
		mExit.OnButtonClick.AddListener(OnClickClose);
		mCreate.OnButtonClick.AddListener(OnClickCreate);

		// Equal amounts count as affordable. For example, with a cost of 1000, a player holding
		// 1000 diamonds gets the yellow, enabled button, while one holding 999 gets the grey,
		// disabled one.
		if(JUserProfile.Instance.Diamond < CDataManager.Instance.GuildInfo.Base.CreateDiamond){
			mCreate.SetEnable(false);
			mCreate.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
		}else{
			mCreate.SetEnable(true);
			mCreate.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_yellow_a"));
		}
	}

	public override void OnExit(){
		ParentPanel.SetActive(false);
		// This clears what OnEnter added, so the listeners don't pile up and fire more than once
		// after the popup is opened again.
		mDim.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();
		mCreate.OnButtonClick.RemoveAllListeners();
	}

	public void OnClickClose(UnityEngine.EventSystems.PointerEventData arg0)
	{
		// Closing only sets State to OnExit. arg0 is never read, which is why
		// _OnGuildCreateComplete can pass null.
		State = CUGUIManager.UGUIState.OnExit;
	}

	public void OnClickCreate(UnityEngine.EventSystems.PointerEventData arg0)
	{
		_OnGuildCreate();
	}

	//create guild request
	private void _OnGuildCreate()
	{
		JLog.Log(2, "_OnGuildCreate");
		CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		// The request carries an empty name and an empty parameter dictionary, and its result
		// arrives in _OnGuildCreateComplete.
		JServerManager.Instance.GuildManager.CreateGuild(string.Empty, new Dictionary<string, object>(), _OnGuildCreateComplete);
	}

	//create guild response
	private void _OnGuildCreateComplete(JResponse response)
	{
		JLog.Log(2, "_OnGuildCreateComplete");
		// The loading popup is hidden first, so it goes away on both the error path and the
		// success path.
		CUGUIManager.Instance.HideLoading();

		//error
		if(response.Error > 0){
			var popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty);
			popup.SetContent(CLanguageManager.LoadKey("_g_titleCreateError"), CLanguageManager.LoadKey("_g_contentCreateError"), CLanguageManager.LoadKey("Close"));
			return;
		}

		// On success this popup is closed and then the guild panel is shown.
		OnClickClose(null);
		CUGUIManager.Instance.ShowPanelOfScene("GuildPanel", true);
	}
}
