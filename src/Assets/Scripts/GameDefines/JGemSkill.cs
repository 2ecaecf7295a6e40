/*
 * Keeps, for one skill id, a set of named conditions, each holding a list of detail values split
 * from a comma-separated string.
 */
using UnityEngine;
using System.Collections.Generic;


public class JGemSkill{
    #region Variables
    private string m_strID = string.Empty;
    private Dictionary<string, string[]> m_pFilter;
    #endregion

    #region Public
    public JGemSkill(string strID) 
    {
        m_strID = strID;
        m_pFilter = new Dictionary<string, string[]>();
    }

    public void AddCondition(string condition, string detail) 
    {
        if (m_pFilter == null) return;
        if (condition.Length <= 0) return;
        if (detail.Length <= 0) return;

        if (!m_pFilter.ContainsKey(condition)) 
            m_pFilter.Add (condition, null);
        // Spaces are removed before splitting, so "a, b ,c" becomes a, b and c. Empty pieces, such
        // as those from ",,", are kept, and a repeated condition replaces its old list.
        m_pFilter[condition] = detail.Replace(" ",string.Empty).Split(new char[] {','});
    }

    public void RemoveCondition(string condition) 
    {
        if (m_pFilter == null) return;
        if (condition.Length <= 0) return;

        // Removing a condition that is absent does nothing.
        if (m_pFilter.ContainsKey(condition))
            m_pFilter.Remove(condition);
    }

    public void ResetFilter() 
    {
        // Keeps the existing dictionary instance when there is one, and creates it only if it is
        // missing.
        if (m_pFilter == null)
            m_pFilter = new Dictionary<string, string[]> ();
        else
            m_pFilter.Clear ();
    }
    #endregion Public
}
