/*
 * Base for boards on a hero upgrade screen. Subclasses override the empty lifecycle hooks and show
 * or hide their own Board. The selected character is resolved from a cached index that covers
 * heroes first, then pets. Raising the grade-up event notifies listeners and then clears that
 * character's additional attributes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CHeroInfoBaseBoard
{
    protected GameObject ParentPanel = null;
    protected GameObject Board = null;
    public event Action OnGradeUp = null;

    public CHeroInfoBaseBoard(GameObject parent, CUGUIBase uguiBase)
    {
        ParentPanel = parent;
        // OnInit runs inside the base constructor, so overrides run before any derived constructor
        // body and must not depend on state set there.
        OnInit();
    }

    public virtual void OnInit()
    {

    }

    public virtual void OnEnter()
    {

    }

    public virtual void OnUpdateUGUI(float deltaTime)
    {

    }

    public virtual void OnInvisible()
    {

    }

    public virtual void SetActive(bool val)
    {
        if(val)
        {
            Board.SetActive(true);
        }
        else
        {
            Board.SetActive(false);
        }
    }

    protected void RaiseOnGradeUpEvent()
    {
        if (OnGradeUp != null)
        {
            OnGradeUp();

            // Attributes are cleared only when a listener exists, and only after every listener
            // has run.
            if (GetChosenChar().AdditionalData != null)
            {
                GetChosenChar().AdditionalData.RemoveAttributes();
            }
        }
    }

    public int GetChosenHeroIndex()
    {
        return CUserCache.MemCache_CharacterSelectionIndex;
    }

    public JCharacter GetChosenChar()
    {
        // With 3 heroes, index 4 maps to ListPet[1], while indexes 0 to 2 read ListHero.
        if (CUserCache.MemCache_CharacterSelectionIndex >= JUserProfile.Instance.ListHero.Count)
        {
            return JUserProfile.Instance.ListPet[CUserCache.MemCache_CharacterSelectionIndex - JUserProfile.Instance.ListHero.Count];
        }

        return JUserProfile.Instance.ListHero[CUserCache.MemCache_CharacterSelectionIndex];
    }

    public JCharacterInfo GetChosenCharInfo()
    {
        return GetChosenChar().Info;
    }

    public int GetChosenCharCurrentGrade()
    {
        return GetChosenChar().Grade;
    }

    public string[] GetCurrentGradeItemList()
    {
        return GetChosenCharInfo().GetGradeItemIDs(GetChosenCharCurrentGrade());
    }

    public string[] GetItemListByGrade(int grade)
    {
        return GetChosenCharInfo().GetGradeItemIDs(grade);
    }
}
