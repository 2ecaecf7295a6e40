/*
 * Runs the guild browser screen. On entry it either reloads the player's guild, which leads to the
 * guild screen if one exists, or asks the server for suggested guilds; a text search asks for
 * matching guilds instead. Server replies arrive in callbacks that rebuild mListGuild, return
 * surplus pooled rows and set mCountLoaded to 1. That value makes OnUpdateUGUI fill or create one
 * row per frame, then reposition the board and hide the loading popup. Tapping an enabled apply
 * button sends a join request, whose reply opens the guild screen, greys the button out, or shows
 * an error and refreshes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CGuildsPanel : CUGUIBase
{
	// Member
	private CUGUIScrollView mBoard;
	private InputField mSearchBox;
	private CUGUIButton mBack;
	private CUGUIButton mSearch;
	private CUGUIButton mRefresh;
	private CUGUIButton mCreate;

	// Action
	private CUGUIGuildItem mTargetGuild;

	// Work space
    private List<JGuild> mListGuild = new List<JGuild>();
	/// <summary>
	/// Pooled row components kept index-aligned with mListGuild. Rows are reused across refreshes,
	/// and only the surplus ones go back to the pooler.
	/// </summary>
	private List<CUGUIGuildItem> mListGuildItem = new List<CUGUIGuildItem>();

	// Using for loading
	private int mCountLoaded;

	public CGuildsPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName)
	{

	}

	public override void OnInit()
	{
		// First of all!
		base.OnInit();

		// then, introduce your member there
		Camera = GameObject.Find("Canvas").GetComponent<Canvas>().worldCamera;
		// The panel root is the child of the canvas whose name matches this panel's prefab name.
		ParentPanel = CGameUtility.FindObjectChild(GameObject.Find("Canvas"), PrefabName);
		mBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();

		mBoard = CGameUtility.FindObjectChild(ParentPanel, "Scroll").GetComponent<CUGUIScrollView>();

		GameObject oTop = CGameUtility.FindObjectChild(ParentPanel, "Top");
		mSearchBox = CGameUtility.FindObjectChild(oTop, "SearchBox").GetComponent<InputField>();
		mSearch = CGameUtility.FindObjectChild(oTop, "Search").GetComponent<CUGUIButton>();
		mRefresh = CGameUtility.FindObjectChild(oTop, "Refresh").GetComponent<CUGUIButton>();
		mCreate = CGameUtility.FindObjectChild(oTop, "Create").GetComponent<CUGUIButton>();
	}

	public override void OnEnter()
	{
		ParentPanel.SetActive(true);

		CUGUIManager.Instance.PushFlow(this);
		CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, true, true, true, false, false, false, false, false);
		CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);
		CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");

		SetProjectionCamera(true);

		// Listeners are added on every entry and all of them are removed in OnExit, so these two
		// steps must stay paired.
		mBack.OnButtonClick.AddListener(OnClickBack);
		mSearch.OnButtonClick.AddListener(OnClickSearch);
		mRefresh.OnButtonClick.AddListener(OnClickRefresh);
		mCreate.OnButtonClick.AddListener(OnClickCreate);

		// Using for loading
        mCountLoaded = 0;

		// Item
		if(JUserProfile.Instance.Guild._ID != string.Empty)
		{
			_OnGuildLoad();
		}
		else
		{
			_OnGuildSearch();
		}
	}

	public override bool OnVisible()
	{
		// Check Tutorial
		if(JUserProfile.Instance.Tutorial > 0)
		{
			CTutorialManager.Instance.LoadTutorialMenu(this);
		}

		return true;
	}

	public override void OnExit()
	{
		mBack.OnButtonClick.RemoveAllListeners();
		mSearch.OnButtonClick.RemoveAllListeners();
		mRefresh.OnButtonClick.RemoveAllListeners();
		mCreate.OnButtonClick.RemoveAllListeners();

		int count;

		// Clear working space
		count = mListGuildItem.Count;
		for(int i = 0; i < count; i++)
		{
			if(mListGuildItem[i] != null)
			{
				// Rows go back to the pooler before both lists are cleared and the board is
				// emptied.
				CPoolerManager.Instance.ReturnUGUI(mListGuildItem[i].gameObject);
			}
		}

		mListGuild.Clear();
		mListGuildItem.Clear();

		// Remove all object from board
		mBoard.RemoveAllItem();
	}

	public override void OnUpdateUGUI(float dt)
	{
		// For loading
		if(mCountLoaded > 0)
		{
			// Builds one row per frame, spreading pooler and layout work over several frames.
			int count = 1/*number of frame*/;
			int group = mListGuild.Count;
			for(int i = 0; i < count; i++)
			{
				// With 3 guilds, mCountLoaded runs 1, 2, 3 and fills indexes 0, 1, 2; the third
				// frame raises it to 4 and finishes. With an empty list, the first frame skips the
				// fill, raises the counter to 2 and finishes at once.
				int index = mCountLoaded - 1;
				if(index < group)
				{
					// A new pooled row is taken only when the reused ones run out.
					if(index >= mListGuildItem.Count)
					{
						GameObject _go = CPoolerManager.Instance.UseUGUI("GuildItem");
						mBoard.AddItem(_go);
						mListGuildItem.Add(_go.GetComponent<CUGUIGuildItem>());
					}

					CUGUIGuildItem _item = mListGuildItem[index];
					_item.Init();
					_item.SetInfo(mListGuild[index]);
					_item.Refresh();

					// Reused rows still hold listeners from their last fill, so these are cleared
					// before OnClickApply is added again.
					_item.Button.OnButtonClick.RemoveAllListeners();
					// Rows whose required level is above the player's level get a grey, disabled
					// button with no listener.
					if(JUserProfile.Instance.Level >= _item.Info.RequiredLevel)
					{
						_item.Button.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_yellow_a"));
						_item.Button.SetEnable(true);
						_item.Button.OnButtonClick.AddListener(OnClickApply);
					}
					else
					{
						_item.Button.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
						_item.Button.SetEnable(false);
					}
				}
				mCountLoaded++;
			}

			if(mCountLoaded > mListGuild.Count)
			{
				// Finish loading mode
				mCountLoaded = 0;

				// Reposition
				mBoard.Reposition(true);
				mBoard.MoveToStartInstance();

				// Hide
	            CUGUIManager.Instance.HideLoading();
			}
		}

		// Pressing back button
		if(Input.GetKeyDown(KeyCode.Escape) && !CUGUIManager.Instance.IsPopupOnScene() && !JUserProfile.Instance.IsTutorial())
		{
			OnClickBack(null);
		}
	}

	public void OnClickBack(PointerEventData arg0)
	{
		// Back
		string _nameOfScene = CUGUIManager.Instance.GetPopFlow();
		if(_nameOfScene == "GuildPanel" || _nameOfScene == "GuildsPanel")
		{
			_nameOfScene = CUGUIManager.Instance.GetPopFlow();
		}
		if(_nameOfScene == "GuildPanel" || _nameOfScene == "GuildsPanel")
		{
			_nameOfScene = "MainMenuPanel";
		}
		
		// Returning to the node info screen passes an action that sets that screen up with the
		// current campaign node's info and stars.
		if(_nameOfScene.Equals("NodeInfoPanel"))
		{
			JCampaignNode _node = JUserProfile.Instance.Campaign.GetNode(CUserCache.GetCampaignCurrentNodeID());

			System.Action _action = 
				delegate()
			{
				CNodeInfoPanel _nodeInfoPanel = CUGUIManager.Instance.GetPanel("NodeInfoPanel") as CNodeInfoPanel;
				_nodeInfoPanel.SetNodeInfo(_node.Info);
				_nodeInfoPanel.SetStars(_node.Star);
				_nodeInfoPanel.InitTabStatus();
			};
			CUGUIManager.Instance.ShowPanelOfScene(_nameOfScene, _action, true);
		}
		else
		{
			CUGUIManager.Instance.ShowPanelOfScene(_nameOfScene, true);
		}
	}

	public void OnClickSearch(PointerEventData arg0)
	{
		// An empty search box shows a message popup instead of sending a request.
		if(mSearchBox.text == string.Empty)
		{
			CDialog0ButtonPopup _popup = CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", string.Empty) as CDialog0ButtonPopup;
			_popup.SetContent(CLanguageManager.LoadKey("_g_desNameEmpty"), false);
		}
		else
		{
			_OnGuildSearch(mSearchBox.text);
		}
	}

	public void OnClickRefresh(PointerEventData arg0)
	{
		_OnGuildSearch();
	}

	public void OnClickApply(PointerEventData arg0)
	{
		// Check current time is can join guild or not!
		if(JUserProfile.Instance.CurrencyBlock.GetRemainingTimeMs("GuildJoin") > 0)
		{
			System.DateTime _timeBlock = JUserProfile.Instance.CurrencyBlock.GetBlockTime("GuildJoin");
			string _time = _timeBlock.ToLocalTime().ToString("HH:mm dd-MM-yyyy");

			CDialog1ButtonPopup _popup = CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;
			_popup.SetContent(CLanguageManager.LoadKey("_g_titleJoinFineTime"), string.Format(CLanguageManager.LoadKey("_g_contentJoinFineTime"), _time), CLanguageManager.LoadKey("_main_btnClose"));
		}
		else
		{
			// The tapped button's parent object is expected to hold the row's CUGUIGuildItem.
			mTargetGuild = arg0.pointerPress.transform.parent.GetComponent<CUGUIGuildItem>(); 

			if(mTargetGuild != null && mTargetGuild.Info != null)
			{
				_OnGuildApply(mTargetGuild.Info);
			}
		}
	}

	public void OnClickCreate(PointerEventData arg0)
	{
		// Show popup create guild
		CUGUIManager.Instance.ShowPopup("GuildCreatePopup", string.Empty);
	}

	private void _OnGuildLoad()
    {
    	CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        JServerManager.Instance.GuildManager.GetGuild(_OnGuildLoadComplete);
    }

    private void _OnGuildSearch(string search = "")
    {
    	CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
    	// An empty search string asks for suggestions. The flag passed is true only when the
    	// tutorial value is above zero and CheckGuildSearch returns true.
    	if(search == string.Empty)
    	{
    		if(JUserProfile.Instance.Tutorial > 0 && CTutorialManager.Instance.CheckGuildSearch())
			{
				JServerManager.Instance.GuildManager.SuggestGuild(true, _OnGuildRefreshComplete);
			}
			else
			{
				JServerManager.Instance.GuildManager.SuggestGuild(false, _OnGuildRefreshComplete);
			}
    	}
    	else
    	{
        	// In this branch search is never empty, so the first argument is always false.
        	JServerManager.Instance.GuildManager.SearchGuild(search == string.Empty , search, _OnGuildRefreshComplete);
    	}
    }

    private void _OnGuildApply(JGuild info)
    {
    	CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        JServerManager.Instance.GuildManager.JoinGuild(info._ID, string.Empty, _OnGuildApplyComplete);
    }

    private void _OnGuildLoadComplete(JClientV2.JResponse response)
    {
		// After the reload, a guild ID on the profile sends the player to the guild screen;
		// otherwise suggestions are loaded.
		if(JUserProfile.Instance.Guild._ID != string.Empty)
		{
			CUGUIManager.Instance.ShowPanelOfScene("GuildPanel", true);
		}
		else
		{
			_OnGuildSearch();
		}
    }

	private void _OnGuildRefreshComplete(JClientV2.JResponse response)
	{
		// Check
		if(response == null || response.Error > 0)// Not successful
		{
		    CUGUIManager.Instance.HideLoading();
			CDialog1ButtonPopup _popup = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;
			_popup.SetContent(CLanguageManager.LoadKey("_g_titleRefreshError"), CLanguageManager.LoadKey("_g_titleRefreshError"), CLanguageManager.LoadKey("Close"));
		}
		else// Successful!
		{
			// Convert to object
			Dictionary<string, object> _res = response.DecodeDataAsDic();
			
			// The guild array is read from profile, then m_Data, then guild. If any level is
			// missing, the list stays unchanged and no row loading starts, though the loading
			// popup still closes.
			if(_res.ContainsKey("profile"))
			{
				Dictionary<string, object> _profile = (Dictionary<string, object>)_res["profile"];
				
				if(_profile.ContainsKey("m_Data"))
				{
				    Dictionary<string, object> _data = (Dictionary<string, object>)_profile["m_Data"];
				    
					if(_data.ContainsKey("guild"))
					{
						List<object> _guilds = (List<object>)_data["guild"];
						int count = _guilds.Count;
						// Existing JGuild objects are refilled in place, and new ones are added
						// only past the old end of the list.
						for(int i = 0; i < count; i++)
						{
							// If not exist-> add
							if(i >= mListGuild.Count)
							{
								mListGuild.Add(new JGuild((Dictionary<string, object>)_guilds[i]));
							}
							else
							{
								mListGuild[i].LoadJSON((Dictionary<string, object>)_guilds[i], false);
							}
						}

						// Remove over object
						int _countGuildItem = mListGuild.Count;
						// Trims both lists from the end down to the reply's count. For example, 5
						// old entries and a 3-guild reply remove indexes 4 and then 3, and those
						// two rows go back to the pooler.
						for(int i = _countGuildItem; i > count; i--)
						{
							mListGuild.RemoveAt(i - 1);
						}

						_countGuildItem = mListGuildItem.Count;
						for(int i = _countGuildItem; i > count; i--)
						{
							CPoolerManager.Instance.ReturnUGUI(mListGuildItem[i - 1].gameObject);
							mListGuildItem.RemoveAt(i - 1);
						}

						// Starts the per-frame row fill in OnUpdateUGUI.
						mCountLoaded = 1;
					}
				}
			}
		    CUGUIManager.Instance.HideLoading();
		}
	}

	private void _OnGuildApplyComplete(JClientV2.JResponse response)
	{
		CUGUIManager.Instance.HideLoading();

		// Error codes 0, 4090 and 4092 are all handled as success.
		if(response != null && (response.Error == 0 || response.Error == 4090 || response.Error == 4092))// Successful!
		{
			// A guild ID on the profile after the join means the player is a member, so
			// ForceUpdate runs before the guild screen opens. Otherwise a success popup shows, and
			// the tapped row's button is greyed out and disabled.
			if(JUserProfile.Instance.Guild._ID != string.Empty)
			{
				// Refresh
				JGuildManager.ForceUpdate();
				CUGUIManager.Instance.ShowPanelOfScene("GuildPanel", true);
			}
			else
			{
				CDialog1ButtonPopup _popup = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;
				_popup.SetContent(CLanguageManager.LoadKey("_g_titleApplySuccessful"), CLanguageManager.LoadKey("_g_contentApplySuccessful"), CLanguageManager.LoadKey("Close"));
				
				if(mTargetGuild != null)
				{
					mTargetGuild.Button.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
					mTargetGuild.Button.SetEnable(false);
				}
			}
		}
		else// Not successful
		{
			// On failure an error popup shows and the list is fetched again as suggestions.
			CDialog1ButtonPopup _popup = CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty) as CDialog1ButtonPopup;
			_popup.SetContent(CLanguageManager.LoadKey("_g_titleApplyError"), CLanguageManager.LoadKey("_g_contentApplyError"), CLanguageManager.LoadKey("Close"));

			// Refresh
			OnClickRefresh(null);
		}
	}
}
