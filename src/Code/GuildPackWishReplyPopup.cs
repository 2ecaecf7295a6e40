/*
 * Lists wish or reply packs from the guild data in a scroll view. SetInfo must set the type and
 * target before the popup enters, because OnEnter calls _LoadPacks. _LoadPacks clears the board
 * and adds one pooled item for each entry of ListWish or ListReply. It also sets mIsRefresh, so
 * the next OnUpdateUGUI refreshes every pack once and scrolls the board. OnEnter and OnExit switch
 * the HUD top bar between two fixed flag sets.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
public class CGuildPackWishReplyPopup : CUGUIBase
{
	private CUGUIScrollView mBoard;
	private Text mTitle;
	private CUGUIButton mExit;
	private CUGUIButton mDim;
	
	/// <summary>
	/// Either "wish" or "reply". Any other value leaves the board empty and the title unchanged,
	/// but still sets the refresh flag.
	/// </summary>
	private string mType;
	private string mTargetID;
	
	/// <summary>
	/// Defers the pack refresh and scrolling to the first update after loading.
	/// </summary>
	private bool mIsRefresh = false;
	
	private List<CUGUIGuildPackWishReply> mListPack = new List<CUGUIGuildPackWishReply>();
	
	public CGuildPackWishReplyPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}
	public override void OnInit()
	{
		base.OnInit();
		
		ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupGuildWishAndReply");
		if(ParentPanel == null)
		{
			OnCreate("PopupGuildWishAndReply");
			ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupGuildWishAndReply");
		}
		
		
		mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();
		
		GameObject go = CGameUtility.FindObjectChild(ParentPanel, "Panel");
		
		mTitle = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(go, "Title"), "Text").GetComponent<Text>();
		
		mExit = CGameUtility.FindObjectChild(go, "Exit").GetComponent<CUGUIButton>();
		
		mBoard = CGameUtility.FindObjectChild(go, "Scroll").GetComponent<CUGUIScrollView>();
	}
	public override void OnEnter()
	{		
		ParentPanel.SetActive(true);
		CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, true, true, false, false, true, false, false, false);
		mDim.OnButtonClick.AddListener(OnClickClose);
		mExit.OnButtonClick.AddListener(OnClickClose);
		
		_LoadPacks();
	}
	public override void OnExit()
	{
		CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, false, false, false, false, true, true, false, false);
		mDim.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();		
	}
	public override void OnUpdateUGUI(float deltaTime)
	{
		if(mIsRefresh)
		{
			mIsRefresh = false;
			for(int i = 0; i < mListPack.Count; i++)
			{
				mListPack[i].Refresh();
			}			
			// VIP above 10 scrolls to the end; 10 or below, for example 10 itself, scrolls to the
			// start.
			if(JUserProfile.Instance.VIP._VIP > 10)
			{
				mBoard.MoveToEndInstance();
			}
			else
			{
				mBoard.MoveToStartInstance();
			}
		}
		if(Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial())
		{
			OnClickClose(null);
		}
	}
	public void OnClickClose(PointerEventData arg0)
	{
		State = CUGUIManager.UGUIState.OnExit;
	}
	
	/// <summary>
	/// Defaults to reply with an empty target; only wish packs receive the target ID.
	/// </summary>
	public void SetInfo(string type = "reply", string targetID = "")
	{
		mType = type;
		mTargetID = targetID;
	}
	private void _LoadPacks()
	{
		mBoard.RemoveAllItem();
		mListPack.Clear();
		mIsRefresh = true;
		if(mType == "wish")
		{
			mTitle.text = CLanguageManager.LoadKey("_g_titleWish");
			List<JGuildInfo.WishInfo> listWish = CDataManager.Instance.GuildInfo.ListWish;
			for(int i = 0; i < listWish.Count; i++)
			{
				GameObject go = CPoolerManager.Instance.UseUGUI("GuildPackWishReply");
				CUGUIGuildPackWishReply pack = go.GetComponent<CUGUIGuildPackWishReply>();
				// Pooled objects may lack the component, so it is added on first use; Init runs on
				// every use.
				if(pack == null)
				{
					pack = go.AddComponent<CUGUIGuildPackWishReply>();
				}
				pack.Init();
				pack.SetData(listWish[i], mTargetID);
				mListPack.Add(pack);
				mBoard.AddItem(go);
			}
		}
		else if(mType == "reply")
		{
			mTitle.text = CLanguageManager.LoadKey("_g_titleReply");
			List<JGuildInfo.ReplyInfo> listReply = CDataManager.Instance.GuildInfo.ListReply;
			for(int i = 0; i < listReply.Count; i++)
			{
				GameObject go = CPoolerManager.Instance.UseUGUI("GuildPackWishReply");
				CUGUIGuildPackWishReply pack = go.GetComponent<CUGUIGuildPackWishReply>();
				if(pack == null)
				{
					pack = go.AddComponent<CUGUIGuildPackWishReply>();
				}
				pack.Init();
				pack.SetData(listReply[i]);
				mListPack.Add(pack);
				mBoard.AddItem(go);
			}
		}
		mBoard.Reposition(true);
	}
}
