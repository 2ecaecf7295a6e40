/*
 * Hosts the artisan screen and coordinates its five sub-views: hero list, item list, item detail,
 * tablet and tablet detail. Each sub-view is built in the constructor with a back-reference to
 * this panel and gets the artisan root object in OnInit. OnEnter resets the state to Equip and
 * reloads the views. The panel also handles the CArtisan singleton's gem and recipe result events.
 * Every success hides the item detail, shows the tablet and reloads the item, tablet and
 * tablet-detail views, while every failure shows a fixed message. PickItem, FeedItem and eState
 * are held here as public state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CArtisanPanel : CUGUIBase
{	
    public enum EArtisanState : byte
    {
        Equip,
        Upgrade
    }

    private CArtisanPanel_Hero m_pHeroView;
    private CArtisanPanel_Item m_pItemView;
    private CArtisanPanel_ItemDetail m_pItemDetailView;
    private CArtisanPanel_Tablet m_pTabletView;
    private CArtisanPanel_TabletDetail m_pTabletDetailView;

    private CUGUIButton m_btnBack;

    private GameObject m_goCanvas;
    private GameObject m_goArtisan;
    private CArtisan m_pArtisan;

    private JItem m_pPickItem;
    private JItem m_pFeedItem;

    private EArtisanState m_eState;

    private GameObject m_pGameobjectTMP;
    private CItemSmall m_pItemLargeTMP;
    private CCharacterSmall m_pCharacterSmallTMP;

    /// <summary>
    /// The CArtisan event handlers are attached once here, not in OnEnter, so entering the panel
    /// repeatedly does not attach them again.
    /// </summary>
    public CArtisanPanel(int id, string name, CUGUIManager.UGUIState state, string prefabName) : base(id, name, state, prefabName)
    {        
        m_pArtisan = CArtisan.Instance;

        m_pHeroView = new CArtisanPanel_Hero(this);
        m_pItemView = new CArtisanPanel_Item(this);
        m_pItemDetailView = new CArtisanPanel_ItemDetail(this);
        m_pTabletView = new CArtisanPanel_Tablet(this);
        m_pTabletDetailView = new CArtisanPanel_TabletDetail(this); 
        m_pArtisan.m_OnEquipedGem += OnEquipedGem;
        m_pArtisan.m_OnRemovedGem += OnRemovedGem;

        m_pArtisan.m_OnEquipedRecipe += OnEquipedRecipe;
        m_pArtisan.m_OnRemovedRecipe += OnRemovedRecipe;
    }

    public CArtisanPanel_Hero HeroView
    {
        get { return m_pHeroView; }
    }

    public CArtisanPanel_Item ItemView
    {
        get { return m_pItemView; }
    }

    public CArtisanPanel_ItemDetail ItemDetailView
    {
        get { return m_pItemDetailView; }
    }

    public CArtisanPanel_Tablet TabletView
    {
        get { return m_pTabletView; }
    }

    public CArtisanPanel_TabletDetail TabletDetailView
    {
        get { return m_pTabletDetailView; }
    }

    public CArtisan Artisan
    {
        get { return m_pArtisan; }
    }

    public JItem PickItem
    {
        get { return m_pPickItem; }
        set { m_pPickItem = value; }
    }

    public JItem FeedItem
    {
        get { return m_pFeedItem; }
        set { m_pFeedItem = value; }
    }



    public EArtisanState eState
    {
        get { return m_eState; }
        set { m_eState = value; }
    }

    public override void OnInit()
    {
        base.OnInit();
        m_btnBack = CGameUtility.FindObject(HUDPanel, "HUDBack").GetComponent<CUGUIButton>();
        
        // The artisan root is found under the scene's "Canvas" by prefab name. It serves both as
        // ParentPanel and as the root passed to every sub-view, and the canvas's world camera
        // becomes this panel's Camera.
        m_goCanvas = GameObject.Find("Canvas");
        m_goArtisan = CGameUtility.FindObject(m_goCanvas, PrefabName);
        ParentPanel = CGameUtility.FindObject(m_goCanvas, PrefabName);
        Camera = m_goCanvas.GetComponent<Canvas>().worldCamera;

        m_pHeroView.OnInit(m_goArtisan);
        m_pItemView.OnInit(m_goArtisan);
        m_pItemDetailView.OnInit(m_goArtisan);
        m_pTabletView.OnInit(m_goArtisan);
        m_pTabletDetailView.OnInit(m_goArtisan);
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);
        CUGUIManager.Instance.PushFlow(this);
        CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, true, true, true, false, false, false, false, false);
        CUGUIManager.Instance.HUDPanel.SetActiveBotBar(false, true, true);
        CUGUIManager.Instance.HUDPanel.PlayAnim("TempDefault");
        SetProjectionCamera(true);

        // Each entry starts in Equip state, whatever state the last visit left behind.
        m_eState = EArtisanState.Equip;

        // OnInvisible removes all back listeners, which keeps this per-entry AddListener from
        // stacking across visits.
        m_btnBack.OnButtonClick.AddListener(OnClickBack);

        m_pHeroView.Reload();
        m_pItemView.Reload();
        // The tablet reloads with false on entry, while the gem and recipe result callbacks pass
        // true.
        m_pTabletView.Reload(false);
        m_pTabletDetailView.Reload();

        m_pItemDetailView.Hide();
        m_pTabletView.Show();
    }

    public override bool OnVisible()
    {        
        return true;
    }

    public override bool OnInvisible()
    {        
        m_btnBack.OnButtonClick.RemoveAllListeners();
        return true;
    }

    /// <summary>
    /// Only the hero and item views get per-frame updates; the other views are refreshed on entry
    /// and on artisan events.
    /// </summary>
    public override void OnUpdateUGUI(float dt)
    {
        m_pHeroView.OnUpdateUGUI(dt);
        m_pItemView.OnUpdateUGUI(dt);
    }

    private void OnClickBack(UnityEngine.EventSystems.PointerEventData arg0)
    {
        // The popped flow name decides where Back goes. Returning to "NodeInfoPanel" needs the
        // campaign node restored, so the node for the cached current node id is looked up first.
        // Once the panel is shown, the callback refills it with that node's info, stars and tab
        // state.
        string popFlow = CUGUIManager.Instance.GetPopFlow();
        if (popFlow.Equals("NodeInfoPanel"))
        {
            JCampaignNode node = JUserProfile.Instance.Campaign.GetNode(CUserCache.GetCampaignCurrentNodeID());
            CUGUIManager.Instance.ShowPanelOfScene(popFlow, () => {
                CNodeInfoPanel p = (CNodeInfoPanel)CUGUIManager.Instance.GetPanel("NodeInfoPanel");
                p.SetNodeInfo(node.Info);
                p.SetStars(node.Star);
                p.InitTabStatus();
            }, true);
        }
        else
        {
            CUGUIManager.Instance.ShowPanelOfScene(popFlow, true);
        }
    }
           

    //==========================CALLBACK==========================
    private void OnEquipedGem(bool value)
    {
        CUGUIManager.Instance.HideLoading();
        // On success the detail view closes, the tablet view returns, and the item, tablet and
        // tablet-detail views reload with true passed to the tablet. The other three callbacks
        // follow the same steps, each with its own failure text.
        if (value)
        {
            m_pItemDetailView.Hide();
            m_pTabletView.Show();

            m_pItemView.Reload();
            m_pTabletView.Reload(true);
            m_pTabletDetailView.Reload();
        }
        else
        {
			CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup");
            popup.SetContent("You can not equip Gem.", false);
        }
    }

    private void OnRemovedGem(bool value)
    {
        CUGUIManager.Instance.HideLoading();
        if (value)
        {
            m_pItemDetailView.Hide();
            m_pTabletView.Show();

            m_pItemView.Reload();
            m_pTabletView.Reload(true);
            m_pTabletDetailView.Reload();
        }
        else
        {
            CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup");
            popup.SetContent("You can not remove Gem.", false);
        }
    }


    private void OnEquipedRecipe(bool value)
    {
        CUGUIManager.Instance.HideLoading();
        if (value)
        {
            m_pItemDetailView.Hide();
            m_pTabletView.Show();

            m_pItemView.Reload();
            m_pTabletView.Reload(true);
            m_pTabletDetailView.Reload();
        }
        else
        {
            CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup");
            popup.SetContent("You must remove Recipe before equip new Recipe.", false);
        }
    }
    private void OnRemovedRecipe(bool value)
    {
        CUGUIManager.Instance.HideLoading();
        if (value)
        {
            m_pItemDetailView.Hide();
            m_pTabletView.Show();

            m_pItemView.Reload();
            m_pTabletView.Reload(true);
            m_pTabletDetailView.Reload();
        }
        else
        {
            CDialog0ButtonPopup popup = (CDialog0ButtonPopup)CUGUIManager.Instance.ShowPopup("Dialog0ButtonPopup");
            popup.SetContent("You can not remove Recipe.", false);
        }
    }
}
