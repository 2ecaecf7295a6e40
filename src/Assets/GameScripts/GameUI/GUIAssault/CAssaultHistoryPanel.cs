/*
 * Lists assault replay history inside a parent assault panel. SetActive(true) binds the scroll
 * view once, shows a loading popup and queries replay data from the server. The callback fills the
 * list with pooled items, newest last entry first, and then hides loading. Hiding the panel
 * empties the list.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CAssaultHistoryPanel
{
	#region Member
	CAssaultPanel mParentPanel = null;
	GameObject mRoot = null;

	CUGUIScrollView mBoard               = null;
		
	List <CUGUIAssaultHistoryItem> mListHistory = new List <CUGUIAssaultHistoryItem>();

	/// <summary>
	/// True until the first OnInit binds the scroll view; after that OnInit does nothing.
	/// </summary>
	bool mIsInit = true;
	#endregion

	#region Constructor
	public CAssaultHistoryPanel(CAssaultPanel parentPanel, GameObject root)
	{
		this.mParentPanel = parentPanel;
		this.mRoot = root;
	}
	#endregion

	#region Interface
	public void OnInit()
	{
		if (mIsInit)
		{
			Debug.Log("history");
			mBoard = CGameUtility.FindObjectChild(mRoot, "Scroll").GetComponent<CUGUIScrollView>();

			mIsInit = false;
		}
	}

	public void OnVisible()
	{
		if (!CUGUIManager.Instance.IsShowLoading())
		{
			CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		}

		// Handled later by _OnAssaultHistoryComplete, which also hides the loading popup.
		JServerManager.Instance.ArenaReplayManager.QueryReplayData(_OnAssaultHistoryComplete, "v2");
	}

	public void OnInvisible()
	{
		mBoard.RemoveAllItem();
	}

	private void _OnAssaultHistoryComplete(JClientV2.JResponse response)
	{
		mListHistory.Clear();

		// The response Data must be a List<object>, and each entry must be a dictionary, or the
		// cast throws.
		List<object> historyList = (List<object>)response.Data;
		int numHistoryItems = historyList.Count;
		// Runs from the last entry to the first, so entries A, B, C are added as C, B, A.
		for (int i = numHistoryItems - 1; i >= 0; --i)
		{
			Dictionary<string, object> dicHistory = (Dictionary<string, object>)historyList[i];

			if (dicHistory != null)
			{
				GameObject uiObj = CPoolerManager.Instance.UseUGUI("ArenaHistoryItem");

				CUGUIAssaultHistoryItem scip = uiObj.GetComponent<CUGUIAssaultHistoryItem>();
				scip.Init();

				scip.SetData(new JAssaultHistoryInfo(dicHistory));

				mBoard.AddItem(uiObj);

				mListHistory.Add(scip);
			}
		}

		mBoard.Reposition(true);
		mBoard.MoveToStartInstance();

		CUGUIManager.Instance.HideLoading();
	}

	public void SetActive(bool isActive)
	{
		if (isActive)
		{
			OnInit();

			OnVisible();
		}
		else if (mRoot.activeSelf)
		{
			OnInvisible();
		}

		mRoot.SetActive(isActive);
	}

	public bool IsActive()
	{
		return mRoot.activeSelf;
	}

	#endregion
}
