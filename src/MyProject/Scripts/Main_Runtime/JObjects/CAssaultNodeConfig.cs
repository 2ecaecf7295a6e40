/*
 * Describes an assault node layout: attacker and defender spawn positions, assistant positions
 * keyed by a direction string, and single tower and cannon positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAssaultNodeConfig {
    List<Vector3> mListPosAttacker;
    List<Vector3> mListPosDefender;
    Dictionary<string, Vector3> mListPosAssistant;
    Vector3 mPosTower;
    Vector3 mPosCannon;

    public List<Vector3> ListPosAttacker {
        get { return mListPosAttacker; }
        set { mListPosAttacker = value; }
    }

    public List<Vector3> ListPosDefender {
        get { return mListPosDefender; }
        set { mListPosDefender = value; }
    }

    public Dictionary<string, Vector3> ListPosAssistant {
        get { return mListPosAssistant; }
        set { mListPosAssistant = value; }
    }

    public Vector3 PosTower {
        get { return mPosTower; }
        set { mPosTower = value; }
    }

    public Vector3 PosCannon {
        get { return mPosCannon; }
        set { mPosCannon = value; }
    }

    /// <summary>
    /// ListPosAssistant must be set before this is called, because the field starts null. An
    /// unknown dir returns Vector3.zero, which looks the same as an assistant placed at the origin.
    /// </summary>
    public Vector3 GetPosAssistant(string dir) {
        if(mListPosAssistant.ContainsKey(dir)) {
            return mListPosAssistant[dir];
        }

        return Vector3.zero;
    }
}
