/*
 * Shows the account popup with the player's name, avatar, VIP, level, experience and hero level
 * cap, and routes its buttons to close, rename, avatar change, customer service and logout. OnInit
 * finds the panel under PopupPanel, creating it if absent, and caches its widgets; OnEnter
 * attaches listeners, fills the fields and plays the appear animation; OnExit detaches them and
 * plays the disappear animation, and OnInvisible reports done when that finishes. Each button
 * handler first hides a running tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using JClientV2;

public class CAccountPopup : CUGUIBase
{
    private Text mName;
    private Text mVIP;
	private Text mAccLv;
	private Text mAccExp;
	private Text mHeroLv;
    private Image mAvatar;
    private Animator mAnim;

    private CUGUIButton mDim;
    private CUGUIButton mExit;
    private CUGUIButton mChangeName;
    private CUGUIButton mChangeAvatar;
    private CUGUIButton mLogOut;
    private CUGUIButton mCustomerServices;

    public CAccountPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state, string.Empty)
    {
    }

    public override void OnInit()
    {
        base.OnInit();

        // Looks up an existing panel first so it is reused; OnCreate is only called when it is
        // missing.
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupAccount");
        if (ParentPanel == null)
        {
            OnCreate("PopupAccount");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupAccount");
        }

        mAnim = ParentPanel.GetComponent<Animator>();
        
        mDim = ParentPanel.FindObject("Dim").GetComponent<CUGUIButton>();

        var panel = ParentPanel.FindObjectChild("Panel");
        mName = panel.FindObjectChild("Name").FindObjectChild("Text").GetComponent<Text>();
        mAvatar = panel.FindObjectChild("Avatar").FindObjectChild("Avatar").GetComponent<Image>();
        mVIP = panel.FindObject("VIP").FindObject("Value").GetComponent<Text>();

        mChangeName = panel.FindObject("ChangeName").GetComponent<CUGUIButton>();
        mChangeAvatar = panel.FindObject("ChangeAvatar").GetComponent<CUGUIButton>();
        mLogOut = panel.FindObject("Logout").GetComponent<CUGUIButton>();
        mExit = panel.FindObject("Exit").GetComponent<CUGUIButton>();
        mCustomerServices = panel.FindObject("CustomerService").GetComponent<CUGUIButton>();
        
        var info = panel.FindObject("Info");
        mAccLv = info.FindObject("AccLv").FindObject("Value").GetComponent<Text>();
        mAccExp = info.FindObject("AccExp").FindObject("Value").GetComponent<Text>();
        mHeroLv = info.FindObject("HeroLv").FindObject("Value").GetComponent<Text>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);

        // Listeners are added on each enter and cleared in OnExit, so entering again does not
        // stack duplicate handlers.
        mDim.OnButtonClick.AddListener(OnClickClose);
        mExit.OnButtonClick.AddListener(OnClickClose);
        mChangeName.OnButtonClick.AddListener(OnClickChangeName);
        mChangeAvatar.OnButtonClick.AddListener(OnClickChangeAvatar);
        mCustomerServices.OnButtonClick.AddListener(OnClickCusomerServices);
        mLogOut.OnButtonClick.AddListener(OnClickLogOut);
        Refresh();
        mAnim.Play("FXPopupAcccountAppear");
    }

    /// <summary>
    /// Reports visible at once; the appear animation plays on its own.
    /// </summary>
    public override bool OnVisible()
    {
        return true;
    }
    
	public override void OnExit()
	{
		mDim.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
        mChangeName.OnButtonClick.RemoveAllListeners();
        mChangeAvatar.OnButtonClick.RemoveAllListeners();
        mCustomerServices.OnButtonClick.RemoveAllListeners();
        mLogOut.OnButtonClick.RemoveAllListeners();
        mAnim.Play("FXPopupAcccountDisappear");
	}

    public override bool OnInvisible()
    {
        // The popup stays on screen until the disappear animation has finished.
        return CGameUtility.CheckAnimationDone(mAnim, "FXPopupAcccountDisappear");
    }

    public override void OnUpdateUGUI(float dt)
    {
        // Escape closes the popup except during the tutorial, passing null since the handler
        // ignores the event.
        if (Input.GetKeyDown(KeyCode.Escape) && !JUserProfile.Instance.IsTutorial()) 
        {
            OnClickClose(null);
        }
    }

    private void OnClickClose(PointerEventData arg0)
    {
        if (JUserProfile.Instance.IsTutorial()) 
        {
            CTutorialManager.Instance.HideTutorial();
        }
        // Closing hides every popup, not only this one.
        CUGUIManager.Instance.HideAllPopup();
    }

    private void OnClickChangeName(PointerEventData arg0)
    {
        if (JUserProfile.Instance.IsTutorial()) 
        {
            CTutorialManager.Instance.HideTutorial();
        }
        CUGUIManager.Instance.ShowPopupOnTop("ChangeNamePopup", string.Empty);
    }

    private void OnClickCusomerServices(PointerEventData arg0){
        if (JUserProfile.Instance.IsTutorial()) 
        {
            CTutorialManager.Instance.HideTutorial();
        }
        var popup = (CCustomerServicesPopup)CUGUIManager.Instance.ShowPopupOnTop("AccountCustomerServices", string.Empty);
    }

    private void OnClickChangeAvatar(PointerEventData arg0)
    {
        if (JUserProfile.Instance.IsTutorial()) 
        {
            CTutorialManager.Instance.HideTutorial();
        }
        // SetType is called on the returned popup so it loads account avatars rather than guild
        // ones.
        var popup = (CChangeAvatarPopup)CUGUIManager.Instance.ShowPopupOnTop("ChangeAvatarPopup", string.Empty);
        popup.SetType(CChangeAvatarPopup.EType.Account);
    }

    private void OnClickLogOut(PointerEventData arg0)
    {
        if (JUserProfile.Instance.IsTutorial()) 
        {
            CTutorialManager.Instance.HideTutorial();
        }
        // The server logout, the manual-logout notice and the chat disconnect all run before the
        // scene panel switches to DLCPanel.
        JServerConnector.GetInstance().Logout();
        JServerManager.Instance.OnManualLogout();
        JServerManager.Instance.ChatManager.EndConnect();
        CUGUIManager.Instance.ShowPanelOfScene("DLCPanel", false);
    }

	/// <summary>
	/// Public so other popups can refresh this one, as the avatar popup does after a change is
	/// saved. Experience reads as current over required, for example 120/500.
	/// </summary>
	public void Refresh()
	{
        if (JUserProfile.Instance.IsTutorial()) 
        {
            CTutorialManager.Instance.LoadTutorialMenu(this);
        }
        mAvatar.sprite = JUserProfile.Instance.AvatarInfo.Image;
        mName.text = CGameUtility.ConvertName(JUserProfile.Instance.Name);
        mVIP.text = JUserProfile.Instance.VIP._VIP.ToString();
		mAccLv.text = JUserProfile.Instance.LevelInfo._Level.ToString();
		mAccExp.text = JUserProfile.Instance.Exp + "/" + JUserProfile.Instance.LevelInfo.RequiredExp;
		mHeroLv.text = JUserProfile.Instance.LevelInfo.LimitHeroLevel.ToString();
	}
}
