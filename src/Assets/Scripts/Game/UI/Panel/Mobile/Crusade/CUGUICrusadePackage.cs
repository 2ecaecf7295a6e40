/*
 * Shows one crusade package card with its background, name, time window, reward avatars and a
 * button per level. Init looks up child references, each only when not yet found. SetInfo takes a
 * pooled level button for each level info and places it under the Levels grid. Refresh fills the
 * texts and images and refreshes every level button, and SetEnable dims the card and wires the
 * click handlers. Refresh and SetEnable index mListLevel by the package's level count, so they
 * expect SetInfo to have run with the same package. A level click stores the level ID and opens
 * the crusade map panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class CUGUICrusadePackage : MonoBehaviour
{
    private JCrusadePackageInfo mPackInfo;
    private CUGUIGridLayoutGroup mGroupLevel;
    private GameObject mDim;
    private UnityEngine.UI.Text mName;
    private UnityEngine.UI.Text mHour;
    private UnityEngine.UI.Text mDate;
    private UnityEngine.UI.Image mBG;
    private List<UnityEngine.UI.Image> mListRewardAvatar = new List<UnityEngine.UI.Image>();
    private List<CUGUICrusadeLevel> mListLevel = new List<CUGUICrusadeLevel>();
    private CUGUIButton mHint;
    private Animator mAnimator;
    private bool mIsEnable;

    public JCrusadePackageInfo Info
    {
        get { return mPackInfo; }
    }

    public bool IsEnable
    {
        get { return mIsEnable; }
    }

    private void OnClickHint(PointerEventData arg0)
    {
        CCrusadeHintPopup popup = (CCrusadeHintPopup)CUGUIManager.Instance.ShowPopup("CrusadeHintPopup", string.Empty);
        popup.SetPack(mPackInfo._Pack);
    }

    /// <summary>
    /// The level button is a child of the CUGUICrusadeLevel object, so the component is read from
    /// the pressed object's parent. The level requirement is checked again here, and the warning
    /// text is formatted with the required level of GetLevelInfo(1).
    /// </summary>
    private void OnClickFight(PointerEventData arg0)
    {
        CUGUICrusadeLevel caller = arg0.pointerPress.transform.parent.gameObject.GetComponent<CUGUICrusadeLevel>();
        if (caller != null && caller.Info != null && mPackInfo != null)
        {
            if (JUserProfile.Instance.Level < caller.Info.RequiredLevel)
            {
                CDialog1ButtonPopup popup = (CDialog1ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog1ButtonPopup", string.Empty);
                popup.SetContent(CLanguageManager.LoadKey("_main_titleActionNotEnoughLevel"), string.Format(CLanguageManager.LoadKey("_main_contentActionNotEnoughLevel"), mPackInfo.GetLevelInfo(1).RequiredLevel), CLanguageManager.LoadKey("_main_btnClose"));
            }
            else
            {
                CUserCache.SetCrusadeCurrentLevelID(caller.Info._LevelID);
                CUGUIManager.Instance.ShowPanelOfScene("CrusadeMapPanel", true);
            }
        }
    }

    public void Init(Animator animator = null)
    {
        if (null == mAnimator)
        {
            if (animator != null)
            {
                mAnimator = animator;
            }
            else
            {
                mAnimator = gameObject.GetComponent<Animator>();
            }
        }
        if (null == mBG)
        {
            mBG = CGameUtility.FindObjectChild(gameObject, "BG").GetComponent<UnityEngine.UI.Image>();
        }
        if (null == mDim)
        {
            mDim = CGameUtility.FindObjectChild(gameObject, "Dim");
        }
        if (null == mName || null == mDate || null == mHour)
        {
            mName = CGameUtility.FindObjectChild(gameObject, "Name").GetComponent<UnityEngine.UI.Text>();
            mHour = CGameUtility.FindObjectChild(gameObject, "Hour").GetComponent<UnityEngine.UI.Text>();
            mDate = CGameUtility.FindObjectChild(gameObject, "Date").GetComponent<UnityEngine.UI.Text>();
        }
        if (null == mHint)
        {
            mHint = CGameUtility.FindObjectChild(gameObject, "Hint").GetComponent<CUGUIButton>();
        }
        // Reward slots are the children of Rewards, collected once in child order.
        if (null == mListRewardAvatar || mListRewardAvatar.Count == 0)
        {
            GameObject parent = CGameUtility.FindObjectChild(gameObject, "Rewards");
            mListRewardAvatar.Clear();
            for (int i = 0; i < parent.transform.childCount; i++)
            {
                mListRewardAvatar.Add(parent.transform.GetChild(i).GetComponent<UnityEngine.UI.Image>());
            }
        }
    }

    public void SetInfo(JCrusadePackageInfo packInfo)
    {
        mPackInfo = packInfo;
        if (mPackInfo != null)
        {
            // New level buttons are appended under the grid, one per level info, in the package's
            // order.
            mListLevel.Clear();
            if (null == mGroupLevel)
            {
                mGroupLevel = CGameUtility.FindObjectChild(gameObject, "Levels").GetComponent<CUGUIGridLayoutGroup>();
            }
            int len = mPackInfo.ListLevelInfo.Count;
            for (int i = 0; i < len; i++)
            {
                GameObject obj = CPoolerManager.Instance.UseUGUI("CrusadeLevelButton");
                obj.transform.SetParent(mGroupLevel.transform, false);
                mListLevel.Add(obj.GetComponent<CUGUICrusadeLevel>());

                mListLevel[i].Init();
                mListLevel[i].SetInfo(mPackInfo.ListLevelInfo[i]);
            }
        }
    }

    public void Refresh()
    {
        if (mPackInfo != null)
        {
            // Refresh starts with the time texts showing and the name hidden; Flash swaps between
            // the two.
            mName.gameObject.SetActive(false);
            mHour.gameObject.SetActive(true);
            mDate.gameObject.SetActive(true);

            mBG.sprite = CUGUIAssetManager.LoadAvatar(mPackInfo.BG);
            mName.text = CLanguageManager.LoadKey(mPackInfo.Name);

            mHour.text = string.Empty;
            mDate.text = string.Empty;
            // The time texts stay blank unless the package has an available time and the server
            // config has at least one range for it. The hour text uses the package's first range,
            // and the date text depends on the mode of the server's first range.
            if (mPackInfo.AvailableTime != null)
            {
                JServerConfig.CrusadePackage serverPackInfo = JServerConfig.Instance.GetCrusadePackage(mPackInfo._Pack);
                if (serverPackInfo != null && serverPackInfo.ListTimeRange.Count > 0)
                {
                    string str = mPackInfo.AvailableTime.ListTimeRange[0].UTCFrom.ToShortTimeString();
                    string str2 = mPackInfo.AvailableTime.ListTimeRange[0].UTCTo.ToShortTimeString();
                    mHour.text = "[" + str + " - " + str2 + "]";

                    if (serverPackInfo.ListTimeRange[0].Mode == EServerTimeConfigMode.Daily)
                    {
                        // Daily mode shows both ends as hour, minutes, day and month; other modes
                        // show the localized Time key instead.
                        str = serverPackInfo.ListTimeRange[0].UTCFrom.ToString("h:mm dd/MM");
                        str2 = serverPackInfo.ListTimeRange[0].UTCTo.ToString("h:mm dd/MM");
                        mDate.text = str + " - " + str2;
                    }
                    else
                    {
                        mDate.text = CLanguageManager.LoadKey(mPackInfo.Time);
                    }
                }
            }

            int len = mPackInfo.ListLevelInfo.Count;
            for (int i = 0; i < len; i++)
            {
                mListLevel[i].Refresh();
            }

            // Slots beyond the package's reward count are hidden, and rewards beyond the number of
            // slots are not shown.
            len = mListRewardAvatar.Count;
            for (int i = 0; i < len; i++)
            {
                if (i < mPackInfo.ListRewardAvatar.Count)
                {
                    mListRewardAvatar[i].sprite = CUGUIAssetManager.LoadAvatar(mPackInfo.ListRewardAvatar[i]);
                    mListRewardAvatar[i].gameObject.SetActive(true);
                }
                else
                {
                    mListRewardAvatar[i].gameObject.SetActive(false);
                }
            }

            // The glow plays when the player's current level ID divided by 100 equals the package
            // number; for example, level 305 gives 3 under integer division.
            SetEffect(mPackInfo._Pack == JUserProfile.Instance.Crusade.CurrentLevelID / 100);
        }
    }

    public void SetEnable(bool isEnable)
    {
        mIsEnable = isEnable;
        // The dim overlay shows while the card is disabled; the hint button is rebound either way.
        mDim.SetActive(!mIsEnable);
        mGroupLevel.enabled = true;

        mHint.OnButtonClick.RemoveAllListeners();
        mHint.OnButtonClick.AddListener(OnClickHint);

        // Fight handlers are cleared and re-added only when the card is enabled, and only on
        // levels the player's level meets; on a disabled card, existing level handlers are left as
        // they were.
        if (mIsEnable)
        {
            int len = mPackInfo.ListLevelInfo.Count;
            for (int i = 0; i < len; i++)
            {
                mListLevel[i].Button.OnButtonClick.RemoveAllListeners();
                if (JUserProfile.Instance.Level >= mListLevel[i].Info.RequiredLevel)
                {
                    mListLevel[i].Button.OnButtonClick.AddListener(OnClickFight);
                }
            }
        }
    }

    public void SetEffect(bool isActive)
    {
        // Looks up the animator here as well, so SetEffect works before Init; with no Animator,
        // nothing happens.
        if (null == mAnimator)
        {
            mAnimator = gameObject.GetComponent<Animator>();
        }
        if (mAnimator != null)
        {
            mAnimator.SetBool("Active", isActive);
        }
    }

    public void Flash()
    {
        if (mName.gameObject.activeSelf)
        {
            mName.gameObject.SetActive(false);
            mHour.gameObject.SetActive(true);
            mDate.gameObject.SetActive(true);
        }
        else
        {
            mName.gameObject.SetActive(true);
            mHour.gameObject.SetActive(false);
            mDate.gameObject.SetActive(false);
        }
    }
}
