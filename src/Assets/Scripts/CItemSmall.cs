/*
 * Wraps one item-portrait UI object around a JItem. It finds named child objects, loads the avatar
 * sprite, shows the quantity when an Amount child exists, and decides from item type and quantity
 * whether the whole object is visible. SetState switches the look between greyed-out, normal,
 * highlighted and ticked. Refresh(goItem, item) rebinds the same wrapper to another object and
 * item, while Refresh() redoes the setup for the current pair. After AddListener, a press raises
 * OnFocusItem and a non-drag release raises OnSelectItem, both with the wrapped item.
 */
using EventSystems = UnityEngine.EventSystems;
using MOBA;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// 物品小头像
public class CItemSmall
{
    public enum EButtonState
    {
        Disable = 0,
        Enable = 1,
        Selected = 2,
        SelectedTick = 3,
        EnableSelectedTick = 4
    }

    // Data
    protected GameObject m_goItem = null;
    /// <summary>
    /// These are protected so subclasses can read the bound object and item after base setup.
    /// Refresh(goItem, item) replaces both.
    /// </summary>
    protected JItem m_pItem = null;
    private GameObject m_goSelected = null;    // 选中组件
    private GameObject m_goAvatar = null;
    private GameObject m_goAmount = null;

    // UI
    private Image m_imgAvatar = null;
    private Text m_txtAmount = null;

    private CUGUIButton m_btnItem = null;
    /// <summary>
    /// Created once per instance in the constructor and reused by every Disable. Refresh does not
    /// recreate it.
    /// </summary>
    private Material m_matDisable = null;
    private GameObject m_goSelectedTick = null;

    private EButtonState m_eState = EButtonState.Enable;

    // Events
    public event Action<JItem> OnFocusItem = null;
    public event Action<JItem> OnSelectItem = null;

    public CItemSmall(GameObject goItem, JItem item)
    {
        // Data
        m_goItem = goItem;
        m_pItem = item;

        // UI
        m_btnItem = m_goItem.GetComponent<CUGUIButton>();
        // Shader.Find looks up the greyscale shader by name. The resulting material is applied to
        // the avatar only in the Disable state.
        m_matDisable = new Material(Shader.Find("MOBA/2DGreyScale"));

        // Components
        m_goSelected = CGameUtility.FindObject(m_goItem, "Selected");
        m_goAvatar = CGameUtility.FindObject(m_goItem, "Avatar");
        m_goAmount = CGameUtility.FindObject(m_goItem, "Amount");
        m_goSelectedTick = CGameUtility.FindObject(m_goItem, "SelectedTick");
        m_imgAvatar = m_goAvatar.GetComponent<Image>();
        m_imgAvatar.sprite = CUGUIAssetManager.LoadAvatar(m_pItem.Info.AvatarID);

        // 决定Gem需要显示多少Gem
        int amount = m_pItem.Quantity;
        switch ( m_pItem.Info.Type )
        {
            case MOBA.EItemType.tablet:
            case MOBA.EItemType.gem:
                m_goItem.SetActive( true );
                break;
            default:
                m_goItem.SetActive(amount >= 1);
                break;
        }

        // The Amount child is optional. When the lookup gives null, the count label is simply not
        // set.
        if (m_goAmount != null)
        {
            m_txtAmount = m_goAmount.GetComponent<Text>();
            m_txtAmount.text = m_pItem.Quantity.ToString();
        }

        // The constructor ends in the normal state: button enabled, no grey material, and both
        // markers hidden.
        SetState(EButtonState.Enable);
    }

    public GameObject Root
    {
        get { return m_goItem; }
    }

    public JItem Item
    {
        get { return m_pItem; }
    }

    public JItemInfo ItemInfo
    {
        get { return m_pItem.Info; }
    }

    public Image Avatar
    {
        get { return m_imgAvatar; }
    }

    /// <summary>
    /// Rebinds the wrapper to a new object and item and redoes every lookup. The button reference
    /// changes here, so AddListener must be called again for the new button to raise OnFocusItem
    /// and OnSelectItem.
    /// </summary>
    public virtual void Refresh(GameObject goItem, JItem item)
    {
        // Data
        m_goItem = goItem;
        m_pItem = item;

        // UI
        m_btnItem = m_goItem.GetComponent<CUGUIButton>();

        // Components
        m_goSelected = CGameUtility.FindObject(m_goItem, "Selected");
        m_goAvatar = CGameUtility.FindObject(m_goItem, "Avatar");
        m_goAmount = CGameUtility.FindObject(m_goItem, "Amount");
        m_goSelectedTick = CGameUtility.FindObject(m_goItem, "SelectedTick");
        m_imgAvatar = m_goAvatar.GetComponent<Image>();
        m_imgAvatar.sprite = CUGUIAssetManager.LoadAvatar(m_pItem.Info.AvatarID);

        // 决定Gem需要显示多少Gem
        int amount = m_pItem.Quantity;
        switch (m_pItem.Info.Type)
        {
            case MOBA.EItemType.tablet:
                m_goItem.SetActive(true);
                break;
            case MOBA.EItemType.gem:
                m_goItem.SetActive(true);
                break;
            default:
                m_goItem.SetActive(amount >= 1);
                break;
        }

        if (m_goAmount != null)
        {
            m_txtAmount = m_goAmount.GetComponent<Text>();
            m_txtAmount.text = m_pItem.Quantity.ToString();
        }

        SetState(EButtonState.Enable);
    }

    /// <summary>
    /// Rebuilds the display for the current object and item, picking up a changed quantity or
    /// avatar sprite. Unlike the two-argument form, it keeps the existing bindings.
    /// </summary>
    public virtual void Refresh()
    {
        // UI
        m_btnItem = m_goItem.GetComponent<CUGUIButton>();

        // Components
        m_goSelected = CGameUtility.FindObject(m_goItem, "Selected");
        m_goAvatar = CGameUtility.FindObject(m_goItem, "Avatar");
        m_goAmount = CGameUtility.FindObject(m_goItem, "Amount");
        m_goSelectedTick = CGameUtility.FindObject(m_goItem, "SelectedTick");
        m_imgAvatar = m_goAvatar.GetComponent<Image>();
        m_imgAvatar.sprite = CUGUIAssetManager.LoadAvatar(m_pItem.Info.AvatarID);

        // 决定Gem需要显示多少Gem
        int amount = m_pItem.Quantity;
        switch (m_pItem.Info.Type)
        {
            case MOBA.EItemType.tablet:
                m_goItem.SetActive(true);
                break;
            case MOBA.EItemType.gem:
                m_goItem.SetActive(true);
                break;
            default:
                m_goItem.SetActive(amount >= 1);
                break;
        }

        if (m_goAmount != null)
        {
            m_txtAmount = m_goAmount.GetComponent<Text>();
            m_txtAmount.text = m_pItem.Quantity.ToString();
        }

        SetState(EButtonState.Enable);
    }

    public void AddListener()
    {
        // Clearing first keeps repeated calls from stacking handlers. It also removes any
        // listeners added elsewhere on this button.
        m_btnItem.OnButtonPress.RemoveAllListeners();
        m_btnItem.OnButtonRelease.RemoveAllListeners();
        m_btnItem.OnButtonPress.AddListener(OnButtonPress);
        m_btnItem.OnButtonRelease.AddListener(OnButtonRelease);
    }

    public void RemoveListener()
    {
        m_btnItem.OnButtonPress.RemoveAllListeners();
        m_btnItem.OnButtonRelease.RemoveAllListeners();
    }

    public void SetActive(bool value)
    {
        m_goItem.SetActive(value);
    }

    public void SetState(EButtonState state)
    {
        m_eState = state;
        switch (m_eState)
        {
            // Disable greys the avatar with the shared material, turns the button component off
            // and hides both markers.
            case EButtonState.Disable:
                m_btnItem.enabled = false;
                m_imgAvatar.material = m_matDisable;
                m_goSelected.SetActive(false);

                // SelectedTick is optional, so every branch checks it for null. Selected is used
                // without a check.
                if (m_goSelectedTick != null)
                {
                    m_goSelectedTick.SetActive(false);
                }
                break;
            case EButtonState.Enable:
                m_btnItem.enabled = true;
                m_imgAvatar.material = null;
                m_goSelected.SetActive(false);

                if (m_goSelectedTick != null)
                {
                    m_goSelectedTick.SetActive(false);
                }
                break;
            // Selected and EnableSelectedTick leave m_btnItem.enabled untouched, so a button
            // turned off by an earlier Disable stays off.
            case EButtonState.Selected:
                m_imgAvatar.material = null;
                m_goSelected.SetActive(true);

                if (m_goSelectedTick != null)
                {
                    m_goSelectedTick.SetActive(false);
                }
                break;
            // SelectedTick shows only the tick and turns the button on. EnableSelectedTick shows
            // both the highlight and the tick.
            case EButtonState.SelectedTick:
                m_btnItem.enabled = true;
                m_imgAvatar.material = null;
                m_goSelected.SetActive(false);

                if (m_goSelectedTick != null)
                {
                    m_goSelectedTick.SetActive(true);
                }
                break;
            case EButtonState.EnableSelectedTick:
                m_imgAvatar.material = null;
                m_goSelected.SetActive(true);

                if (m_goSelectedTick != null)
                {
                    m_goSelectedTick.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    private void OnButtonPress(EventSystems.PointerEventData arg)
    {
        if ( OnFocusItem != null )
        {
            OnFocusItem(m_pItem);
        }            
    }

    private void OnButtonRelease( EventSystems.PointerEventData arg )
    {
        //拖动
        if ( arg.dragging == true )
        {
            return;
        }

        if (OnSelectItem != null)
        {
            OnSelectItem(m_pItem);
        }
    }
}
