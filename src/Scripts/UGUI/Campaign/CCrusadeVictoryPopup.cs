/*
 * Shows the crusade victory popup. OnInit finds the Quit button, the title image and one Reward
 * wrapper per child of Items, and points the canvases at the main camera. OnEnter fills the slots
 * from the crusade's total reward and hides the unused ones. Quit pops the UI flow back to
 * CrusadePackagePanel and shows that panel.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// CCrusadeVictoryPopup
/// </summary>
public class CCrusadeVictoryPopup : CUGUIBase
{
    public CCrusadeVictoryPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state)
    {
        Name = name;
        State = state;
    }

    #region 'Attribute'
    CUGUIButton mQuit;
    Reward[] mRewards;
    Image mDecorTitle;
    #endregion

    #region 'Inner Class'
    /// <summary>
    /// Wraps one reward slot: its Amount text and its Img image. Show and Hide toggle the image's
    /// parent object.
    /// </summary>
    public class Reward
    {
        Text mValue;
        Image mAvatar;

        public Reward(GameObject obj)
        {
            mValue = CGameUtility.FindObjectChild(obj, "Amount").GetComponent<Text>();
            mAvatar = CGameUtility.FindObjectChild(obj, "Img").GetComponent<Image>();
        }

        public void Refresh(Sprite sprite, int value)
        {
            mAvatar.sprite = sprite;
            mValue.text = value.ToString();
        }

        public void Show()
        {
            mAvatar.transform.parent.gameObject.SetActive(true);
        }

        public void Hide()
        {
            mAvatar.transform.parent.gameObject.SetActive(false);
        }
    }
    #endregion

    #region 'Overide'
    public override void OnInit()
    {
        base.OnInit();

        ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCrusadeVictory");
        if (ParentPanel == null)
        {
            OnCreate("PopupCrusadeVictory");
            ParentPanel = CGameUtility.FindObject(PopupPanel, "PopupCrusadeVictory");
        }

        mQuit = CGameUtility.FindObject(ParentPanel, "Quit").GetComponent<CUGUIButton>();
        mDecorTitle = CGameUtility.FindObject(ParentPanel, "DecorTitle").GetComponent<Image>();
        GameObject goItems = CGameUtility.FindObject(ParentPanel, "Items");
        // The number of slots is the number of children under Items.
        mRewards = new Reward[goItems.transform.childCount];
        for (int i = 0; i < mRewards.Length; i++)
        {
            mRewards[i] = new Reward(goItems.transform.GetChild(i).gameObject);
        }

        //For fix camera overlay
        CPlayPanel playPanel = (CPlayPanel)CUGUIManager.Instance.GetPanel("PlayPanel");
        if (playPanel != null)
        {
            playPanel.HideGraphics();
        }

        Camera cam = GameObject.Find("Main Camera").GetComponent<Camera>();
        Canvas canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        Canvas canvasOnTop = GameObject.Find("CanvasOnTop").GetComponent<Canvas>();
        canvas.worldCamera = cam;
        canvasOnTop.worldCamera = cam;
        cam.orthographic = true;
        cam.GetComponent<AmplifyColorEffect>().enabled = false;
        cam.transform.parent.transform.position = new Vector3(999, 999, 999);
    }

    public override void OnEnter()
    {
        if (CLanguageManager.defaultLanguage == ELanguageMode.ENGLISH)
        {
            mDecorTitle.sprite = CUGUIAssetManager.LoadAtlas_General2("Result_victory");
        }
        else
        {
            mDecorTitle.sprite = CUGUIAssetManager.LoadAtlas_General2("Result_chienthang");
        }

        ParentPanel.SetActive(true);

        // Removing before adding leaves a single handler however often OnEnter runs.
        mQuit.OnButtonClick.RemoveAllListeners();
        mQuit.OnButtonClick.AddListener(OnClickQuit);

        int rewards = 0;
        JCrusadeReward tmp = JUserProfile.Instance.Crusade.GetTotalReward();

        if (tmp != null)
        {
            // Gold takes the first slot when it is positive; items then fill the remaining slots
            // in list order, and any extra items are dropped. For example, with 4 slots, gold and
            // 5 items, gold and the first 3 items are shown.
            if (tmp.MGold > 0)
            {
                mRewards[rewards].Show();
                mRewards[rewards].Refresh(CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GeneralInfo.Avatar.Map("MGold")), tmp.MGold);
                rewards++;
            }

            for (int i = 0; i < tmp.ListItemInfo.Count; i++)
            {
                if (rewards < mRewards.Length)
                {
                    mRewards[rewards].Show();
                    mRewards[rewards].Refresh(CUGUIAssetManager.LoadAvatar(CDataManager.Instance.GetItemInfo(tmp.ListItemInfo[i].ID).AvatarID),
                        tmp.ListItemInfo[i].Quantity);
                    rewards++;
                }
            }
        }

        //Hide rest
        for (int i = rewards; i < mRewards.Length; i++)
        {
            mRewards[i].Hide();
        }
    }

    /// <summary>
    /// Becomes visible at once, with no animation to wait for.
    /// </summary>
    public override bool OnVisible()
    {

        return true;
    }

    void OnClickQuit(PointerEventData eventData)
    {
        CUGUIManager.Instance.ShowPanelOfScene(CUGUIManager.Instance.PopFlow("CrusadePackagePanel"), true);
    }

    #endregion
}
