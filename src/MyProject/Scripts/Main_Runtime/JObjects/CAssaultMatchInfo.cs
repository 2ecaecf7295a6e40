/*
 * Holds the data for an assault match: version, random seed, match id, defending node name, node
 * info and a list of selected indices.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAssaultMatchInfo {
    
    int mVersion;
    
    int mRandomSeed;
    
    string mMatchID;

    string mDefenseNode;

    JNodeInfo mNodeInfo;


    public int Version {
        get { return mVersion; }
        set { mVersion = value; }
    }

    public int RandomSeed {
        get { return mRandomSeed; }
        set { mRandomSeed = value; }
    }

    public string MatchID {
        get { return mMatchID; }
        set { mMatchID = value; }
    }

    public string DefenseNode {
        get { return mDefenseNode; }
        set { mDefenseNode = value; }
    }

    public JNodeInfo NodeInfo {
        get { return mNodeInfo; }
        set { mNodeInfo = value; }
    }

    /// <summary>
    /// Created with the object so SetSelectedIndexes can call Clear without a null check. That call
    /// needs this property to be non-null and indexes to be a non-null array.
    /// </summary>
    List<int> mListSelectedIndex = new List<int>();
    public List<int> ListSelectedIndex {
        get { return mListSelectedIndex; }
        set { mListSelectedIndex = value; }
    }

    /// <summary>
    /// Replaces the contents of the existing list rather than swapping in a new one, so earlier
    /// references to the list see the new indices.
    /// </summary>
    public void SetSelectedIndexes(int[] indexes) {
        mListSelectedIndex.Clear();
        mListSelectedIndex.AddRange(indexes);
    }
}
