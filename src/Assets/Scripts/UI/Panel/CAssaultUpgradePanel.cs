/*
 * Shows the Assault upgrade lists in two tabs, defense and attack, which share one scroll board.
 * SetActive(true) initialises once, hooks the two tab buttons, hides the parent's tab strip and
 * opens the defense tab; SetActive(false) unhooks the buttons before hiding the root. Each tab's
 * item objects are built on its first visit from the data manager's upgrade info and cached. Later
 * tab switches only put them back on the board and refresh them.
 */
using System.Collections.Generic;
using UnityEngine;

public class CAssaultUpgradePanel
{
    private CAssaultPanel mParentPanel = null;

    private GameObject mRoot = null;

    private CUGUIScrollView mBoard = null;
    private CUGUIButtonBasic mDefense = null;
    private CUGUIButtonBasic mAttack = null;

    /// <summary>
    /// Current tab as the string defense or attack; null until the first SetTab.
    /// </summary>
    private string mCurTab = null;

    /// <summary>
    /// Built by SetTab on first use and kept afterwards; an empty list means that tab has not been
    /// built yet.
    /// </summary>
    private List<CUGUIAssaultUpgradeItem> mListAttackUpgrade = new List<CUGUIAssaultUpgradeItem>();
    private List<CUGUIAssaultUpgradeItem> mListDefenseUpgrade = new List<CUGUIAssaultUpgradeItem>();

    /// <summary>
    /// Tab buttons in icon index order, 0 defense and 1 attack, as _UpdateActiveIcon expects.
    /// </summary>
    private List<CUGUIButton> mListTabEffect = new List<CUGUIButton>();

    private bool mIsInit = true;

    public CAssaultUpgradePanel(CAssaultPanel parentPanel, GameObject root)
    {
        mParentPanel = parentPanel;
        mRoot = root;
    }

    public void OnInit()
    {
        if (mIsInit == true)
        {
            GameObject tabRoot = CGameUtility.FindObjectChild(mRoot, "Tabs");
            tabRoot = CGameUtility.FindObjectChild(tabRoot, "BG");
            mDefense = CGameUtility.FindObjectChild(tabRoot, "Defense").GetComponent<CUGUIButtonBasic>();
            mAttack = CGameUtility.FindObjectChild(tabRoot, "Attack").GetComponent<CUGUIButtonBasic>();

            GameObject boardRoot = CGameUtility.FindObjectChild(mRoot, "Board");
            mBoard = CGameUtility.FindObjectChild(boardRoot, "Scroll").GetComponent<CUGUIScrollView>();

            mListTabEffect.Clear();
            mListTabEffect.Add(mDefense);
            mListTabEffect.Add(mAttack);

            mIsInit = false;
        }
    }

    public void OnVisible()
    {
        mRoot.SetActive(true);
        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, true, false, true, false, false, false, false, false);
        // Listeners are removed before adding so repeated showings leave one handler per button.
        mAttack.OnButtonClick.RemoveAllListeners();
        mAttack.OnButtonClick.AddListener(OnClickAttack);
        mDefense.OnButtonClick.RemoveAllListeners();
        mDefense.OnButtonClick.AddListener(OnClickDefense);
        // Hides the Assault tab strip while the upgrade lists are shown.
        mParentPanel.SetActiveTab(false);

        SetTab("defense");
    }

    public void OnInvisible()
    {
        mAttack.OnButtonClick.RemoveAllListeners();
        mDefense.OnButtonClick.RemoveAllListeners();
    }

    public void OnClickDefense(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // Clicks on the tab already shown are ignored so the board is not rebuilt.
        if (mCurTab != "defense")
        {
            SetTab("defense");
        }
    }
    public void OnClickAttack(UnityEngine.EventSystems.PointerEventData arg0)
    {
        if (mCurTab != "attack")
        {
            SetTab("attack");
        }
    }

    public void SetActive(bool isActive)
    {
        if (isActive == true)
        {
            OnInit();
            OnVisible();
        }
        else if (mRoot.activeSelf == true)
        {
            // Unhooks the buttons only if the panel was showing; the root is hidden after this.
            OnInvisible();
        }

        mRoot.SetActive(isActive);
    }

    public bool IsActive()
    {
        return mRoot.activeSelf;
    }

    public void SetTab(string tab)
    {
        mCurTab = tab;
        // The board is emptied on every switch, then the cached items of the chosen tab are added
        // back.
        mBoard.RemoveAllItem();
        if (mCurTab == "defense")
        {
            _UpdateActiveIcon(0);
            int listCount = mListDefenseUpgrade.Count;
            // A list is only built while empty; if the data manager has no entries it stays empty,
            // and building is tried again on the next visit.
            if (listCount == 0)
            {
                // One pooled object serves as the template, and each upgrade entry gets its own
                // Instantiate copy of it.
                GameObject prefab = CPoolerManager.Instance.UseUGUI("ArenaUpgradeItem");

                CUGUIAssaultUpgradeItem scrollViewItem = null;

                List<JAssaultInfo.UpgradeInfo> listFactors = CDataManager.Instance.AssaultInfo.ListDefenseUpgradeInfo;
                listCount = listFactors.Count;
                for (int i = 0; i < listCount; ++i)
                {
                    scrollViewItem = GameObject.Instantiate(prefab).GetComponent<CUGUIAssaultUpgradeItem>();
                    scrollViewItem.Init();
                    // The second SetData argument is true for defense items and false for attack
                    // items; the second Refresh argument is the reverse.
                    scrollViewItem.SetData(listFactors[i], true);
                    mListDefenseUpgrade.Add(scrollViewItem);
                }

                listCount = mListDefenseUpgrade.Count;
            }

            for (int i = 0; i < listCount; ++i)
            {
                mBoard.AddItem(mListDefenseUpgrade[i].gameObject);
                // Each item is switched on after it is added, since the board was cleared at the
                // top.
                mListDefenseUpgrade[i].gameObject.SetActive(true);
                mListDefenseUpgrade[i].Refresh(false, false);
            }
        }
        else if (mCurTab == "attack")
        {
            _UpdateActiveIcon(1);
            int listCount = mListAttackUpgrade.Count;
            if (listCount == 0)
            {
                GameObject prefab = CPoolerManager.Instance.UseUGUI("ArenaUpgradeItem");

                CUGUIAssaultUpgradeItem scrollViewItem = null;

                List<JAssaultInfo.UpgradeInfo> listFactors = CDataManager.Instance.AssaultInfo.ListAttackUpgradeInfo;
                listCount = listFactors.Count;
                for (int i = 0; i < listCount; ++i)
                {
                    scrollViewItem = GameObject.Instantiate(prefab).GetComponent<CUGUIAssaultUpgradeItem>();
                    scrollViewItem.Init();
                    scrollViewItem.SetData(listFactors[i], false);

                    mListAttackUpgrade.Add(scrollViewItem);
                }

                listCount = mListAttackUpgrade.Count;
            }

            for (int i = 0; i < listCount; ++i)
            {
                mBoard.AddItem(mListAttackUpgrade[i].gameObject);
                mListAttackUpgrade[i].gameObject.SetActive(true);
                mListAttackUpgrade[i].Refresh(false, true);
            }
        }

        // An unrecognised tab string leaves the board empty but still repositions it.
        mBoard.Reposition(true);
        mBoard.MoveToStartInstance();
    }

    public void RefreshTab()
    {
        // Refreshes the cached items of the current tab in place without rebuilding the board;
        // does nothing before that tab is built.
        if (mCurTab == "defense")
        {
            for (int i = 0, count = mListDefenseUpgrade.Count; i < count; ++i)
            {
                mListDefenseUpgrade[i].Refresh(false, false);
            }
        }
        else if (mCurTab == "attack")
        {
            for (int i = 0, count = mListAttackUpgrade.Count; i < count; ++i)
            {
                mListAttackUpgrade[i].Refresh(false, true);
            }
        }
    }

    private void _UpdateActiveIcon(int index)
    {
        for (int i = 0; i < mListTabEffect.Count; ++i)
        {
            CUGUIButtonSpriteActive sprite = mListTabEffect[i].GetComponent<CUGUIButtonSpriteActive>();

            if (sprite != null)
            {
                sprite.SetActive(index == i);
            }
        }
    }
}
