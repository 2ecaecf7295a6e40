/*
 * Holds the data for a campaign match: version, random seed, match id, node info, and the selected
 * heroes and pets. The heroes and pets are built from id arrays through the two setter methods.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CCampaignMatchInfo {
    int mVersion;
    int mRandomSeed;
    string mMatchID;

    JNodeInfo mNodeInfo;
    
    List<CNodeCharacterInfo> mListSelectedHero;

    List<CNodeCharacterInfo> mListSelectedPet;

    public int Version {
        get { return mVersion; }
        set { mVersion = value; }
    }

    public string MatchID {
        get { return mMatchID; }
        set { mMatchID = value; }
    }

    public int RandomSeed {
        get { return mRandomSeed; }
        set { mRandomSeed = value; }
    }

    public JNodeInfo NodeInfo {
        get { return mNodeInfo; }
        set { mNodeInfo = value; }
    }

    public List<CNodeCharacterInfo> SelectedHeroes {
        get { return mListSelectedHero; }
        set { mListSelectedHero = value; }
    }

    public List<CNodeCharacterInfo> SelectedPets {
        get { return mListSelectedPet; }
        set { mListSelectedPet = value; }
    }

    /// <summary>
    /// Creates the list or clears it, then adds one new CNodeCharacterInfo per id in array order,
    /// each with String.Empty as its second argument. For example, ids {"a","b"} leaves two
    /// entries. A null ids leaves the list empty, not null.
    /// </summary>
    public void SetSelectedHeroes(string[] ids) {
        if(mListSelectedHero == null) {
            mListSelectedHero = new List<CNodeCharacterInfo>();
        }
        else {
            mListSelectedHero.Clear();
        }

        if(ids == null) return;
        for(int i = 0; i < ids.Length; ++i) {
            mListSelectedHero.Add(new CNodeCharacterInfo(ids[i], String.Empty));
        }
    }

    /// <summary>
    /// Works the same way as SetSelectedHeroes but fills the pet list, which is kept apart from the
    /// hero list.
    /// </summary>
    public void SetSelectedPets(string[] ids) {
        if(mListSelectedPet == null) {
            mListSelectedPet = new List<CNodeCharacterInfo>();
        }
        else {
            mListSelectedPet.Clear();
        }

        if(ids == null) return;
        for(int i = 0; i < ids.Length; ++i) {
            mListSelectedPet.Add(new CNodeCharacterInfo(ids[i], String.Empty));
        }
    }
}
