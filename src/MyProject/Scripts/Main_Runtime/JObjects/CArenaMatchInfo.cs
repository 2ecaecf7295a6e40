/*
 * Carries the data for one arena match: version, random seed, match id, node info, the attacking
 * team's result and rank change, its characters and the opponent's info. Every property is a plain
 * get/set with no checks, and the character list stays null until it is set or
 * SetListCharacterTeamAttack runs.
 */
using UnityEngine;
using System.Collections.Generic;
using MOBA;

public class CArenaMatchInfo {
    int m_nVersion;
    int m_nRandomSeed;
    string m_sMatchID;
    JNodeInfo m_pNodeInfo;
    EMatchResult m_pTeamAttackResult;
    int m_nTeamAttackRankUp;
    List<JCharacter> m_lstCharacterTeamAttack;
    JArenaOpponentInfo m_pOpponentInfo;

    public int Version {
        get { return m_nVersion; }
        set { m_nVersion = value; }
    }

    public string MatchID {
        get { return m_sMatchID; }
        set { m_sMatchID = value; }
    }

    public int RandomSeed {
        get { return m_nRandomSeed; }
        set { m_nRandomSeed = value; }
    }

    public JNodeInfo NodeInfo {
        get { return m_pNodeInfo; }
        set { m_pNodeInfo = value; }
    }

    public EMatchResult TeamAttackResult {
        get { return m_pTeamAttackResult; }
        set { m_pTeamAttackResult = value; }
    }

    public int TeamAttackRankUp {
        get { return m_nTeamAttackRankUp; }
        set { m_nTeamAttackRankUp = value; }
    }

    public List<JCharacter> ListCharacterTeamAttack {
        get { return m_lstCharacterTeamAttack; }
        set { m_lstCharacterTeamAttack = value; }
    }

    public JArenaOpponentInfo OpponentInfo {
        get { return m_pOpponentInfo; }
        set { m_pOpponentInfo = value; }
    }

    /// <summary>
    /// If ids is null, the field ends up as an empty list. Otherwise the field takes the caller's
    /// list itself, not a copy. The Clear call only empties the previous list object, and any other
    /// holder of that object sees it emptied too.
    /// </summary>
    public void SetListCharacterTeamAttack(List<JCharacter> ids) {
        if (m_lstCharacterTeamAttack == null) 
        {
            m_lstCharacterTeamAttack = new List<JCharacter>();
        }
        else
        {
            m_lstCharacterTeamAttack.Clear();
        }

        if (ids == null) return;
        m_lstCharacterTeamAttack = ids;
    }
}
