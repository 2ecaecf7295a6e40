/*
 * Wraps an existing UI hierarchy that shows one assault opponent: avatar, name, rank, highest
 * power, ticket counts and the map for that opponent's defense level, with clickable node buttons.
 * SetActive(true) first runs OnInit, which caches child components by name once, then OnVisible,
 * which rebinds the Fight, Dim and Exit handlers and reloads the ticket values. SetActive(false)
 * unbinds those handlers only if the root was active. SetInfo fills the fields and shows the map
 * for the opponent's defense level. Fight either opens an exchange popup when tickets fall short,
 * or caches the opponent in CUserCache and opens the force selection panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//----------------------------------------------------------------------
public class CAssaultEnemyInfoPanel
{
    JAssaultEnemyInfo mEnemyInfo;
    CAssaultPanel mParentPanel;
    GameObject mRoot;
    Image mAvatar;
    Text mName;
    Text mRank;
    Text mPower;
    Text mCurrentTicket;
    Text mCostTicket;

    CUGUIButton mFight;
    CUGUIButton mDim;
    CUGUIButton mExit;

    GameObject[] mDefenseMaps;
    CUGUIButton[] mDefenseNodes;
    /// <summary>
    /// Starts true and is cleared at the end of the first OnInit, so the child lookups run once per
    /// instance.
    /// </summary>
    bool mIsInit = true;

    //----------------------------------------------------------------------
    public CAssaultEnemyInfoPanel(CAssaultPanel parentScript, GameObject root)
    {
        mParentPanel = parentScript;
        mRoot = root;
    }

    //----------------------------------------------------------------------
    public JAssaultEnemyInfo Info
    {
        get { return mEnemyInfo; }
    }

    //----------------------------------------------------------------------
    public void OnInit()
    {
        if (mIsInit)
        {
            mDim = CGameUtility.FindObjectChild(mRoot, "Dim").GetComponent<CUGUIButton>();

            GameObject info = CGameUtility.FindObjectChild(mRoot, "Info");
            mAvatar = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(info, "Avatar"), "img").GetComponent<Image>();
            mName = CGameUtility.FindObjectChild(info, "Name").GetComponent<Text>();
            mRank = CGameUtility.FindObjectChild(info, "Rank").GetComponent<Text>();
            mPower = CGameUtility.FindObjectChild(info, "Power").GetComponent<Text>();
            mFight = CGameUtility.FindObjectChild(info, "Fight").GetComponent<CUGUIButton>();
            mExit = CGameUtility.FindObjectChild(info, "Exit").GetComponent<CUGUIButton>();

            GameObject piece = CGameUtility.FindObjectChild(info, "Piece");
            mCurrentTicket = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(piece, "Current"), "Amount").GetComponent<Text>();
            mCostTicket = CGameUtility.FindObjectChild(CGameUtility.FindObjectChild(piece, "Cost"), "Amount").GetComponent<Text>();

            GameObject defenseMap = CGameUtility.FindObjectChild(info, "Levels");
            // There is one slot per child of "Levels", but each slot is filled by looking up a
            // child named "1", "2" and so on. The children must therefore be named by their
            // one-based position: the level n map sits at index n-1.
            mDefenseMaps = new GameObject[defenseMap.transform.childCount];
            for (int iList = 0; iList < mDefenseMaps.Length; ++iList)
            {
                mDefenseMaps[iList] = CGameUtility.FindObjectChild(defenseMap, (iList + 1).ToString());
            }

            mIsInit = false;
        }
    }

    //----------------------------------------------------------------------
    public void OnVisible()
    {
        // Listeners are cleared before they are added, so repeated OnVisible calls keep exactly
        // one handler per button instead of stacking them.
        mFight.OnButtonClick.RemoveAllListeners();
        mFight.OnButtonClick.AddListener(OnClickFight);

        mDim.OnButtonClick.RemoveAllListeners();
        mDim.OnButtonClick.AddListener(OnClickBack);

        mExit.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.AddListener(OnClickBack);

        // Besides filling the two ticket texts, this sets mCost, which OnClickFight checks
        // against. The cost used is the one read at the last OnVisible.
        _LoadCurrency();

        if(JUserProfile.Instance.IsTutorial())
        {
            CTutorialManager.Instance.LoadTutorialMenu(mParentPanel);
        }
    }

    //----------------------------------------------------------------------
    public void OnInvisible()
    {
        mFight.OnButtonClick.RemoveAllListeners();
        mDim.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
    }

    //----------------------------------------------------------------------
	void OnClickBack(UnityEngine.EventSystems.PointerEventData arg0)
	{
		SetActive(false);
	}

	void OnClickViewDefenseTeam(UnityEngine.EventSystems.PointerEventData arg0)
	{
        if (mEnemyInfo != null)
		{
            // Show node
            CAssaultEnemyNodePopup popup = CUGUIManager.Instance.ShowPopup("AssaultEnemyNodePopup", string.Empty) as CAssaultEnemyNodePopup;
            // The name of the pressed node button's GameObject is passed as the node key. Button
            // names must match the keys used by the opponent's defense node data.
            popup.LoadDataBeforeStart(mEnemyInfo, arg0.pointerPress.gameObject.name);
        }
    }

    public void OnClickFight(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // With fewer tickets than mCost, this opens the exchange popup with
        // OnExchangeTicketSuccessful as its callback and returns without starting a fight.
        if (JUserProfile.Instance.AssaultTicket < mCost)
        {
            CShopChangeCurrencyPopup popup = CUGUIManager.Instance.ShowPopup("ShopChangeCurrencyPopup", string.Empty) as CShopChangeCurrencyPopup;
            popup.SetCatelog("exchangeAssault", OnExchangeTicketSuccessful);

            return;
        }

        if (JUserProfile.Instance.IsTutorial() == true)
        {
            CTutorialManager.Instance.HideTutorial();
        }
			
        // Hiding through SetActive(false) also unbinds the button handlers, because the root is
        // still active at this point.
        SetActive(false);

		// The opponent ID and defense level are cached for the force selection panel opened next.
		CUserCache.SetArenaOpponentID(mEnemyInfo._ID);
		CUserCache.SetArenaOpponentDefenseLevel(mEnemyInfo.Assault.DefenseLevel);
		CUGUIManager.Instance.ShowPanelOfScene("AssaultAttackForceSelection2DPanel", true);
  	}

	/// <summary>
	/// Callback after a successful ticket exchange: it closes every popup, then runs the same
	/// hide-cache-open steps as OnClickFight, skipping the ticket check.
	/// </summary>
	void OnExchangeTicketSuccessful()
	{
        // Hide all popup
        CUGUIManager.Instance.HideAllPopup();

        // Hide 
        SetActive(false);

        // Next attack
		CUserCache.SetArenaOpponentID(mEnemyInfo._ID);
		CUserCache.SetArenaOpponentDefenseLevel(mEnemyInfo.Assault.DefenseLevel);
		CUGUIManager.Instance.ShowPanelOfScene("AssaultAttackForceSelection2DPanel", true);
	}

    //----------------------------------------------------------------------
    public void SetActive(bool isActive)
    {
        // OnInit is a no-op after its first run, but it must precede OnVisible, which uses the
        // cached buttons.
        if(isActive)
        {
            OnInit();
            OnVisible();
        }
        else if(mRoot.activeSelf == true)
        {
            // Handlers are unbound only when the panel was visible. Hiding a panel that was never
            // shown therefore skips OnInvisible, which would dereference buttons not yet cached.
            OnInvisible();
        }

        mRoot.SetActive(isActive);
    }

    //----------------------------------------------------------------------
    public bool IsActive()
    {
        return mRoot.activeSelf;
    }

    //----------------------------------------------------------------------
    public void SetInfo(JAssaultEnemyInfo enemyInfo)
	{
        // A null enemyInfo is stored, but the displayed fields keep their previous values.
        mEnemyInfo = enemyInfo;
        if (mEnemyInfo != null)
		{
            // SetInfo may be called before the panel is ever shown, so the components are cached
            // lazily here.
            if (mAvatar == null || mName == null)
            {
                OnInit();
            }

            mAvatar.sprite = mEnemyInfo.AvatarInfo.Image;
            mName.text = CGameUtility.ConvertName(mEnemyInfo.Name);
			mRank.text = mEnemyInfo.Assault.Rank.ToString();
            mPower.text = mEnemyInfo.GetNodeHighestPower(true).ToString();

            // Every level map is hidden, and only the opponent's map is shown again at the end.
            for (int iMap = 0; iMap < mDefenseMaps.Length; ++iMap)
            {
                mDefenseMaps[iMap].SetActive(false);
            }

            // DefenseLevel is one-based, so level 1 maps to mDefenseMaps[0]. It must lie between 1
            // and the number of level maps.
            GameObject map = mDefenseMaps[mEnemyInfo.Assault.DefenseLevel - 1];
            // Node buttons are collected again when none are cached, when their count differs from
            // the opponent's defense node count, or when the first cached button is not under this
            // map. For example, moving from the level 2 map to the level 3 map with equal counts
            // still triggers a rebuild, because the IsChildOf check fails.
            if (mDefenseNodes == null || mDefenseNodes.Length != mEnemyInfo.Assault.ListDefenseNode.Count
                || (mDefenseNodes.Length > 0 && !mDefenseNodes[0].transform.IsChildOf(map.transform)))
            {
                GameObject nodes = CGameUtility.FindObject(map, "Nodes");
                mDefenseNodes = new CUGUIButton[nodes.transform.childCount];
                for (int iChild = 0; iChild < mDefenseNodes.Length; ++iChild)
                {
                    mDefenseNodes[iChild] = nodes.transform.GetChild(iChild).GetComponent<CUGUIButton>();
                    mDefenseNodes[iChild].OnButtonClick.RemoveAllListeners();
                    mDefenseNodes[iChild].OnButtonClick.AddListener(OnClickViewDefenseTeam);
                }
            }

            map.SetActive(true);
		}
	}

    //----------------------------------------------------------------------
    void _LoadCurrency()
    {
        int amount = JUserProfile.Instance.GetCurrencyValueByString("AssaultTicket");
        // The ticket cost per fight comes from the league info, not from the opponent.
        mCost = JUserProfile.Instance.Assault.LeagueInfo.TicketUse;

        mCurrentTicket.text = amount.ToString();
        mCostTicket.text = mCost.ToString();
    }

    /// <summary>
    /// Ticket cost per fight, set by _LoadCurrency. It stays 0 until the panel is first shown.
    /// </summary>
    int mCost = 0;
}
