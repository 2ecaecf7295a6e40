/*
 * Drives the options popup: a quality slider, toggles for music, sound effects and power saving, a
 * language switch and a version label. OnInit finds or instantiates the 'PopupOption' prefab and
 * caches its controls. OnEnter wires the listeners and syncs every control from stored settings,
 * and OnExit removes them all again, so each entry registers each handler once. Closing plays a
 * disappear animation and sets the state to OnExit, and OnInvisible reports true only once that
 * animation has finished. Each toggle stores 0 or 1 in CUserCache and redraws its on/off images
 * from that value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using MOBA;

public class COptionPopup : CUGUIBase
{
    CUGUIButton close;
    Slider qualityControl;
    Text qualityText;
    Text versionText;
    CUGUIButton musicOnOff, sfxOnOff, powerSaving;
    GameObject musicImageOn, musicImageOff;
    GameObject sfxImageOnOn, sfxImageOnOff;
    GameObject psImageOn, psImageOff;
    public CUGUIButton nextLanguage, previousLanguage;
    Animator anim;

    bool updateLayout = false;

    public COptionPopup(int id, string name, CUGUIManager.UGUIState state)
        : base(id, name, state)
    {
    }
    
    /// <summary>
    /// If the panel is not already under PopupPanel it is created from the prefab and searched for
    /// again; every later lookup assumes those named children exist.
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupOption");
        if (ParentPanel == null)
        {
            OnCreate("PopupOption");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupOption");
        }

        close = CGameUtility.FindObject(ParentPanel, "Exit").GetComponent<CUGUIButton>();
        qualityControl = CGameUtility.FindObject(ParentPanel, "QualityControl").GetComponent<Slider>();
        qualityText = CGameUtility.FindObject(ParentPanel, "QualityText").GetComponent<Text>();

        musicOnOff = CGameUtility.FindObject(ParentPanel, "Music_Button").GetComponent<CUGUIButton>();
        musicImageOn = CGameUtility.FindObject(musicOnOff.gameObject, "Enable");
        musicImageOff = CGameUtility.FindObject(musicOnOff.gameObject, "Disable");

        sfxOnOff = CGameUtility.FindObject(ParentPanel, "SoundFx_Button").GetComponent<CUGUIButton>();
        sfxImageOnOn = CGameUtility.FindObject(sfxOnOff.gameObject, "Enable");
        sfxImageOnOff = CGameUtility.FindObject(sfxOnOff.gameObject, "Disable");

        powerSaving = CGameUtility.FindObject(ParentPanel, "PowerSaving_Button").GetComponent<CUGUIButton>();
        psImageOn = CGameUtility.FindObject(powerSaving.gameObject, "Enable");
        psImageOff = CGameUtility.FindObject(powerSaving.gameObject, "Disable");

        versionText = CGameUtility.FindObject(ParentPanel, "Version").GetComponent<Text>();

        nextLanguage = CGameUtility.FindObject(ParentPanel, "R").GetComponent<CUGUIButton>();
        previousLanguage = CGameUtility.FindObject(ParentPanel, "L").GetComponent<CUGUIButton>();

        anim = ParentPanel.GetComponent<Animator>();
    }
    public override void OnEnter()
    {
        ParentPanel.SetActive(true);

        nextLanguage.OnButtonClick.AddListener(OnClickNextLanguage);
        previousLanguage.OnButtonClick.AddListener(OnClickPreviousLanguage);

        close.OnButtonClick.AddListener(OnClickClose);

        // The listener is added before the value is set. When the stored quality differs from the
        // slider's current value, the change runs OnChangeValue, which stores that same quality
        // back.
        qualityControl.onValueChanged.AddListener(OnChangeValue);
        qualityControl.value = JAutoQualitySetting.GetInstance().getQuality();
        // The label key is built from the quality number, e.g. quality 2 gives
        // '_main_txtQuality2'.
        qualityText.text = CLanguageManager.LoadKey("_main_txtQuality" + JAutoQualitySetting.GetInstance().getQuality());

        versionText.text = CDlcUtility.GetConfigID();

        musicOnOff.OnButtonClick.AddListener(TurnOnOffMusic);
        sfxOnOff.OnButtonClick.AddListener(TurnOnOffSFX);
        powerSaving.OnButtonClick.AddListener(TurnOnPowerSaving);

        UpdateSoundButtonDisplay();
        UpdatePowerSavingButtonDisplay();

        anim.Play("FXPopupOption_Appear");
    }

    /// <summary>
    /// Previous and next behave the same: each switches EN to VI and any other language to EN, then
    /// refreshes localized text.
    /// </summary>
    void OnClickPreviousLanguage(PointerEventData arg0)
    {
        if (CLanguageManager.defaultLanguage == ELanguage.EN)
        {
            CLanguageManager.LoadLanguage(ELanguage.VI);
            CLanguageManager.RefreshLocalize();
        }
        else
        {
            CLanguageManager.LoadLanguage(ELanguage.EN);
            CLanguageManager.RefreshLocalize();
        }
        // The quality label is rebuilt here because its text comes from a key lookup in the newly
        // loaded language.
        qualityText.text = CLanguageManager.LoadKey("_main_txtQuality" + JAutoQualitySetting.GetInstance().getQuality());
    }

    void OnClickNextLanguage(PointerEventData arg0)
    {
        if (CLanguageManager.defaultLanguage == ELanguage.EN)
        {
            CLanguageManager.LoadLanguage(ELanguage.VI);
            CLanguageManager.RefreshLocalize();
        }
        else
        {
            CLanguageManager.LoadLanguage(ELanguage.EN);
            CLanguageManager.RefreshLocalize();
        }
        qualityText.text = CLanguageManager.LoadKey("_main_txtQuality" + JAutoQualitySetting.GetInstance().getQuality());
    }

    /// <summary>
    /// A stored value of 1 means muted and shows the 'Disable' child; any other value shows
    /// 'Enable'.
    /// </summary>
    void UpdateSoundButtonDisplay()
    {
        int i = CUserCache.GetMuteMusic();
        if (i == 1)
        {
            musicImageOff.SetActive(true);
            musicImageOn.SetActive(false);
        }
        else
        {
            musicImageOff.SetActive(false);
            musicImageOn.SetActive(true);
        }

        i = CUserCache.GetMuteSound();

        if (i == 1)
        {
            sfxImageOnOff.SetActive(true);
            sfxImageOnOn.SetActive(false);
        }
        else
        {
            sfxImageOnOff.SetActive(false);
            sfxImageOnOn.SetActive(true);
        }
    }

    /// <summary>
    /// Same rule for power saving: 1 shows the 'Disable' child, anything else shows 'Enable'.
    /// </summary>
    void UpdatePowerSavingButtonDisplay()
    {
        int i = CUserCache.GetPowerSaving();
        if (i == 1)
        {
            psImageOff.SetActive(true);
            psImageOn.SetActive(false);
        }
        else
        {
            psImageOff.SetActive(false);
            psImageOn.SetActive(true);
        }
    }

    public override bool OnVisible()
    {
        return true;
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        // Escape closes the popup except during the tutorial; passing null is fine because the
        // close handler ignores its argument.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if(!JUserProfile.Instance.IsTutorial())
                OnClickClose(null);
        }
    }

    public override void OnExit()
    {
        // Clears every handler added in OnEnter so the next entry does not register them twice.
        nextLanguage.OnButtonClick.RemoveAllListeners();
        previousLanguage.OnButtonClick.RemoveAllListeners();

        close.OnButtonClick.RemoveAllListeners();

        qualityControl.onValueChanged.RemoveAllListeners();

        musicOnOff.OnButtonClick.RemoveAllListeners();
        sfxOnOff.OnButtonClick.RemoveAllListeners();
        powerSaving.OnButtonClick.RemoveAllListeners();
    }

    public override bool OnInvisible()
    {
        // Keeps the popup visible until the disappear animation started by OnClickClose has played
        // out.
        if (CGameUtility.CheckAnimationDone(anim, "FXPopupOption_Disappear"))
        {
            return true;
        }
        return false;
    }

    void OnChangeValue(float arg0)
    {
        // The slider reports a float; the cast truncates it, so 2.0 stores quality 2.
        JAutoQualitySetting.GetInstance().setQuality((int)arg0);
        qualityText.text = CLanguageManager.LoadKey("_main_txtQuality" + JAutoQualitySetting.GetInstance().getQuality());
    }

    void OnClickClose(PointerEventData arg0)
    {
        anim.Play("FXPopupOption_Disappear");
        State = CUGUIManager.UGUIState.OnExit;
    }

    void TurnOnOffMusic(PointerEventData arg0)
    {
        int i = CUserCache.GetMuteMusic();
        // Flips the stored flag: 0 becomes 1 and 1 becomes 0.
        i = (i + 1) % 2;
        CUserCache.SetMuteMusic(i);

        UpdateSoundButtonDisplay();
    }

    void TurnOnOffSFX(PointerEventData arg0)
    {
        int i = CUserCache.GetMuteSound();
        i = (i + 1) % 2;
        CUserCache.SetMuteSound(i);

        UpdateSoundButtonDisplay();
    }

    void TurnOnPowerSaving(PointerEventData arg0)
    {
        int i = CUserCache.GetPowerSaving();
        i = (i + 1) % 2;
        CUserCache.SetPowerSaving(i);

        UpdatePowerSavingButtonDisplay();

        // The target frame rate is recomputed right after the flag is saved so the new setting
        // takes effect.
        JAutoQualitySetting.GetInstance().updateTargetFPS();
    }
}
