/*
 * Runs a pause popup that pauses 2D and 3D sound effects while it is open. OnInit finds the
 * "PopupPause" object under PopupPanel, creating it first if needed, and caches the buttons and
 * their on/off icons. OnEnter adds the click listeners, and OnInvisible removes them all, so each
 * opening starts with exactly one handler per button. Quit runs the first callback from SetAction.
 * Resume, Exit and Escape run the second callback and resume the effects. Both paths reset the
 * music volume and set State to OnExit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class CPausePopup : CUGUIBase
{
    #region Member
    private CUGUIButton mQuit;
    private CUGUIButton mSound;
    private CUGUIButton mMusic;
    private CUGUIButton mPlay;
    private CUGUIButton mExit;
    private GameObject musicImageOn;
    private GameObject musicImageOff;
    private GameObject sfxImageOnOn;
    private GameObject sfxImageOnOff;

    private Action mAction1;
    private Action mAction2;
    #endregion

    #region MonoBehaviour functions

    public CPausePopup( int id, string name, CUGUIManager.UGUIState state, string msg = "" ) : base( id, name, state )
    {

    }

    public override void OnInit()
    {
        base.OnInit();

        ParentPanel = CGameUtility.FindObject( PopupPanel, "PopupPause" );

        // The popup is made on demand. OnCreate builds it and the second lookup then finds the new
        // instance.
        if( ParentPanel == null )
        {
            OnCreate( "PopupPause" );

            ParentPanel = CGameUtility.FindObject( PopupPanel, "PopupPause" );
        }

        mQuit   = CGameUtility.FindObject( ParentPanel, "Quit" ).GetComponent<CUGUIButton>();
        mSound  = CGameUtility.FindObject( ParentPanel, "SoundFx_Button" ).GetComponent<CUGUIButton>();
        mMusic  = CGameUtility.FindObject( ParentPanel, "Music_Button" ).GetComponent<CUGUIButton>();
        mPlay   = CGameUtility.FindObject( ParentPanel, "Play" ).GetComponent<CUGUIButton>();
        mExit   = CGameUtility.FindObject( ParentPanel, "Exit" ).GetComponent<CUGUIButton>();

        // Each toggle button has "Enable" and "Disable" children. UpdateSoundButtonDisplay shows
        // exactly one of them.
        musicImageOn    = CGameUtility.FindObject(mMusic.gameObject, "Enable" ) as GameObject;
        musicImageOff   = CGameUtility.FindObject(mMusic.gameObject, "Disable" ) as GameObject;
        sfxImageOnOn    = CGameUtility.FindObject(mSound.gameObject, "Enable" ) as GameObject;
        sfxImageOnOff   = CGameUtility.FindObject(mSound.gameObject, "Disable" ) as GameObject;
    }

    public override void OnEnter()
    {
        // Effects are paused before the panel shows. Only OnClickResume resumes them, while the
        // Quit path leaves them paused.
        CAudioManager.Instance.PauseAllSFX2D();
        CAudioManager.Instance.PauseAllSFX3D();
        
        ParentPanel.SetActive( true );
        
        // Listeners are added on every entry. Without the RemoveAllListeners calls in OnInvisible,
        // a second opening would fire each handler twice.
        mQuit.OnButtonClick.AddListener( OnClickQuit );
        mPlay.OnButtonClick.AddListener( OnClickResume );
        mSound.OnButtonClick.AddListener( OnClickSound );
        mMusic.OnButtonClick.AddListener( OnClickMusic );
        mExit.OnButtonClick.AddListener( OnClickResume );

        UpdateSoundButtonDisplay();
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        if( Input.GetKeyDown( KeyCode.Escape ) && !JUserProfile.Instance.IsTutorial() )
        {
            // Escape acts like the Resume button and passes null event data, which OnClickResume
            // never reads. Escape is ignored during the tutorial.
            OnClickResume( null );
        }
    }

    public override bool OnInvisible()
    {
        mQuit.OnButtonClick.RemoveAllListeners();
        mPlay.OnButtonClick.RemoveAllListeners();
        mSound.OnButtonClick.RemoveAllListeners();
        mMusic.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();

        return true;
    }

    #endregion

    #region Private funcs

    private void OnClickQuit( PointerEventData arg0 )
    {
        if( mAction1 != null )
        {
            mAction1();
        }

        HidePopup();
    }

    private void OnClickSound( PointerEventData arg0 )
    {
        int mute = CUserCache.GetMuteSound();
        // Flips the stored flag between 0 and 1: 0 becomes 1 and 1 becomes 0.
        mute = ( mute + 1 ) % 2;
        CUserCache.SetMuteSound( mute );

        UpdateSoundButtonDisplay();
    }

    private void OnClickMusic( PointerEventData arg0 )
    {
        int mute = CUserCache.GetMuteMusic();
        mute = ( mute + 1 ) % 2;
        CUserCache.SetMuteMusic( mute );

        UpdateSoundButtonDisplay();
    }

    private void OnClickResume( PointerEventData arg0 )
    {
        if( mAction2 != null )
        {
            mAction2();
        }

        CAudioManager.Instance.ResumeAllSFX2D();
        CAudioManager.Instance.ResumeAllSFX3D();

        HidePopup();
    }

    #endregion

    #region Func

    public void SetAction( System.Action button_1, System.Action button_2 )
    {
        mAction1 = button_1;
        mAction2 = button_2;
    }

    /// <summary>
    /// Shared by every closing path. It restores 2D music volume to 1 and marks the popup as
    /// exiting through State rather than hiding ParentPanel directly.
    /// </summary>
    private void HidePopup()
    {
        CAudioManager.Instance.SetVolumeMusic2D( 1 );

        State = CUGUIManager.UGUIState.OnExit;
    }

    private void UpdateSoundButtonDisplay()
    {
        int mute = CUserCache.GetMuteMusic();

        // Only a stored value of 1 counts as muted. Any other value shows the "Enable" icon.
        if( mute == 1 )
        {
            musicImageOff.SetActive( true );
            musicImageOn.SetActive( false );
        }
        else
        {
            musicImageOff.SetActive( false );
            musicImageOn.SetActive( true );
        }

        mute = CUserCache.GetMuteSound();

        if( mute == 1 )
        {
            sfxImageOnOff.SetActive( true );
            sfxImageOnOn.SetActive( false );
        }
        else
        {
            sfxImageOnOff.SetActive( false );
            sfxImageOnOn.SetActive( true );
        }
    }

    #endregion
}
