/*
 * Popup that shows where an item can be found. OnInit finds or creates its layout under the popup
 * root and caches the widgets, and OnEnter fills them from the item stored earlier. SetItemInfo
 * must be called before OnEnter, which reads the item's avatar id, name and language key. The
 * backdrop, the back button and Escape all hide the popup by setting State to OnExit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CItemFindInfoPopup : CUGUIBase
{
    private CUGUIButton mHideLayer;
    private CUGUIButton mExit;
    private Image mItemAvatar;
    private Text mItemName;
    private Text mItemFindInfo;

    private JItemInfo mItemInfo;

    public CItemFindInfoPopup(int id, string name, CUGUIManager.UGUIState state):
        base(id, name, state, string.Empty)
    {
    }

    public override void OnInit()
    {
        base.OnInit();
        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupItemFindInfo");

        // If the layout isn't already under the popup root, OnCreate builds it and the lookup runs
        // again.
        if (ParentPanel == null)
        {
            OnCreate("PopupItemFindInfo");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupItemFindInfo");
        }

        mHideLayer = CGameUtility.FindObject(ParentPanel, "layerImage").GetComponent<CUGUIButton>();
        mExit = CGameUtility.FindObject(ParentPanel, "BackBtn").GetComponent<CUGUIButton>();

        mItemAvatar = CGameUtility.FindObject(ParentPanel, "ItemAvatar").GetComponent<Image>();
        mItemName = CGameUtility.FindObject(ParentPanel, "ItemName").GetComponent<Text>();
        mItemFindInfo = CGameUtility.FindObject(ParentPanel, "ItemFindInfoText").GetComponent<Text>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        mHideLayer.OnButtonClick.AddListener(OnHidePopupClick);
        mExit.OnButtonClick.AddListener(OnHidePopupClick);
        mItemAvatar.sprite = CUGUIAssetManager.LoadAvatar(mItemInfo.AvatarID);
        mItemName.text = mItemInfo.Name;
        // ItemFindInfo is a language key resolved through the language manager, while the name is
        // shown as stored.
        mItemFindInfo.text = CLanguageManager.LoadKey(mItemInfo.ItemFindInfo);
    }

    public override void OnUpdateUGUI(float deltaTime)
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape does nothing during the tutorial; otherwise it acts like the back button.
            if (JUserProfile.Instance.IsTutorial())
                return;

            OnHidePopupClick(null);
        }
    }

    public override bool OnInvisible()
    {
        // Every listener is removed, including any added outside this class.
        mHideLayer.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
        return true;
    }

    private void OnHidePopupClick(PointerEventData arg)
    {
        HidePopup();
    }

    public void HidePopup()
    {
        // Hiding only changes State and does not deactivate ParentPanel here.
        State = CUGUIManager.UGUIState.OnExit;
    }

    public void SetItemInfo(JItemInfo iteminfo)
    {
        mItemInfo = iteminfo;
       
    }

    
}
