/*
 * Edits the guild notice: the input starts with the current notice, and the confirm button is
 * enabled only while the text is non-empty and differs from it. Confirming sends the new text to
 * the server, then refreshes the lobby's notice and closes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using JClientV2;

public class CGuildNoticePopup : CUGUIBase
{
	private InputField mInput;
	
	private CUGUIButton mDim;
	private CUGUIButton mExit;
	private CUGUIButton mConfirm;

	private Sprite mButtonEnable;
	private Sprite mButtonDisable;

	public CGuildNoticePopup (int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
	{
	}
	
	public override void OnInit ()
	{
		base.OnInit();
		
		ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "PopupGuildNotice");
		if (ParentPanel == null)
		{
			OnCreate("PopupGuildNotice");
			ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupGuildNotice");
		}
		
		mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();
		
		GameObject go = CGameUtility.FindObjectChild(ParentPanel, "BG");
		mInput = CGameUtility.FindObjectChild(go, "Input").GetComponent<InputField>();
		mConfirm = CGameUtility.FindObjectChild(go, "Confirm").GetComponent<CUGUIButton>();
		mExit = CGameUtility.FindObjectChild(go, "Exit").GetComponent<CUGUIButton>();
		
		mButtonEnable = CUGUIAssetManager.LoadAtlas_General("N_BTT_yellow_a");
		mButtonDisable = CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a");
	}
	
	public override void OnEnter ()
	{
		ParentPanel.SetActive(true);
		mDim.OnButtonClick.AddListener(OnClickClose);
		mExit.OnButtonClick.AddListener(OnClickClose);
		mConfirm.OnButtonClick.AddListener(OnClickConfirm);
		
		_LoadInfo();
	}
	
	public override void OnExit ()
	{
		mDim.OnButtonClick.RemoveAllListeners();
		mExit.OnButtonClick.RemoveAllListeners();
		mConfirm.OnButtonClick.RemoveAllListeners();
	}

	/// <summary>
	/// The button state is recomputed on every update rather than on edit events, so it follows the
	/// text as it is typed.
	/// </summary>
	public override void OnUpdateUGUI (float dt)
	{
		if (mInput.text == string.Empty || mInput.text == JUserProfile.Instance.Guild.Notice)
		{
			mConfirm.SetImage(mButtonDisable);
			mConfirm.SetEnable(false);
		}
		else
		{
			mConfirm.SetImage(mButtonEnable);
			mConfirm.SetEnable(true);
		}
	}
	
	public void OnClickClose(PointerEventData arg0)
	{
		State = CUGUIManager.UGUIState.OnExit;
	}
	
	public void OnClickConfirm(PointerEventData arg0)
	{
		_OnGuildChangeNotice();
	}
	
	private void _OnGuildChangeNotice()
	{
		// Opens the loading popup only if it is not already showing.
		if (!CUGUIManager.Instance.IsShowLoading())
		{
			CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
		}
		
		JServerManager.Instance.GuildManager.UpdateNoticeGuild(mInput.text, _OnGuildChangeNoticeComplete);
	}

	private void _OnGuildChangeNoticeComplete(JResponse response)
	{
		CUGUIManager.Instance.HideLoading();
		// Reloads the input from the profile's notice once the reply arrives.
		_LoadInfo();

		CGuildPanel panel = (CGuildPanel)CUGUIManager.Instance.GetPanel("GuildPanel");
		// The lobby refresh and the close happen only when the guild panel is found; otherwise the
		// popup stays open.
		if (panel != null)
		{
			panel.LobbyPanel.RedreshNotice();
			OnClickClose(null);
		}
	}
	
	private void _LoadInfo()
	{
		mInput.text = JUserProfile.Instance.Guild.Notice;
	}
}
