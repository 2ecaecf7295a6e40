using System.Collections.Generic;

/// <summary>
/// The player actions waiting for JAccount.FlushAction, in the order they were added.
/// </summary>
internal class JOnlineActionList
{
    private List<JOnlineAction> mActions = new List<JOnlineAction>();

    public void AddAction(JOnlineAction action)
    {
        if (action != null)
        {
            mActions.Add(action);
        }
    }

    public int GetActionCount()
    {
        return mActions.Count;
    }

    public JOnlineAction GetAction(int index)
    {
        return mActions[index];
    }

    /// <summary>
    /// Forgets the actions once they are sent.
    /// </summary>
    public void Flush()
    {
        mActions.Clear();
    }
}
