/*
 * Popup that lists crusade rewards on a scroll board, showing either the last reward or the total
 * one depending on a flag set beforehand. OnInit finds or creates the popup and its controls,
 * OnEnter hooks the close buttons and fills the board through _LoadReward, and OnExit unhooks them
 * and empties the board. Dim, Exit and the Escape key outside the tutorial all close it by setting
 * State to OnExit.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CCrusadeRewardPopup : CUGUIBase
{
	//UI
	private CUGUIScrollView mBoard;
	private CUGUIButton mDim;
	private CUGUIButton mExit;

	/// <summary>
	/// Chooses the total reward over the last one; it is not reset on exit, so it keeps its value
	/// until SetTotalReward is called again.
	/// </summary>
	private bool mIsTotalReward = false;

	public CCrusadeRewardPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}

	public override void OnInit()
	{
		base.OnInit();

		ParentPanel = PopupPanel.FindObject("PopupCrusadeReward");
		if (ParentPanel == null)
		{
			OnCreate("PopupCrusadeReward");
			ParentPanel = PopupPanel.FindObject("PopupCrusadeReward");
		}

		mDim = ParentPanel.FindObject("Dim").GetComponent<CUGUIButton>();
		mExit = ParentPanel.FindObject("Exit").GetComponent<CUGUIButton>();
		mBoard = ParentPanel.FindObject("Scroll").GetComponent<CUGUIScrollView>();
	}

	public override void OnEnter()
	{
		ParentPanel.SetActive(true);

		mDim.OnButtonClick.AddListener(OnClickClose);
		mExit.OnButtonClick.AddListener(OnClickClose);

		// The board is filled here, so SetTotalReward must be called before the popup enters for
		// the choice to take effect.
		_LoadReward();
	}

	public override void OnExit()
	{
		mDim.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();

		// Emptying the board on exit keeps the next opening from showing these rows beside the new
		// ones.
		mBoard.RemoveAllItem();
	}

	public override void OnUpdateUGUI(float deltaTime)
	{
		if (Input.GetKeyDown(KeyCode.Escape) && JUserProfile.Instance.IsTutorial() == false)
		{
			OnClickClose(null);
		}
	}

	#region Call back event
	private void OnClickClose(PointerEventData arg0)
	{
		State = CUGUIManager.UGUIState.OnExit;
	}
	#endregion

	public void SetTotalReward(bool isFinalReward)
	{
		mIsTotalReward = isFinalReward;
	}

	private void _LoadReward()
	{
		JCrusadeReward mobaReward;
		if (mIsTotalReward == true)
		{
			mobaReward = JUserProfile.Instance.Crusade.GetTotalReward();
		}
		else
		{
			mobaReward = JUserProfile.Instance.Crusade.GetLastReward();
		}

		if (mobaReward != null)
		{
			// MGold gets its own row ahead of the items and only when positive; each item then
			// gets one row with its quantity and the avatar from its item info.
			if (mobaReward.MGold > 0)
			{
				GameObject obj = CPoolerManager.Instance.UseUGUI("RewardItem");
				obj.GetComponent<Image>().sprite = CUGUIAssetManager.LoadAvatar("ava_BoardMGold");
				obj.GetComponentInChildren<Text>().text = mobaReward.MGold.ToString();
				mBoard.AddItem(obj);
			}
			for (int i = 0; i < mobaReward.ListItemInfo.Count; i++)
			{
				GameObject obj = CPoolerManager.Instance.UseUGUI("RewardItem");
				obj.GetComponent<Image>().sprite = CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GetItemInfo(mobaReward.ListItemInfo[i].ID).AvatarID);
				obj.GetComponentInChildren<Text>().text = mobaReward.ListItemInfo[i].Quantity.ToString();
				mBoard.AddItem(obj);
			}
		}
		else
		{
			// With no reward to show, the popup closes itself right away.
			OnClickClose(null);
		}
	}
	private void SendCoinInRewardAnalyticReport(JCrusadeReward mobaReward)
	{
		// Only a positive Gold amount produces a coin-in report; level and VIP are padded as in
		// the purchase report, so level 5 gives "005".
		if (mobaReward.Gold > 0)
		{
			string AActionId = "Currency_CoinIn";
			string AType = "Reward";
			string AFeature = "Crusade";
			long ACoin = mobaReward.Gold;
			string APlayerLevel = JUserProfile.Instance.Level < 10 ? "00" + JUserProfile.Instance.Level.ToString() : JUserProfile.Instance.Level.ToString();
			APlayerLevel = JUserProfile.Instance.Level >= 10 && JUserProfile.Instance.Level < 100 ? "0" + JUserProfile.Instance.Level.ToString() : APlayerLevel;
			string APlayerVip = JUserProfile.Instance.VIP._VIP < 10 ? "0" + JUserProfile.Instance.VIP._VIP.ToString() : JUserProfile.Instance.VIP._VIP.ToString();
			string AEventId = string.Empty;
			CCoinInRewardReportData data = new CCoinInRewardReportData(AActionId, AType, AFeature, ACoin, APlayerLevel, APlayerVip, AEventId);
			CAnalyticReportManager.Instance.AnalyticReportActionList.Add(CAnalyticReportManager.Instance.AnalyticReportRule.ReportCoinInReward);
			CAnalyticReportManager.Instance.AnalyticReportDataList.Add(data);
		}
	}
}
