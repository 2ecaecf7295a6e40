/*
 * Lets the player toggle owned heroes in a pooled grid and shares the pick through the user cache
 * and OnComplete. OnInit finds the panel and its widgets once, creating the panel if needed.
 * OnEnter wires the buttons, restores the last pick, fills the grid and redraws it. OnExit unwires
 * everything and returns the pooled items. The shared state is mListPicked: every click changes
 * it, and _RefreshPicked redraws the selection, dimming, label and confirm button from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Multiplayer test: pick the heroes to play with among the owned ones.
/// Confirm raises OnComplete with their IDs joined by ',' ("h1,h13,h6") and keeps them as the next default.
/// </summary>
public class CMPPickHeroPopup : CUGUIBase
{
    private const int MAX_HERO = 3;
    private const string HERO_ITEM = "SampleHeroV2";
    private const string CACHE_KEY = "TestMPHERO";

    private CUGUIButton mDim;
    private CUGUIButton mExit;
    private CUGUIButtonBasic mConfirm;
    private Text mPicked;
    private GameObject mGrid;

    private List<CUGUIButtonCharacter> mListHero = new List<CUGUIButtonCharacter>();
    private List<string> mListPicked = new List<string>();

    public event Action<string> OnComplete;

    public CMPPickHeroPopup(int id, string name, CUGUIManager.UGUIState state) : base(id, name, state, string.Empty)
    {
    }

    //--------------------------------------------------------------
    public override void OnInit()
    {
        base.OnInit();

        ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "MPPickHeroPopup");
        // If the panel is not under PopupPanel yet, it is created and looked up again, because
        // every lookup below assumes it exists.
        if (ParentPanel == null)
        {
            OnCreate("MPPickHeroPopup");
            ParentPanel = CGameUtility.FindObjectChild(PopupPanel, "MPPickHeroPopup");
        }

        mDim = CGameUtility.FindObjectChild(ParentPanel, "Dim").GetComponent<CUGUIButton>();

        GameObject bg = CGameUtility.FindObjectChild(ParentPanel, "BG");
        mGrid = CGameUtility.FindObject(bg, "Grid");
        mPicked = CGameUtility.FindObjectChild(bg, "Picked").GetComponent<Text>();
        mConfirm = CGameUtility.FindObjectChild(bg, "Confirm").GetComponent<CUGUIButtonBasic>();
        mExit = CGameUtility.FindObjectChild(bg, "Exit").GetComponent<CUGUIButton>();
    }

    public override void OnEnter()
    {
        ParentPanel.SetActive(true);

        mDim.OnButtonClick.AddListener(OnClickClose);
        mExit.OnButtonClick.AddListener(OnClickClose);
        mConfirm.OnButtonClick.AddListener(OnClickConfirm);

        _LoadPicked();
        _LoadHeroes();
        _RefreshPicked();
    }

    public override void OnExit()
    {
        mDim.OnButtonClick.RemoveAllListeners();
        mExit.OnButtonClick.RemoveAllListeners();
        mConfirm.OnButtonClick.RemoveAllListeners();

        // Returning the pooled items and clearing the list lets the next OnEnter rebuild the grid.
        // Without this, _LoadHeroes would append a second copy of every hero each time the popup
        // reopens.
        for (int i = 0; i < mListHero.Count; i++)
        {
            mListHero[i].OnButtonClick.RemoveAllListeners();
            CPoolerManager.Instance.Return(mListHero[i].gameObject);
        }
        mListHero.Clear();
    }

    //--------------------------------------------------------------
    private void OnClickClose(PointerEventData arg0)
    {
        State = CUGUIManager.UGUIState.OnExit;
    }

    private void OnClickHero(PointerEventData arg0)
    {
        CUGUIButtonCharacter hero = arg0.pointerPress.GetComponent<CUGUIButtonCharacter>();
        if (hero == null || hero.Data == null)
        {
            return;
        }

        string heroID = hero.Data._ID;
        // A picked hero is unpicked on click. An unpicked one is added only while fewer than
        // MAX_HERO are picked, so clicking a fourth hero only triggers the refresh.
        if (mListPicked.Contains(heroID))
        {
            mListPicked.Remove(heroID);
        }
        else if (mListPicked.Count < MAX_HERO)
        {
            mListPicked.Add(heroID);
        }

        _RefreshPicked();
    }

    private void OnClickConfirm(PointerEventData arg0)
    {
        // With nothing picked, confirming does nothing and the popup stays open; _RefreshPicked
        // also disables the button in that case.
        if (mListPicked.Count == 0)
        {
            return;
        }

        string heroes = string.Join(",", mListPicked.ToArray());
        CUserCache.SetCustomData(CACHE_KEY, heroes);

        if (OnComplete != null)
        {
            OnComplete(heroes);
        }

        State = CUGUIManager.UGUIState.OnExit;
    }

    //--------------------------------------------------------------
    // The last pick, kept by the heroes the player still owns
    private void _LoadPicked()
    {
        mListPicked.Clear();
        // Example: a cached "h1, h13,,h99" splits into "h1", " h13" and "h99", with the empty
        // entry removed. After Trim, "h99" is dropped if the profile has no such hero. Duplicates
        // and entries after the third kept one are skipped. An empty cache yields no entries.
        string[] heroIDs = CUserCache.GetCustomData(CACHE_KEY, string.Empty).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < heroIDs.Length && mListPicked.Count < MAX_HERO; i++)
        {
            string heroID = heroIDs[i].Trim();
            if (JUserProfile.Instance.GetHero(heroID) != null && !mListPicked.Contains(heroID))
            {
                mListPicked.Add(heroID);
            }
        }
    }

    private void _LoadHeroes()
    {
        List<JCharacter> heroes = JUserProfile.Instance.GetListHero();
        for (int i = 0; i < heroes.Count; i++)
        {
            GameObject item = CPoolerManager.Instance.UseUGUI(HERO_ITEM);
            item.transform.SetParent(mGrid.transform, false);

            CUGUIButtonCharacter hero = item.GetComponent<CUGUIButtonCharacter>();
            hero.Init(false);
            hero.SetData(heroes[i]);
            // Old listeners are removed before adding OnClickHero, since a pooled item may still
            // carry a handler from an earlier use.
            hero.OnButtonClick.RemoveAllListeners();
            hero.OnButtonClick.AddListener(OnClickHero);
            mListHero.Add(hero);
        }
    }

    private void _RefreshPicked()
    {
        for (int i = 0; i < mListHero.Count; i++)
        {
            bool isPicked = mListPicked.Contains(mListHero[i].Data._ID);
            mListHero[i].SetSelected(isPicked);
            // Once MAX_HERO heroes are picked, every unpicked hero is dimmed because it can no
            // longer be added.
            mListHero[i].SetDim(!isPicked && mListPicked.Count >= MAX_HERO);
        }

        // Example: with "h1" and "h6" picked, the label reads "2/3  h1,h6".
        mPicked.text = mListPicked.Count + "/" + MAX_HERO + "  " + string.Join(",", mListPicked.ToArray());

        mConfirm.SetEnable(mListPicked.Count > 0);
        mConfirm.SetGray(mListPicked.Count == 0);
    }
}
