/*
 * Lets the guild be renamed and its minimum level and approval settings be edited. The draft
 * values are kept in mCurLevel and mIsApproval. SetActive(true) does the one-time lookups through
 * OnInit, then OnVisible wires the buttons and Refresh copies the saved guild values into the
 * drafts. Editing one setting resets the other draft to its saved value, so each save sends one
 * edited value and one saved value to the guild manager. A successful save calls Refresh, which
 * reloads both drafts and disables both save buttons.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CGuildSettingPanel
{
    private CGuildPanel mParentPanel;
    private GameObject mRoot;

    private Text mName;
    private Text mLevel;
    private Text mApproval;

    private CUGUIButton mLeftLevel;
    private CUGUIButton mRightLevel;
    private CUGUIButton mLeftApproval;
    private CUGUIButton mRightApproval;

    private CUGUIButton mChangeName;
    private CUGUIButton mSaveLevel;
    private CUGUIButton mSaveApproval;

    private Sprite mButtonEnable;
    private Sprite mButtonDisable;

    /// <summary>
    /// These drafts differ from the profile's saved values only while the matching save button is
    /// enabled.
    /// </summary>
    private bool mIsApproval;
    private int mCurLevel;
    /// <summary>
    /// True until OnInit has done its lookups, so repeated SetActive(true) calls find the objects
    /// only once.
    /// </summary>
    private bool mIsInit = true;

    public CGuildSettingPanel(CGuildPanel parentPanel, GameObject root)
    {
        mParentPanel = parentPanel;
        mRoot = root;
    }

    public void OnInit()
    {
        if (mIsInit)
        {
            GameObject info = CGameUtility.FindObjectChild(mRoot, "Info");

            GameObject name = CGameUtility.FindObjectChild(info, "Name");
            mName = CGameUtility.FindObject(name, "Text").GetComponent<Text>();
            mChangeName = CGameUtility.FindObjectChild(name, "Change").GetComponent<CUGUIButton>();

            GameObject level = CGameUtility.FindObjectChild(info, "MinimumLevel");
            mLevel = CGameUtility.FindObjectChild(level, "Text").GetComponent<Text>();
            mLeftLevel = CGameUtility.FindObjectChild(level, "Left").GetComponent<CUGUIButton>();
            mRightLevel = CGameUtility.FindObjectChild(level, "Right").GetComponent<CUGUIButton>();
            mSaveLevel = CGameUtility.FindObjectChild(level, "Save").GetComponent<CUGUIButton>();

            GameObject approval = CGameUtility.FindObjectChild(info, "Approval");
            mApproval = CGameUtility.FindObjectChild(approval, "Text").GetComponent<Text>();
            mLeftApproval = CGameUtility.FindObjectChild(approval, "Left").GetComponent<CUGUIButton>();
            mRightApproval = CGameUtility.FindObjectChild(approval, "Right").GetComponent<CUGUIButton>();
            mSaveApproval = CGameUtility.FindObjectChild(approval, "Save").GetComponent<CUGUIButton>();

            mButtonEnable = CUGUIAssetManager.LoadAtlas_General("N_BTT_blue_a");
            mButtonDisable = CUGUIAssetManager.LoadAtlas_General("N_BTT_grey_a");
            mIsInit = false;
        }
    }

    public void OnVisible()
    {
        // These top-bar flags differ from the ones CGuildPanel sets in the seventh and eleventh
        // positions; OnInvisible restores the CGuildPanel set.
        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, false, true, false, false, true, false, false, false);

        mLeftLevel.OnButtonClick.AddListener(OnClickDecreaseLevel);
        mRightLevel.OnButtonClick.AddListener(OnClickIncreaseLevel);
        // Both arrows toggle approval, since it has only two states.
        mLeftApproval.OnButtonClick.AddListener(OnClickChangeApproval);
        mRightApproval.OnButtonClick.AddListener(OnClickChangeApproval);

        mChangeName.OnButtonClick.AddListener(OnClickChangeName);
        mSaveLevel.OnButtonClick.AddListener(OnClickSaveLevel);
        mSaveApproval.OnButtonClick.AddListener(OnClickSaveApproval);

        // Refresh runs on every show, so any drafts left unsaved when the tab was hidden are
        // discarded.
        Refresh();
    }

    public void OnInvisible()
    {
        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, false, false, false, false, true, true, false, false);

        mLeftLevel.OnButtonClick.RemoveAllListeners();
        mRightLevel.OnButtonClick.RemoveAllListeners();
        mLeftApproval.OnButtonClick.RemoveAllListeners();
        mRightApproval.OnButtonClick.RemoveAllListeners();

        mChangeName.OnButtonClick.RemoveAllListeners();
        mSaveLevel.OnButtonClick.RemoveAllListeners();
        mSaveApproval.OnButtonClick.RemoveAllListeners();
    }

    private void OnClickChangeName(PointerEventData arg0)
    {
        CUGUIManager.Instance.ShowPopup("GuildNamePopup", string.Empty);
    }

    private void OnClickSaveLevel(PointerEventData arg0)
    {
        _OnGuildChangeSetting(mCurLevel, JUserProfile.Instance.Guild.IsApproval);
    }

    private void OnClickSaveApproval(PointerEventData arg0)
    {
        _OnGuildChangeSetting(JUserProfile.Instance.Guild.RequiredLevel, mIsApproval);
    }

    private void OnClickDecreaseLevel(PointerEventData arg0)
    {
        // The level cannot go below 1. For example, with a saved level of 10, one click gives 9,
        // which differs, so Save Level is enabled and the approval draft snaps back to its saved
        // value with its save button disabled. A click back up to 10 disables Save Level again.
        if (mCurLevel > 1)
        {
            --mCurLevel;
            mLevel.text = mCurLevel.ToString();

            if (mCurLevel != JUserProfile.Instance.Guild.RequiredLevel)
            {
                mSaveLevel.SetImage(mButtonEnable);
                mSaveLevel.SetEnable(true);

                // Resetting the approval draft keeps only one setting edited at a time.
                mIsApproval = JUserProfile.Instance.Guild.IsApproval;
                
                mApproval.text = mIsApproval ? CLanguageManager.LoadKey("_main_btnOn") : CLanguageManager.LoadKey("_main_btnOff");

                mSaveApproval.SetImage(mButtonDisable);
                mSaveApproval.SetEnable(false);
            }
            else
            {
                mSaveLevel.SetImage(mButtonDisable);
                mSaveLevel.SetEnable(false);
            }
        }
    }

    private void OnClickIncreaseLevel(PointerEventData arg0)
    {
        // The upper bound is the account level limit from the general data.
        if (mCurLevel < CDataManager.Instance.GeneralInfo.Account.LimitLevel)
        {
            ++mCurLevel;
            mLevel.text = mCurLevel.ToString();

            if (mCurLevel != JUserProfile.Instance.Guild.RequiredLevel)
            {
                mSaveLevel.SetImage(mButtonEnable);
                mSaveLevel.SetEnable(true);

                mIsApproval = JUserProfile.Instance.Guild.IsApproval;

                mApproval.text = mIsApproval ? CLanguageManager.LoadKey("_main_btnOn") : CLanguageManager.LoadKey("_main_btnOff");

                mSaveApproval.SetImage(mButtonDisable);
                mSaveApproval.SetEnable(false);
            }
            else
            {
                mSaveLevel.SetImage(mButtonDisable);
                mSaveLevel.SetEnable(false);
            }
        }
    }

    private void OnClickChangeApproval(PointerEventData arg0)
    {
        // Each click flips the draft. A value that differs from the saved one enables Save
        // Approval and resets the level draft; flipping back to the saved value disables Save
        // Approval again.
        mIsApproval = !mIsApproval;
        mApproval.text = mIsApproval ? CLanguageManager.LoadKey("_main_btnOn") : CLanguageManager.LoadKey("_main_btnOff");

        if (mIsApproval != JUserProfile.Instance.Guild.IsApproval)
        {
            mSaveApproval.SetImage(mButtonEnable);
            mSaveApproval.SetEnable(true);

            mCurLevel = JUserProfile.Instance.Guild.RequiredLevel;
            mLevel.text = mCurLevel.ToString();

            mSaveLevel.SetImage(mButtonDisable);
            mSaveLevel.SetEnable(false);
        }
        else
        {
            mSaveApproval.SetImage(mButtonDisable);
            mSaveApproval.SetEnable(false);
        }
    }

    /// <summary>
    /// The loading popup is shown only if none is already up; the completion callback hides it
    /// either way.
    /// </summary>
    private void _OnGuildChangeSetting(int limitLv, bool isApprove)
    {
        if (!CUGUIManager.Instance.IsShowLoading())
        {
            CUGUIManager.Instance.ShowPopup("LoadingPopup", string.Empty);
        }
        JServerManager.Instance.GuildManager.UpdateSettingGuild(limitLv, isApprove, _OnGuildChangeSettingComplete);
    }

    private void _OnGuildChangeSettingComplete(JClientV2.JResponse response)
    {
        CUGUIManager.Instance.HideLoading();

        // Only an Error of 0 triggers Refresh. On failure or a null response, the drafts and the
        // enabled save button stay as they were.
        if (response != null && response.Error == 0)
        {
            Refresh();
        }
    }

    public void SetActive(bool isActive)
    {
        // OnInit does nothing after its first call.
        if (isActive)
        {
            OnInit();
            OnVisible();
        }
        else
        {
            // OnInvisible runs only if the root was active, so hiding an already hidden panel does
            // not reset the top bar.
            if (mRoot.activeSelf)
            {
                OnInvisible();
            }
        }

        mRoot.SetActive(isActive);
    }

    public bool IsActive()
    {
        return mRoot.activeSelf;
    }

    public void Refresh()
    {
        mCurLevel = JUserProfile.Instance.Guild.RequiredLevel;
        mIsApproval = JUserProfile.Instance.Guild.IsApproval;

        mName.text = JUserProfile.Instance.Guild.Name;
        mLevel.text = mCurLevel.ToString();
        mApproval.text = mIsApproval ? CLanguageManager.LoadKey("_main_btnOn") : CLanguageManager.LoadKey("_main_btnOff");

        mSaveLevel.SetImage(mButtonDisable);
        mSaveLevel.SetEnable(false);

        mSaveApproval.SetImage(mButtonDisable);
        mSaveApproval.SetEnable(false);
    }
}
