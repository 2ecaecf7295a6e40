/*
 * Lets the player rename the guild in two steps: the server first checks a typed name, and only a
 * name it accepts can then be saved. Finishing an edit switches the confirm button to a check
 * action or disables it. A positive check reply rewires the same button to save, and editing again
 * resets it to check. Saving compares the diamond and guild point cost from the game data before
 * asking the server to rename, and the guild settings panel is refreshed when that request
 * returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using JClientV2;

public class CGuildNamePopup : CUGUIBase
{
	private InputField mInput;
	private Text mDiamond;
	private Text mGuildPoint;
	private Text mButtonName;
	
	private CUGUIButton mDim;
	private CUGUIButton mExit;
	private CUGUIButton mConfirm;

	private Sprite mButtonEnable;
	private Sprite mButtonDisable;
	
	private bool mIsChecked;

	public CGuildNamePopup (int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}
	
	public override void OnInit ()
	{
		base.OnInit();
		
		// Reuses the existing panel when present, otherwise creates it first.
		ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupGuildName");
		if (ParentPanel == null)
		{
			OnCreate("PopupGuildName");
			ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupGuildName");
		}
		
		mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();
		
		GameObject go = CGameUtility.FindObjectChild(ParentPanel, "BG");
		mInput = CGameUtility.FindObjectChild(go, "Input").GetComponent<InputField>();
		mConfirm = CGameUtility.FindObjectChild(go, "Confirm").GetComponent<CUGUIButton>();
		// The confirm button's label, switched between the check and save texts.
		mButtonName = CGameUtility.FindObjectChild(mConfirm.gameObject, "Text").GetComponent<Text>();
		mExit = CGameUtility.FindObjectChild(go, "Exit").GetComponent<CUGUIButton>();

		GameObject cost = CGameUtility.FindObjectChild(go, "Cost");
		mDiamond = CGameUtility.FindObjectChild(cost, "Diamond").GetComponent<Text>();
		mGuildPoint = CGameUtility.FindObjectChild(cost, "GuildPoint").GetComponent<Text>();

		mButtonEnable = CUGUIAssetManager.LoadAtlas_General("N_BTT_yellow_a");
		mButtonDisable = CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a");
	}

	public override void OnEnter ()
	{
		ParentPanel.SetActive(true);
		mDim.OnButtonClick.AddListener(OnClickClose);
		mExit.OnButtonClick.AddListener(OnClickClose);
		// The name is validated only when editing ends, not on each keystroke.
		mInput.onEndEdit.AddListener(OnEndEditName);

		mIsChecked = false;
		
		_LoadInfo();
	}
	
	public override void OnExit ()
	{
		mDim.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();
		mConfirm.OnButtonClick.RemoveAllListeners();
		mInput.onEndEdit.RemoveAllListeners();
	}
	private void OnEndEditName(string text)
	{
		// An empty name or the current guild name leaves nothing to check, so the button is greyed
		// out and unwired.
		if (mInput.text == string.Empty || mInput.text == JUserProfile.Instance.Guild.Name)
		{
			mButtonName.text = CLanguageManager.LoadKey("_main_btnCheck");
			mConfirm.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
			mConfirm.SetEnable(false);
			mConfirm.OnButtonClick.RemoveAllListeners();
		}
		else
		{
			mButtonName.text = CLanguageManager.LoadKey("_main_btnCheck");
			mConfirm.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a"));
			mConfirm.SetEnable(true);
			// Listeners are cleared before adding so only the check handler is attached, and a
			// name edited after a successful check must be checked again.
			mConfirm.OnButtonClick.RemoveAllListeners();
			mConfirm.OnButtonClick.AddListener(OnClickCheck);
		}
	}
	
	public void OnClickClose(PointerEventData arg0)
	{
		State = CUGUIManager.UGUIState.OnExit;
	}

	public void OnClickCheck(PointerEventData arg0)
	{
		_OnGuildCheck();
	}
	
	public void OnClickSave(PointerEventData arg0)
	{
		// Renaming needs at least the configured diamonds and guild points; lacking either shows a
		// not-enough-money dialog and sends nothing.
		if (JUserProfile.Instance.Diamond < CDataManager.Instance.GuildInfo.Base.Rename.Diamond || 
		    JUserProfile.Instance.Guild.GuildPoint < CDataManager.Instance.GuildInfo.Base.Rename.GuildPoint)
		{
			CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog1ButtonPopup", string.Empty);
			popup.SetContent(CLanguageManager.LoadKey("_main_titleNotEnoughMoney"), CLanguageManager.LoadKey("_main_contentNotEnoughMoney"), CLanguageManager.LoadKey("_main_btnClose"));
		}
		else
		{
			_OnGuildRename();
		}
	}
	
	private void _OnGuildCheck()
	{
		// The loading popup is opened only if one is not already showing.
		if (!CUGUIManager.Instance.IsShowLoading())
		{
			CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		}

		JServerManager.Instance.GuildManager.CheckNameGuild(mInput.text, _OnGuildCheckComplete);
	}

	private void _OnGuildRename()
	{
		if (!CUGUIManager.Instance.IsShowLoading())
		{
			CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		}

		JServerManager.Instance.GuildManager.ChangeNameGuild(mInput.text, _OnGuildRenameComplete);
	}

	private void _OnGuildCheckComplete(JResponse response)
	{
		CUGUIManager.Instance.HideLoading();

		// The name counts as valid only when the reply holds profile, m_Data and a result parsed
		// as true; a null response or a missing level leaves it false.
		bool valid = false;
		if (response != null)
		{
			Dictionary<string, object> result = response.DecodeDataAsDic();
			if (result != null && result.ContainsKey("profile"))
			{
				result = (Dictionary<string, object>)result["profile"];
				if (result != null && result.ContainsKey("m_Data"))
				{
					result = (Dictionary<string, object>)result["m_Data"];
					if (result != null && result.ContainsKey("result"))
					{
						valid = bool.Parse(result["result"].ToString());
					}
				}
			}
		}

		// A rejected name shows the name-existed message and disables the button until the name is
		// edited again.
		if (!valid)
		{
			CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop("Dialog0ButtonPopup", string.Empty);
			popup.SetContent(CLanguageManager.LoadKey("_g_txtGuildNameExisted"), false);
			mButtonName.text = CLanguageManager.LoadKey("_main_btnCheck");
			mConfirm.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
			mConfirm.SetEnable(false);
			mConfirm.OnButtonClick.RemoveAllListeners();
		}
		else
		{
			// An accepted name turns the button into Save, wired to OnClickSave.
			mButtonName.text = CLanguageManager.LoadKey("_main_btnSave");
			mConfirm.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_yellow_a"));
			mConfirm.SetEnable(true);
			mConfirm.OnButtonClick.RemoveAllListeners();
			mConfirm.OnButtonClick.AddListener(OnClickSave);
		}
	}
	
	private void _OnGuildRenameComplete(JResponse response)
	{
		// The response is not inspected: the settings panel is refreshed and the popup closed
		// whatever the reply.
		CUGUIManager.Instance.HideLoading();
		
		CGuildPanel panel = (CGuildPanel)CUGUIManager.Instance.GetPanel("GuildPanel");
		if (panel != null)
		{
			panel.SettingPanel.Refresh();
		}

		OnClickClose(null);
	}
	
	private void _LoadInfo()
	{
		// Starts from the current guild name with a disabled Check button, so nothing can be sent
		// until a different name is entered.
		mInput.text = JUserProfile.Instance.Guild.Name;
		mDiamond.text = CDataManager.Instance.GuildInfo.Base.Rename.Diamond.ToString();
		mGuildPoint.text = CDataManager.Instance.GuildInfo.Base.Rename.GuildPoint.ToString();
		mButtonName.text = CLanguageManager.LoadKey("_main_btnCheck");
		mConfirm.SetImage(CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a"));
		mConfirm.SetEnable(false);
	}
}
