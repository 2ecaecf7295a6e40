/*
 * Describes an arena node layout: a time limit, a move distance, and spawn positions for the
 * attacking and defending teams.
 */
using UnityEngine;

using System.Collections.Generic;

public class CArenaNodeConfig {
    float m_fLimitedTime;

    float m_fMoveDistance;

    /// <summary>
    /// Both position lists start null and are stored exactly as given, so changes the caller makes
    /// to them later show here.
    /// </summary>
    List<Vector3> m_lstPosTeamAttack;

    List<Vector3> m_lstPosTeamDefense;

    public float LimitedTime {
        get { return m_fLimitedTime; }
        set { m_fLimitedTime = value; }
    }

    public float MoveDistance {
        get { return m_fMoveDistance; }
        set { m_fMoveDistance = value; }
    }

    public List<Vector3> ListPosTeamAttack {
        get { return m_lstPosTeamAttack; }
        set { m_lstPosTeamAttack = value; }
    }

    public List<Vector3> ListPosTeamDefense {
        get { return m_lstPosTeamDefense; }
        set { m_lstPosTeamDefense = value; }
    }
}
