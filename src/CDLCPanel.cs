using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using JCore;
using JClientV2;
using MOBA;

public class CDLCPanel : CUGUIBase
{
    #region Member
    private Text                            mDlcStatus;
    private System.Text.StringBuilder       mStringBuilder = new System.Text.StringBuilder();
    private Slider                          mSlider;
    private Dictionary< string, float >     mProgression = new Dictionary<string, float>();
    #endregion

    #region MonoBehaviour functions

    public CDLCPanel( int id, string name, CUGUIManager.UGUIState state, string prefabName )
        : base( id, name, state, prefabName )
    {
    }

    public override void OnInit()
    {
        ParentPanel             = CGameUtility.FindObject( GameObject.Find( "Canvas" ), PrefabName );
        mDlcStatus              = CGameUtility.FindObject( ParentPanel, "txtLoading" ).GetComponent<Text>();
        mSlider                 = CGameUtility.FindObject( ParentPanel, "DownloadDLC" ).GetComponent<Slider>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive( true );

        _Start();
    }

    private void _Reset()
    {
        JServerManager.Instance.DLCManager.OnDLCCheckComplete -= DLCManager_OnDLCCheckComplete;
        JServerManager.Instance.DLCManager.OnDLCDownloadError -= DLCManager_OnDLCDownloadError;

    }

    private void _Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        JServerManager.Instance.DLCManager.OnDLCCheckComplete += DLCManager_OnDLCCheckComplete;
        JServerManager.Instance.DLCManager.OnDLCDownloadError += DLCManager_OnDLCDownloadError;

        JServerManager.Instance.DLCManager.LoadDirectoryFile(JServerManager.BUILD_DLC_ENTRY);

        JServerManager.Instance.DLCManager.OnDLCProgression += DLCManager_OnDLCProgression;
    }

    void DLCManager_OnDLCProgression( string name, float progress )
    {
        mProgression[ name ] = progress;
    }

    private void DLCManager_OnDLCDownloadError( string obj )
    {
        CDialog1ButtonPopup c = (CDialog1ButtonPopup) _ShowErrorPopup( "DLC Download Error" );
        c.SetAction( errorPopup_OnOKButton );
    }

    void errorPopup_OnOKButton()
    {
        _Reset();
        _Start();
    }

    void DLCManager_OnDLCCheckComplete()
    {
        JServerManager.Instance.JServerStarting( JServerManager.Instance.DLCManager.JServerProtocol, JServerManager.Instance.DLCManager.JServerAddress, JServerManager.Instance.DLCManager.JserverPush );

        GoToLoginPanel();
    }

    private static void GoToLoginPanel()
    {
        AutoAdjustGraphics( SystemInfo.deviceModel );

#if UNITY_EDITOR || UNITY_IOS || UNITY_ANDROID
        CUGUIManager.Instance.ShowPanelOfScene( "LoginPanel", true );
#else
        CUGUIManager.Instance.ShowPanelOfScene( "LoginPanel", true );
#endif
    }

    public override bool OnInvisible()
    {
        _Reset();

        return true;
    }

    public override void OnUpdateUGUI( float deltaTime )
    {
        base.OnUpdateUGUI( deltaTime );

        mStringBuilder.Length = 0;

        float   progressTotal   = mProgression.Count;
        float   progressSummat  = 0;

        foreach ( KeyValuePair< string, float > i in mProgression )
        {
            progressSummat += i.Value;
        }

        float   downloadProgress = progressTotal > 0 ? progressSummat / progressTotal : 0f;

        mStringBuilder.AppendFormat( "{0:0.00}%", downloadProgress * 100f );

        mDlcStatus.text = mStringBuilder.ToString();
        mSlider.value   = downloadProgress;

        if( Input.GetKeyDown( KeyCode.Escape ) && !JUserProfile.Instance.IsTutorial() )
        {
            Application.Quit();
        }
    }

    private static CUGUIBase _ShowErrorPopup( string msg )
    {
        return CUGUIManager.Instance.ShowPopup( "Dialog1ButtonPopup", msg );
    }

    #endregion

    public override void OnDestroy()
    {
        base.OnDestroy();

        mDlcStatus              = null;
    }

    #region Private funcs

    private static void AutoAdjustGraphics( string model )
    {
        try
        {
            // Don't run this func again if you already run it once
            string result = CUserCache.GetCustomData("AutoAdjustGFX", string.Empty);

            if (result != string.Empty)
            {
                return;
            }

            CUserCache.SetCustomData("AutoAdjustGFX", "1");

            string  s   = CDlcUtility.GetConfig("Configs/Database/AutoQualitySetting");
            List<object> l = JCore.MiniJSON.Json.Deserialize(s) as List<object>;

            for (int i = 0; i < l.Count; ++i)
            {
                Dictionary<string, object> d = l[i] as Dictionary<string, object>;
                string deviceModel  = d["_ID"].ToString();

                if (deviceModel == model)
                {
                    string  quality = d["Quality"].ToString();
                    string  low     = d["LowMem"].ToString();

                    Debug.Log("[AutoGFX] " + model + " : " + quality + " : " + low);

                    int     q       = int.Parse( quality );

                    JAutoQualitySetting.GetInstance().isLowMemDevice = ( low == "1" );
                    JAutoQualitySetting.GetInstance().UpdateScreenResolution();
                    JAutoQualitySetting.GetInstance().setQuality( int.Parse( quality ) );

                    CUserCache.SetGraphicQuality( q );
                }
            }
        }
        catch( Exception )
        {
        }
    }
    #endregion
}
