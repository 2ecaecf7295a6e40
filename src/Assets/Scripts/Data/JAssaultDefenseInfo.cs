/*
 * Describes the defense layout of the assault mode as read from a data dictionary: a level, a
 * checking time, assistance tuning entries, the attack node keys, and a description for each
 * defense node. LoadJSON fills the lists, and GetDefenseNodeInfo then finds a node description by
 * its key. Links between nodes arrive as strings separated by '|', and paired values inside them
 * use '_' between the node key and the second field.
 */
using System.Collections.Generic;

public class JAssaultDefenseInfo
{
    private int mLevel;
    private int mCheckingTime;
    private List<AssistanceInfo> mListAssistanceInfo = new List<AssistanceInfo>();
    private List<DefenseNodeInfo> mListDefenseNodeInfo = new List<DefenseNodeInfo>();
    private List<string> mListAttackNode = new List<string>();

    public JAssaultDefenseInfo()
    {
    }

    public int _Level { get { return mLevel; } }
    public int CheckingTime { get { return mCheckingTime; } }
    public List<AssistanceInfo> ListAssistanceInfo { get { return mListAssistanceInfo; } }
    public List<string> ListAttackNode { get { return mListAttackNode; } }
    public List<DefenseNodeInfo> ListDefenseNodeInfo { get { return mListDefenseNodeInfo; } }

    /// <summary>
    /// Returns the first description whose _Node equals the key, or null.
    /// </summary>
    public DefenseNodeInfo GetDefenseNodeInfo(string node)
    {
        for (int i = 0; i < mListDefenseNodeInfo.Count; i++)
        {
            if (mListDefenseNodeInfo[i]._Node == node)
                return mListDefenseNodeInfo[i];
        }
        return null;
    }

    /// <summary>
    /// Appends to the existing lists without clearing them, so loading twice duplicates every
    /// entry; level and checking time keep their old values when their key is absent.
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        if (data.ContainsKey("_Level"))
            mLevel = int.Parse(data["_Level"].ToString());
        if (data.ContainsKey("CheckingTime"))
            mCheckingTime = int.Parse(data["CheckingTime"].ToString());
        if (data.ContainsKey("ListAssistance"))
        {
            List<object> list = (List<object>)data["ListAssistance"];
            for (int i = 0; i < list.Count; i++)
                mListAssistanceInfo.Add(new AssistanceInfo((Dictionary<string, object>)list[i]));
        }
        // There is no empty check here: String.Split on an empty string yields one empty element,
        // so an empty value adds a single "" node key.
        if (data.ContainsKey("ListAttackNode"))
            mListAttackNode.AddRange(data["ListAttackNode"].ToString().Split('|'));
        if (data.ContainsKey("ListDefenseNode"))
        {
            List<object> list = (List<object>)data["ListDefenseNode"];
            for (int i = 0; i < list.Count; i++)
                mListDefenseNodeInfo.Add(new DefenseNodeInfo((Dictionary<string, object>)list[i]));
        }
    }

    /// <summary>
    /// Assistance tuning values; a value whose key is absent stays 0. float.Parse follows the
    /// current culture's decimal separator.
    /// </summary>
    public class AssistanceInfo
    {
        public AssistanceInfo(Dictionary<string, object> data)
        {
            if (data.ContainsKey("TotalUnit"))
                TotalUnit = int.Parse(data["TotalUnit"].ToString());
            if (data.ContainsKey("PercentOrigin"))
                PercentOrigin = float.Parse(data["PercentOrigin"].ToString());
            if (data.ContainsKey("PercentPerNumCheck"))
                PercentPerNumCheck = float.Parse(data["PercentPerNumCheck"].ToString());
            if (data.ContainsKey("PercentPerDeadTeammate"))
                PercentPerDeadTeammate = float.Parse(data["PercentPerDeadTeammate"].ToString());
        }

        public int TotalUnit { get; private set; }
        public float PercentOrigin { get; private set; }
        public float PercentPerNumCheck { get; private set; }
        public float PercentPerDeadTeammate { get; private set; }
    }

    public class DefenseNodeInfo
    {
        public DefenseNodeInfo(Dictionary<string, object> data)
        {
            if (data.ContainsKey("_Node"))
                _Node = data["_Node"].ToString();
            if (data.ContainsKey("NodeID"))
                NodeID = int.Parse(data["NodeID"].ToString());
            // HasValue skips absent or empty keys, so these arrays stay null rather than holding
            // one empty string.
            if (HasValue(data, "BeAttackedByNodes"))
                BeAttackedByNodes = data["BeAttackedByNodes"].ToString().Split('|');
            if (HasValue(data, "RequiredNodes"))
                RequiredNodes = data["RequiredNodes"].ToString().Split('|');
            if (HasValue(data, "UnlockNodes"))
                UnlockNodes = data["UnlockNodes"].ToString().Split('|');
            if (HasValue(data, "AssistByNodes"))
            {
                // Each entry has the form node_direction; for example, "n1_a|n2_b" gives the two
                // pairs {n1, a} and {n2, b}. An entry without '_' makes parts[1] throw
                // IndexOutOfRangeException.
                string[] entries = data["AssistByNodes"].ToString().Split('|');
                AssistByNodes = new AssistedNode[entries.Length];
                for (int i = 0; i < entries.Length; i++)
                {
                    string[] parts = entries[i].Split('_');
                    // Elements of a struct array are variables, so assigning their fields here
                    // updates the stored element in place.
                    AssistByNodes[i].Node = parts[0];
                    AssistByNodes[i].Direction = parts[1];
                }
            }
            if (HasValue(data, "ExtraFuryForNodes"))
            {
                string[] entries = data["ExtraFuryForNodes"].ToString().Split('|');
                ExtraFuryForNodes = new ExtraFury[entries.Length];
                for (int i = 0; i < entries.Length; i++)
                {
                    // Same node_value layout, with the second part parsed as a float; for example,
                    // "n1_0.5" gives a Fury of 0.5.
                    string[] parts = entries[i].Split('_');
                    ExtraFuryForNodes[i].Node = parts[0];
                    ExtraFuryForNodes[i].Fury = float.Parse(parts[1]);
                }
            }
        }

        private static bool HasValue(Dictionary<string, object> data, string key)
        {
            return data.ContainsKey(key) && !data[key].ToString().Equals(string.Empty);
        }

        public string _Node { get; private set; }
        public int NodeID { get; private set; }
        public string[] BeAttackedByNodes { get; private set; }
        public string[] RequiredNodes { get; private set; }
        public string[] UnlockNodes { get; private set; }
        public AssistedNode[] AssistByNodes { get; private set; }
        public ExtraFury[] ExtraFuryForNodes { get; private set; }

        /// <summary>
        /// Value-type pairs stored directly in the arrays above.
        /// </summary>
        public struct AssistedNode
        {
            public string Node;
            public string Direction;
        }

        public struct ExtraFury
        {
            public string Node;
            public float Fury;
        }
    }
}
