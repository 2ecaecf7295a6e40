/*
 * Provides the shop's left tab bar, which maps six buttons under "LeftBar" to board types. Each
 * button's position in ListButtons equals its EBoardType value. OnInit must run before OnEnter,
 * which binds the click handlers and can apply the default board. A click calls
 * _RequestChangeBoard, which raises OnRequestChangeBoard and moves the highlight only when the
 * board changes. OnInvisible removes all listeners so that the next OnEnter does not add
 * duplicates. SetDefaultBoard changes the stored board and the HUD top bar without raising the
 * event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CShopLeftPanel
{
    private GameObject ParentPanel;

    protected CUGUIButton LeftButtonShopDefault;
    protected CUGUIButton LeftButtonShopAssault;
    protected CUGUIButton LeftButtonShopCrusade;
    protected CUGUIButton LeftButtonShopGuild;
    protected CUGUIButton LeftButtonShopGreenMarket;
    protected CUGUIButton LeftButtonShopBlackMarket;

    /// <summary>
    /// Each value doubles as an index into ListButtons for highlighting. Arena is selected by the
    /// "Assault" button and Moba by the "Crusade" button.
    /// </summary>
    public enum EBoardType
    {
        Normal = 0,
        Arena = 1,
        Moba = 2,
        Guild = 3,
        GreenMarket = 4,
        BlackMarket = 5,
    }

    private EBoardType DefaultBoard;

    public EBoardType CurrentBoardType { get; private set; }

    /// <summary>
    /// Buttons are added in enum order, so reordering these adds or the enum would highlight the
    /// wrong tab.
    /// </summary>
    private List<CUGUIButton> ListButtons = new List<CUGUIButton>();

    /// <summary>
    /// Invoked without a null check, so a handler must be subscribed before OnEnter(true) or any
    /// tab click. Otherwise the call throws a NullReferenceException.
    /// </summary>
    public event Action<EBoardType> OnRequestChangeBoard;

    public CShopLeftPanel(GameObject parent, EBoardType defaultBoard = EBoardType.Normal)
    {
        ParentPanel = parent;

        // The current board and the default both start from the constructor argument.
        CurrentBoardType = DefaultBoard = defaultBoard;
    }

    public void OnInit()
    {
        GameObject objLeftBoard = CGameUtility.FindObject(ParentPanel, "LeftBar");

        //Left
        LeftButtonShopDefault = CGameUtility.FindObject(objLeftBoard, "Normal").GetComponent<CUGUIButton>();
        LeftButtonShopAssault = CGameUtility.FindObject(objLeftBoard, "Assault").GetComponent<CUGUIButton>();
        LeftButtonShopCrusade = CGameUtility.FindObject(objLeftBoard, "Crusade").GetComponent<CUGUIButton>();
        LeftButtonShopGuild = CGameUtility.FindObject(objLeftBoard, "Guild").GetComponent<CUGUIButton>();
        LeftButtonShopGreenMarket = CGameUtility.FindObject(objLeftBoard, "GreenMarket").GetComponent<CUGUIButton>();
        LeftButtonShopBlackMarket = CGameUtility.FindObject(objLeftBoard, "BlackMarket").GetComponent<CUGUIButton>();

        ListButtons.Add(LeftButtonShopDefault);
        ListButtons.Add(LeftButtonShopAssault);
        ListButtons.Add(LeftButtonShopCrusade);
        ListButtons.Add(LeftButtonShopGuild);
        ListButtons.Add(LeftButtonShopGreenMarket);
        ListButtons.Add(LeftButtonShopBlackMarket);
    }

    public void OnEnter(bool setDefaultPanel = true)
    {
        //Left
        LeftButtonShopDefault.OnButtonClick.AddListener(OnNormalClick);
        LeftButtonShopAssault.OnButtonClick.AddListener(OnAssaultClick);
        LeftButtonShopCrusade.OnButtonClick.AddListener(OnCrusadeClick);
        LeftButtonShopGuild.OnButtonClick.AddListener(OnGuildClick);
        LeftButtonShopGreenMarket.OnButtonClick.AddListener(OnGreenMarketClick);
        LeftButtonShopBlackMarket.OnButtonClick.AddListener(OnBlackMarketClick);

        // With setDefaultPanel false, the current board stays as it was and no event is raised.
        // This lets a caller re-enter without resetting the tab.
        if (setDefaultPanel)
        {
            CurrentBoardType = DefaultBoard;
            OnRequestChangeBoard(CurrentBoardType);
            _UpdateActiveIcon();
        }
    }

    public void OnInvisible()
    {
        //Left
        LeftButtonShopDefault.OnButtonClick.RemoveAllListeners();
        LeftButtonShopAssault.OnButtonClick.RemoveAllListeners();
        LeftButtonShopCrusade.OnButtonClick.RemoveAllListeners();
        LeftButtonShopGuild.OnButtonClick.RemoveAllListeners();
        LeftButtonShopGreenMarket.OnButtonClick.RemoveAllListeners();
        LeftButtonShopBlackMarket.OnButtonClick.RemoveAllListeners();
    }

    private void _RequestChangeBoard(EBoardType type)
    {
        // Clicking the tab that is already selected does nothing. For example, a Guild click while
        // on Guild raises no event.
        if (type != CurrentBoardType)
        {
            CurrentBoardType = type;
            OnRequestChangeBoard(CurrentBoardType);
            _UpdateActiveIcon();
        }
    }

    private void _UpdateActiveIcon()
    {
        // The highlight is matched by index. GreenMarket (4) activates button 4 and deactivates
        // the other five. Each button needs a CUGUIButtonSpriteActive component.
        int value = (int)CurrentBoardType;

        for (int i = 0; i < ListButtons.Count; i++)
        {
            CUGUIButtonSpriteActive btn = ListButtons[i].GetComponent<CUGUIButtonSpriteActive>();

            if (value == i)
                btn.SetActive(true);
            else
                btn.SetActive(false);
        }
    }

    public void OnNormalClick(PointerEventData arg0)
    {
        _RequestChangeBoard(EBoardType.Normal);
    }

    public void OnAssaultClick(PointerEventData arg0)
    {
        _RequestChangeBoard(EBoardType.Arena);
    }

    public void OnCrusadeClick(PointerEventData arg0)
    {
        _RequestChangeBoard(EBoardType.Moba);
    }

    public void OnGuildClick(PointerEventData arg0)
    {
        _RequestChangeBoard(EBoardType.Guild);
    }

    public void OnGreenMarketClick(PointerEventData arg0)
    {
        _RequestChangeBoard(EBoardType.GreenMarket);
    }

    public void OnBlackMarketClick(PointerEventData arg0)
    {
        _RequestChangeBoard(EBoardType.BlackMarket);
    }

    public void SetDefaultBoard(EBoardType defaultBoard = EBoardType.Normal)
    {
        // Unlike OnEnter, this neither raises OnRequestChangeBoard nor updates the highlight. It
        // also sets DefaultBoard, so the next OnEnter(true) opens this board.
        CurrentBoardType = DefaultBoard = defaultBoard;
        switch (CurrentBoardType)
        {
            case EBoardType.Normal:
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, true, true, true, false, false, false, false, false, false);
                break;
            case EBoardType.Arena:
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, false, false, true, false, false, false, false, false);
                break;
            case EBoardType.Moba:
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, false, false, false, true, false, false, false, false);
                break;
            case EBoardType.Guild:
                // Guild, GreenMarket and BlackMarket pass the same flags. Only Normal, Arena and
                // Moba turn on extra top-bar entries.
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, false, false, false, false, false, false, false, false);
                break;
            case EBoardType.GreenMarket:
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, false, false, false, false, false, false, false, false);
                break;
            case EBoardType.BlackMarket:
                CUGUIManager.Instance.HUDPanel.SetActiveTopBar(true, false, true, true, false, false, false, false, false, false, false, false, false);
                break;
            default:
                break;
        }
    }
}
