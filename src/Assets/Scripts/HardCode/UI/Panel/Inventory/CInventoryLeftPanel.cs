/*
 * Drives the inventory's left tab bar. It finds five tab buttons under a "LeftBar" child, binds
 * their clicks while the panel is shown, and turns each click into a board type. A change is
 * reported through OnRequestChangeBoard, and the matching button's sprite is switched on. Call
 * OnInit once, then pair each OnEnter with OnInvisible, because OnEnter adds listeners and
 * OnInvisible strips them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class CInventoryLeftPanel
{
	public enum EBoardType
    {
        Consumable,
        Equipable,
        SoulStone,
        Gem,
        Recipe,
        Material
    }

    /// <summary>
    /// Raised without a null check, so a handler must be attached before OnEnter runs with
    /// setDefaultPanel true and before any tab is clicked.
    /// </summary>
    public event Action<EBoardType> OnRequestChangeBoard;
    public EBoardType CurrentBoardType { get; private set; }

    private GameObject ParentPanel;
    private CUGUIButton mConsumable;
    private CUGUIButton mEquipable;
    private CUGUIButton mSoulStone;
    private CUGUIButton mGem;
    private CUGUIButton mRecipe;
    /// <summary>
    /// Board restored on every OnEnter that asks for the default. With the default argument,
    /// re-entering shows Equipable again whatever tab was open before.
    /// </summary>
    private EBoardType DefaultBoard;
    private List<CUGUIButton> ListButtons = new  List<CUGUIButton>();

    public CInventoryLeftPanel(GameObject parent, EBoardType defaultBoard = EBoardType.Equipable)
    {
        ParentPanel = parent;
        CurrentBoardType = DefaultBoard = defaultBoard;
    }

    public void OnInit()
    {
        GameObject goLeftBoard = CGameUtility.FindObject(ParentPanel, "LeftBar");

        mConsumable = CGameUtility.FindObject(goLeftBoard, "Use").GetComponent<CUGUIButton>();
        mEquipable = CGameUtility.FindObject(goLeftBoard, "Equip").GetComponent<CUGUIButton>();
        mSoulStone = CGameUtility.FindObject(goLeftBoard, "Stone").GetComponent<CUGUIButton>();
        mGem = CGameUtility.FindObject(goLeftBoard, "Gem").GetComponent<CUGUIButton>();
        mRecipe = CGameUtility.FindObject(goLeftBoard, "Recipe").GetComponent<CUGUIButton>();
    }

    public void OnEnter(bool setDefaultPanel = true)
    {
        mConsumable.OnButtonClick.AddListener(OnConsumableClick);
        mEquipable.OnButtonClick.AddListener(OnEquipableClick);
        mSoulStone.OnButtonClick.AddListener(OnSoulStoneClick);
        mGem.OnButtonClick.AddListener(OnGemClick);
        mRecipe.OnButtonClick.AddListener(OnGemTableClick);

        // The list is rebuilt in enum order, Consumable 0 through Recipe 4, because
        // _UpdateActiveIcon lights the button whose list index equals the board's enum value.
        ListButtons.Clear();
        ListButtons.Add(mConsumable);
        ListButtons.Add(mEquipable);
        ListButtons.Add(mSoulStone);
        ListButtons.Add(mGem);
        ListButtons.Add(mRecipe);

        if (setDefaultPanel)
        {
            CurrentBoardType = DefaultBoard;
            OnRequestChangeBoard(CurrentBoardType);
            _UpdateActiveIcon();
        }
    }

    public void OnInvisible()
    {
        for (int i = 0; i < ListButtons.Count; ++i)
        {
            ListButtons[i].OnButtonClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Clicking the tab that is already current does nothing, so the event and icon refresh fire
    /// only on a real change.
    /// </summary>
    private void _RequestChangeBoard(EBoardType type)
    {
        if (type != CurrentBoardType)
        {
            CurrentBoardType = type;
            OnRequestChangeBoard(CurrentBoardType);
            _UpdateActiveIcon();
        }
    }

    private void _UpdateActiveIcon()
    {
        // Example: Gem is 3, so only ListButtons[3] (mGem) is set active; Material is 5, past the
        // five entries, so every button ends up inactive.
        int boardIndex = (int)CurrentBoardType;
        for(int i = 0; i < ListButtons.Count; ++i)
        {
            CUGUIButtonSpriteActive btn = ListButtons[i].GetComponent<CUGUIButtonSpriteActive>();
            if (boardIndex == i)
            {
                btn.SetActive(true);
            }
            else
            {
                btn.SetActive(false);
            }
        }
    }

    private void OnConsumableClick(PointerEventData arg0)
    {
        _RequestChangeBoard(EBoardType.Consumable);
    }

    private void OnEquipableClick(PointerEventData arg0)
    {
         _RequestChangeBoard(EBoardType.Equipable);
    }

    private void OnSoulStoneClick(PointerEventData arg0)
    {
         _RequestChangeBoard(EBoardType.SoulStone);
    }

    private void OnGemClick(PointerEventData arg0)
    {
         _RequestChangeBoard(EBoardType.Gem);
    }

    private void OnGemTableClick(PointerEventData arg0)
    {
         _RequestChangeBoard(EBoardType.Recipe);
    }

    private void OnMaterialClick(PointerEventData arg0)
    {
         _RequestChangeBoard(EBoardType.Material);
    }
}
