/*
 * Runs a two-step rename popup. The user types a name and presses Check, which asks the server
 * whether the name is available. If it is, the same button turns into Save, which sends the
 * rename. The Confirm button is rewired after each step: RemoveAllListeners and then a single
 * AddListener, so at most one handler is attached at a time. The first rename is free, and later
 * ones cost the configured diamond amount. After a successful save the account popup and HUD name
 * are refreshed and the popup closes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using JClientV2;

public class CChangeNamePopup : CUGUIBase
{
    private InputField mInput;
    private Text mFree;
    private Text mDiamond;
    private Text mButtonName;
    private CUGUIButton mDim;
    private CUGUIButton mExit;
    private CUGUIButton mConfirm;
    private Sprite mButtonEnable;
    private Sprite mButtonDisable;
    private bool mIsChecked;

    public CChangeNamePopup( int id, string name, CUGUIManager.UGUIState state ) : base( id, name, state, string.Empty )
    {
    }

    //--------------------------------------------------------------
    public override void OnInit()
    {
        base.OnInit();

        // The popup is created from its prefab only when no child named "PopupChangeName" exists
        // yet under PopupPanel.
        ParentPanel = CGameUtility.FindObjectChild( PopupPanel, "PopupChangeName" );
        if( ParentPanel == null )
        {
            OnCreate( "PopupChangeName" );
            ParentPanel = CGameUtility.FindObject( PopupPanel, "PopupChangeName" );
        }

        mDim = CGameUtility.FindObjectChild( ParentPanel, "Dim" ).GetComponent<CUGUIButton>();

        GameObject bg = CGameUtility.FindObjectChild( ParentPanel, "BG" );
        mInput = CGameUtility.FindObjectChild( bg, "Input" ).GetComponent<InputField>();
        mFree = CGameUtility.FindObjectChild( bg, "Free" ).GetComponent<Text>();
        mDiamond = CGameUtility.FindObjectChild( bg, "Diamond" ).GetComponent<Text>();
        mConfirm = CGameUtility.FindObjectChild( bg, "Confirm" ).GetComponent<CUGUIButton>();
        mButtonName = CGameUtility.FindObjectChild( mConfirm.gameObject, "Text" ).GetComponent<Text>();
        mExit = CGameUtility.FindObjectChild( bg, "Exit" ).GetComponent<CUGUIButton>();

        mButtonEnable = CUGUIAssetManager.LoadAtlas_General( "N_BTT_yellow_a" );
        mButtonDisable = CUGUIAssetManager.LoadAtlas_General( "N_BTT_grey_a" );
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive( true );

        mDim.OnButtonClick.AddListener( OnClickClose );
        mExit.OnButtonClick.AddListener( OnClickClose );
        // Confirm gets no click listener here. _LoadInfo leaves it disabled until OnEndEditName
        // sees an acceptable name.
        mInput.onEndEdit.AddListener( OnEndEditName );

        mIsChecked = false;
        _LoadInfo();
    }

    public override void OnExit()
    {
        mDim.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
        mConfirm.OnButtonClick.RemoveAllListeners();
        // Clears Confirm's listeners too, because the edit and check steps may have attached
        // OnClickCheck or OnClickSave.
        mInput.onEndEdit.RemoveAllListeners();
    }

    //--------------------------------------------------------------
    private void OnEndEditName( string text )
    {
        // An empty name, or one equal to JUserProfile.Instance.Guild.Name, leaves Confirm grey,
        // disabled and without a handler. Any other text turns it blue and wires it to
        // OnClickCheck.
        if( mInput.text == string.Empty || mInput.text == JUserProfile.Instance.Guild.Name )
        {
            mButtonName.text = CLanguageManager.LoadKey( "_main_btnCheck" );
            mConfirm.SetImage( CUGUIAssetManager.LoadAtlas_General( "N_BTT_grey_a" ) );
            mConfirm.SetEnable( false );
            mConfirm.OnButtonClick.RemoveAllListeners();
        }
        else
        {
            mButtonName.text = CLanguageManager.LoadKey( "_main_btnCheck" );
            mConfirm.SetImage( CUGUIAssetManager.LoadAtlas_General( "N_BTT_blue_a" ) );
            mConfirm.SetEnable( true );
            // Existing listeners are removed first, so a Save handler from an earlier check cannot
            // survive a new edit.
            mConfirm.OnButtonClick.RemoveAllListeners();
            mConfirm.OnButtonClick.AddListener( OnClickCheck );
        }
    }

    public void OnClickClose( PointerEventData arg0 )
    {
        CAccountPopup accountPopup = (CAccountPopup)CUGUIManager.Instance.GetPopup( "AccountPopup" );
        if( accountPopup != null )
        {
            accountPopup.Refresh();
        }

        // Setting State to OnExit is how the popup asks the UI manager to close it. The account
        // popup is refreshed first, so it shows any new name.
        State = CUGUIManager.UGUIState.OnExit;
    }

    public void OnClickCheck( PointerEventData arg0 )
    {
        // When CheckTextForbiden returns true, the name goes on to the server availability check.
        // Otherwise a dialog reports the name as forbidden and nothing is sent.
        if( CDataManager.Instance.CheckTextForbiden( mInput.text ) )
        {
            _OnAccountNameCheck();
        }
        else
        {
            CDialog0ButtonPopup pop = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop( "Dialog0ButtonPopup", string.Empty );
            pop.SetContent( CLanguageManager.LoadKey( "_main_txtAccountNameForbiden" ), false );
        }
    }

    public void OnClickSave( PointerEventData arg0 )
    {
        // Diamonds are checked only when CountRename is above 0, so the first rename skips the
        // check. For example, with CountRename 1, Diamond 40 and RenameDiamond 50, the
        // not-enough-money dialog appears and no request is sent.
        if( JUserProfile.Instance.Stats.Sum.CountRename > 0 && JUserProfile.Instance.Diamond < CDataManager.Instance.GeneralInfo.Account.RenameDiamond )
        {
            CDialog1ButtonPopup pop = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop( "Dialog1ButtonPopup", string.Empty );
            pop.SetContent( CLanguageManager.LoadKey( "_main_titleNotEnoughMoney" ), CLanguageManager.LoadKey( "_main_contentNotEnoughMoney" ), CLanguageManager.LoadKey( "_main_btnClose" ) );
            return;
        }

        _OnAccountRename();
    }

    //--------------------------------------------------------------
    private void _OnAccountNameCheck()
    {
        // A loading popup is shown only when one is not already visible. The completion callback
        // hides it.
        if( !CUGUIManager.Instance.IsShowLoading() )
        {
            CUGUIManager.Instance.ShowPopup( "LoadingPopup", string.Empty );
        }

        JOnlineAction aRequest = new JOnlineAction();
        aRequest.Action = EOnlineAction.CheckName;
        aRequest.Data["name"] = mInput.text;

        JAccount.Instance.AddOnlineAction( aRequest );
        // FlushAction sends the queued CheckName action and calls _OnAccountNameCheckComplete when
        // done. That callback reads JAccount.Instance.LastFlushActionResponse.
        JAccount.Instance.FlushAction( _OnAccountNameCheckComplete );
    }

    private void _OnAccountRename()
    {
        if( !CUGUIManager.Instance.IsShowLoading() )
        {
            CUGUIManager.Instance.ShowPopup( "LoadingPopup", string.Empty );
        }

        JOnlineAction aRequest = new JOnlineAction();
        aRequest.Action = EOnlineAction.SetName;
        aRequest.Data["name"] = mInput.text;

        JAccount.Instance.AddOnlineAction( aRequest );
        JAccount.Instance.FlushAction( _OnAccountRenameComplete );
    }

    private void _OnAccountNameCheckComplete( bool res )
    {
        CUGUIManager.Instance.HideLoading();

        // Availability defaults to false. Any error code, or a missing "profile", "m_Data" or
        // "result" level, is treated the same as a taken name.
        bool isAvailable = false;
        JResponse response = JAccount.Instance.LastFlushActionResponse;
        if( response != null && response.Error == 0 )
        {
            Dictionary<string, object> data = response.DecodeDataAsDic();
            if( data != null && data.ContainsKey( "profile" ) )
            {
                data = (Dictionary<string, object>)data["profile"];
                if( data != null && data.ContainsKey( "m_Data" ) )
                {
                    data = (Dictionary<string, object>)data["m_Data"];
                    if( data != null && data.ContainsKey( "result" ) )
                    {
                        // The "result" value is turned into a string and parsed with bool.Parse,
                        // so it has to read as "True" or "False" (case-insensitive).
                        isAvailable = bool.Parse( data["result"].ToString() );
                    }
                }
            }
        }

        if( !isAvailable )
        {
            CDialog0ButtonPopup pop = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopupOnTop( "Dialog0ButtonPopup", string.Empty );
            pop.SetContent( CLanguageManager.LoadKey( "_main_txtAccountNameExisted" ), false );

            mButtonName.text = CLanguageManager.LoadKey( "_main_btnCheck" );
            mConfirm.SetImage( CUGUIAssetManager.LoadAtlas_General( "N_BTT_grey_a" ) );
            mConfirm.SetEnable( false );
            mConfirm.OnButtonClick.RemoveAllListeners();
        }
        else
        {
            // An available name switches the same button to Save (yellow) and wires it to
            // OnClickSave instead of OnClickCheck.
            mButtonName.text = CLanguageManager.LoadKey( "_main_btnSave" );
            mConfirm.SetImage( CUGUIAssetManager.LoadAtlas_General( "N_BTT_yellow_a" ) );
            mConfirm.SetEnable( true );
            mConfirm.OnButtonClick.RemoveAllListeners();
            mConfirm.OnButtonClick.AddListener( OnClickSave );
        }
    }

    private void _OnAccountRenameComplete( bool res )
    {
        // Runs the same way whatever res is: it hides loading, refreshes the account popup and the
        // HUD name, then closes through OnClickClose.
        CUGUIManager.Instance.HideLoading();

        CAccountPopup accountPopup = (CAccountPopup)CUGUIManager.Instance.GetPopup( "AccountPopup" );
        if( accountPopup != null )
        {
            accountPopup.Refresh();
        }

        CHUDPanel hudPanel = (CHUDPanel)CUGUIManager.Instance.GetPanel( "HUDPanel" );
        if( hudPanel != null )
        {
            hudPanel.LoadName();
        }

        OnClickClose( null );
    }

    private void _LoadInfo()
    {
        // Prefills the input with CGameUtility.ConvertName of the current profile name.
        mInput.text = CGameUtility.ConvertName( JUserProfile.Instance.Name );

        // CountRename 0 shows the "Free" label. Otherwise the diamond cost from GeneralInfo is
        // shown.
        if( JUserProfile.Instance.Stats.Sum.CountRename == 0 )
        {
            mFree.gameObject.SetActive( true );
            mDiamond.gameObject.SetActive( false );
        }
        else
        {
            mFree.gameObject.SetActive( false );
            mDiamond.gameObject.SetActive( true );
            mDiamond.text = CDataManager.Instance.GeneralInfo.Account.RenameDiamond.ToString();
        }

        mButtonName.text = CLanguageManager.LoadKey( "_main_btnCheck" );
        mConfirm.SetImage( CUGUIAssetManager.LoadAtlas_General( "N_BTT_grey_a" ) );
        // Each opening starts with Confirm disabled and showing the Check label until the user
        // edits the name.
        mConfirm.SetEnable( false );
    }
}
