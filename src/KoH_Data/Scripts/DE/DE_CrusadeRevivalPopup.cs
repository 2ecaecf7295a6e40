/*
 * Popup that offers a crusade revival for diamonds, shows the owned and required amounts, and on
 * confirmation sends a restore action to the server. OnInit finds or creates the popup object and
 * its controls, OnEnter hooks the buttons and fills the texts, and OnInvisible removes those
 * listeners. Confirming queues a CrusadeRestore action and flushes it; the completion callback
 * shows a result dialog, refreshes whichever team screen is open and records a purchase analytics
 * entry.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class CCrusadeRevivalPopup : CUGUIBase
{
	private CUGUIButtonBasic dim;
	private CUGUIButton yes;
	private CUGUIButton exit;

	private Text txtOwnerDiamond;
	private Text txtRequiredDiamond;

	public CCrusadeRevivalPopup(int id, string name, CUGUIManager.UGUIState state)
		: base(id, name, state, string.Empty)
	{
	}

	public override void OnInit()
	{
		base.OnInit();

		// Reuses a popup object already under PopupPanel; only when none is found is it created by
		// name and searched for again.
		ParentPanel = PopupPanel.FindObject("PopupCrusadeRevival");
		if (ParentPanel == null)
		{
			OnCreate("PopupCrusadeRevival");
			ParentPanel = PopupPanel.FindObject("PopupCrusadeRevival");
		}

		dim = ParentPanel.FindObject("Dim").GetComponent<CUGUIButtonBasic>();
		yes = ParentPanel.FindObject("Yes").GetComponent<CUGUIButton>();
		exit = ParentPanel.FindObject("Exit").GetComponent<CUGUIButton>();

		txtOwnerDiamond = ParentPanel.FindObject("TextOwnerDiamond").GetComponent<Text>();
		txtRequiredDiamond = ParentPanel.FindObject("TextRequiredDiamond").GetComponent<Text>();
	}

	public override void OnEnter()
	{
		ParentPanel.SetActive(true);

		dim.OnButtonClick.AddListener(OnClickClose);
		yes.OnButtonClick.AddListener(OnClickYes);
		exit.OnButtonClick.AddListener(OnClickClose);

		// Both amounts are read again on each opening, so they match the profile and general info
		// at that moment.
		txtOwnerDiamond.text = JUserProfile.Instance.Diamond.ToString();
		txtRequiredDiamond.text = CDataManager.Instance.GeneralInfo.Crusade.RevivalDiamond.ToString();
	}

	private void OnClickYes(PointerEventData arg0)
	{
		// The request starts before the popup is asked to exit; its result arrives later in
		// _OnCrusadeRestoreComplete.
		OnCrusadeRestore();
		State = CUGUIManager.UGUIState.OnExit;
	}

	public override bool OnVisible()
	{
		return true;
	}

	public override void OnUpdateUGUI(float deltaTime)
	{
		// Escape closes the popup like the close buttons, except during the tutorial.
		if (Input.GetKeyDown(KeyCode.Escape) && JUserProfile.Instance.IsTutorial() == false)
		{
			OnClickClose(null);
		}
	}

	public override void OnExit()
	{
		
	}

	public override bool OnInvisible()
	{
		// Listeners are removed here rather than in OnExit, pairing with the AddListener calls in
		// OnEnter.
		dim.OnButtonClick.RemoveAllListeners();
		yes.OnButtonClick.RemoveAllListeners();
		exit.OnButtonClick.RemoveAllListeners();
		return true;
	}

	private void OnClickClose(PointerEventData arg0)
	{
		State = CUGUIManager.UGUIState.OnExit;
	}

	public void OnCrusadeRestore()
	{
		// A loading popup covers the wait; the callback hides it on success and on failure alike.
		CUGUIManager.Instance.ShowPopup("LoadingPopup");
		JOnlineAction onlineAction = new JOnlineAction();
		onlineAction.Action = EOnlineAction.CrusadeRestore;
		JAccount.Instance.AddOnlineAction(onlineAction);
		JAccount.Instance.FlushAction(_OnCrusadeRestoreComplete);
	}

	private void _OnCrusadeRestoreComplete(bool isSuccessful)
	{
		CUGUIManager.Instance.HideLoading();
		// On failure nothing more happens once the loading popup is hidden.
		if (isSuccessful)
		{
			CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup");
			popup.SetContent(CLanguageManager.LoadKey("_cs_titleRevived"), CLanguageManager.LoadKey("_cs_contentRevived"), CLanguageManager.LoadKey("_main_btnClose"));

			// When the node popup is open its team party is returned and reloaded; otherwise the
			// team selection panel's character buttons are refreshed.
			CCrusadeNodePopup crusadeNodePopup = CUGUIManager.Instance.GetPopup("NodeMOBAPopup") as CCrusadeNodePopup;
			if (crusadeNodePopup != null)
			{
				crusadeNodePopup.ReturnTeamParty();
				crusadeNodePopup._LoadTeamParty();
				crusadeNodePopup._LoadTeamPartyIndicator();
			}
			else
			{
				(CUGUIManager.Instance.GetPanel("TeamSelectionPanel") as CTeamSelectionPanel).RefreshButtonCharacter();
			}

			SendCrusadePurchaseAnalyticReport("Revive");
		}
	}
	private void SendCrusadePurchaseAnalyticReport(string ticketOrRevive)
	{
		string platform = "Crusade";
		string type = "Purchase";
		string ticketOrReviveValue = ticketOrRevive;
		long priceValue = CDataManager.Instance.GeneralInfo.Crusade.RevivalDiamond;
		// Level is zero-padded to three digits: 7 becomes "007", 42 becomes "042", 150 stays
		// "150"; VIP is padded to two, so 3 becomes "03".
		string level = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
		level = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : level;
		string vip = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
		string packageInPlay = CUserCache.GetCrusadeCurrentLevelID().ToString();
		string stageInPlay = CUserCache.GetCrusadeCurrentLevelID().ToString();
		// Removes the "anonymous:" marker from the profile name to form the player ID.
		string playerID = JUserProfile.Instance.Name.Replace("anonymous:", string.Empty);
		CCrusadePurchaseReportData data = new CCrusadePurchaseReportData(platform, type, ticketOrRevive, priceValue, level, vip, packageInPlay, stageInPlay, playerID);
		// The report rule and its data are appended together, so the action and data lists grow in
		// step.
		CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCrusadePurchase);
		CAnalyticReportManager.Instance.AnalyticReportDataList.Add(data);
	}
}
