/*
 * Shows the benefits of one VIP level at a time, starting at the player's current level. Left and
 * right buttons page between level 1 and the number of entries in ListVIPInfo. Refresh places a
 * single benefit row in the scroll view. Each time the level changes, ProcessVipInfo rewrites that
 * row's text, the level label, the arrow visibility and the requirement text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CVIPInfoPopup : CUGUIBase
{
    GameObject                  mVIPInfoPanel;
    CUGUIButton                 mConfirmBtn;
    GameObject                  mImgVIPInfoPanel;
    Text                        mImgVIPInfoDes;
    Text                        mRequirement;
    CUGUIScrollView             mScrollViewVipInfo;
    CUGUIButton                 mChangeVIPLeftBtn;
    CUGUIButton                 mChangeVIPRightBtn;
    
    /// <summary>
    /// The VIP level being viewed, kept between 1 and ListVIPInfo.Count by the arrow handlers.
    /// </summary>
    int                         mCurVipLevelView;
    int                         mPreviousVIPLevel;

    public CVIPInfoPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state)
    { }

    public override void OnInit()
    {
        base.OnInit();

        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupVipInfo");

        if (ParentPanel == null)
        {
            OnCreate("PopupVipInfo");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupVipInfo");
        }

        mVIPInfoPanel = CGameUtility.FindObject(ParentPanel, "BG");
        mImgVIPInfoPanel = CGameUtility.FindObject(mVIPInfoPanel, "VIP");
        mImgVIPInfoDes = CGameUtility.FindObject(mImgVIPInfoPanel, "Text").GetComponent<Text>();
        mRequirement = CGameUtility.FindObject(mVIPInfoPanel, "Requirement").GetComponent<Text>();
        mScrollViewVipInfo = CGameUtility.FindObject(mVIPInfoPanel, "ScrollView").GetComponent<CUGUIScrollView>();
        mChangeVIPLeftBtn = CGameUtility.FindObject(mVIPInfoPanel, "Left").GetComponent<CUGUIButton>();
        mChangeVIPRightBtn = CGameUtility.FindObject(mVIPInfoPanel, "Right").GetComponent<CUGUIButton>();
        mConfirmBtn = CGameUtility.FindObject(mVIPInfoPanel, "Confirm").GetComponent<CUGUIButton>();

        Localize();
    }

    void Localize()
    {

    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        mConfirmBtn.OnButtonClick.AddListener(OnClickExit);
        mChangeVIPLeftBtn.OnButtonClick.AddListener(OnClickVipLeft);
        mChangeVIPRightBtn.OnButtonClick.AddListener(OnClickVipRight);

        Refresh();

        mVIPInfoPanel.SetActive(true);
    }

    public override bool OnVisible()
    {
        return true;
    }

    public override bool OnInvisible()
    {
        mConfirmBtn.OnButtonClick.RemoveAllListeners();
        mChangeVIPLeftBtn.OnButtonClick.RemoveAllListeners();
        mChangeVIPRightBtn.OnButtonClick.RemoveAllListeners();

        // The rows are destroyed here but stay in listItem until InitVipInfoSection clears the
        // list on the next Refresh.
        for (int i = 0; i < mScrollViewVipInfo.listItem.Count; i++)
        {
            GameObject.Destroy(mScrollViewVipInfo.listItem[i]);
        }

        return true;
    }
    public override void OnUpdateUGUI(float dt)
    {
    }

    void OnClickExit(PointerEventData arg0)
    {
        ParentPanel.SetActive(false);
        State = CUGUIManager.UGUIState.OnExit;
    }

    void OnClickVipLeft(PointerEventData arg0)
    {
        // Stops at level 1, but still redraws even when the level did not change.
        if (mCurVipLevelView > 1)
        {
            mCurVipLevelView--;
        }

        ProcessVipInfo();
    }

    void OnClickVipRight(PointerEventData arg0)
    {
        List<JVIPInfo> vipInfoList = CDataManager.Instance.ListVIPInfo;

        if (mCurVipLevelView < vipInfoList.Count)
        {
            mCurVipLevelView++;
        }

        ProcessVipInfo();
    }

    void Refresh()
    {
        mCurVipLevelView = JUserProfile.Instance.VIP._VIP;

        InitVipInfoSection();
        ProcessVipInfo();
        
    }

    void InitVipInfoSection()
    {
        mScrollViewVipInfo.listItem.Clear();
        // Exactly one benefit row exists, and ProcessVipInfo only rewrites its text for each
        // level.
        UnityEngine.Object prefab = CDlcUtility.GetPrefab("Prefabs/VIP/Benefit", ".prefab");
        GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
        mScrollViewVipInfo.AddItem(go);
        mScrollViewVipInfo.Reposition(true);
   }

    void ProcessVipInfo()
    {

        // Both arrows are shown first, so moving away from an end brings back the arrow that was
        // hidden there.
        mChangeVIPLeftBtn.gameObject.SetActive(true);
        mChangeVIPRightBtn.gameObject.SetActive(true);

        mScrollViewVipInfo.MoveToStart();
        mImgVIPInfoDes.text = "VIP " + mCurVipLevelView;

        List<GameObject> goList = mScrollViewVipInfo.listItem;
        List<JVIPInfo> vipInfoList = CDataManager.Instance.ListVIPInfo;
        int currentVipLevel = JUserProfile.Instance.VIP._VIP;
        // The left arrow is hidden at level 1 and the right arrow at the last level.
        if (mCurVipLevelView == 1)
        {
            mChangeVIPLeftBtn.gameObject.SetActive(false);
        }
        else if(mCurVipLevelView == vipInfoList.Count)
        {
            mChangeVIPRightBtn.gameObject.SetActive(false);
        }

        if (goList.Count > 0)
        {
            Text text = CGameUtility.FindObject(goList[0], "Text").GetComponent<Text>();

            // The text key ends with the level number, for example "_vip_txtBenefitsVIP3" for VIP
            // 3.
            string txtKey = "_vip_txtBenefitsVIP" + mCurVipLevelView;
            text.text = CLanguageManager.LoadKey(txtKey);
        }

        SetRequirement(mCurVipLevelView);
    }

    /// <summary>
    /// For a level above the player's, shows the VIP exp still needed, read from entry
    /// mCurVipLevelView - 2 of ListVIPInfo. Viewing VIP 4 reads entry 2, and a RequiredExp of 500
    /// against 320 player exp gives 180. For a level at or below the player's, the text is cleared.
    /// </summary>
    void SetRequirement(int curVipLevelView)
    {
        int currentVipLevel = JUserProfile.Instance.VIP._VIP;
        int playerVipExp = JUserProfile.Instance.VIP.Exp;
        List<JVIPInfo> vipInfoList = CDataManager.Instance.ListVIPInfo;
        if (mCurVipLevelView > currentVipLevel)
        {
            JVIPInfo vipInfo = vipInfoList[mCurVipLevelView - 2];
            int vipExpChange = vipInfo.RequiredExp - playerVipExp;
            // The level number is appended to the localized template. The template is formatted
            // with the exp still needed as argument 0, and with "s" as argument 1 when that amount
            // is above 1 and the default language value is 0.
            mRequirement.text = string.Format(CLanguageManager.LoadKey("_vip_txtEarnMore") + " " + mCurVipLevelView, vipExpChange, (vipExpChange > 1 && (int)CLanguageManager.defaultLanguage == 0) ? "s" : string.Empty);
        }
        else
        {
            mRequirement.text = string.Empty;
        }
    }
}
