/*
 * Describes a stage as an array of nodes, each with an index, ID, type, scene, map position, the
 * indexes it unlocks and a reward. Both NodeInfo constructors go through Init, which copies the
 * unlocked indexes into a new array.
 */
using MOBA;
using UnityEngine;

/// <summary>
/// 关卡信息
/// </summary>
public class CStageConfig
{
    public class NodeInfo
    {
        private int m_nIndex;
        private string m_sID; // 工作台ID
        private ENodeType m_eNodeType; // 工作台类型
        private string m_sSceneID; // 場景ID
        private Vector2 m_v2Position; // 工作台地圖上位置
        private int[] m_nUnlockedIndexes; // 通過指定工作台後解鎖的工作台列表
        private CRewardConfig m_pReward; // 奖励配置

        public NodeInfo(NodeInfo node)
        {
            // Reads the source's reward field directly; the CRewardConfig object itself is shared,
            // not copied.
            Init(node.Index, node.ID, node.Type, node.SceneID, node.Position, node.UnlockedIndexes, node.m_pReward);
        }

        public NodeInfo(int index, string id, ENodeType nodeType, string sceneID, Vector2 position, int[] unlockedIndexes, CRewardConfig reward)
        {
            Init(index, id, nodeType, sceneID, position, unlockedIndexes, reward);
        }

        private void Init(int index, string id, ENodeType nodeType, string sceneID, Vector2 position, int[] unlockedIndexes, CRewardConfig reward)
        {
            m_nIndex = index;
            m_sID = id;
            m_eNodeType = nodeType;
            m_sSceneID = sceneID;
            m_v2Position = position;
            m_pReward = reward;
            // A null list becomes an empty array, so UnlockedIndexes is never null.
            if (unlockedIndexes != null)
            {
                m_nUnlockedIndexes = new int[unlockedIndexes.Length];
                for (int i = 0; i < m_nUnlockedIndexes.Length; i++)
                {
                    m_nUnlockedIndexes[i] = unlockedIndexes[i];
                }
            }
            else
            {
                m_nUnlockedIndexes = new int[0];
            }
        }

        public int Index
        {
            get { return m_nIndex; }
        }

        public string ID
        {
            get { return m_sID; }
        }

        public string SceneID
        {
            get { return m_sSceneID; }
        }

        public Vector2 Position
        {
            get { return m_v2Position; }
        }

        public ENodeType Type
        {
            get { return m_eNodeType; }
        }

        public int[] UnlockedIndexes
        {
            get { return m_nUnlockedIndexes; }
        }

        public CRewardConfig Reward
        {
            get { return m_pReward; }
        }
    }

    /// <summary>
    /// Null until Nodes is assigned.
    /// </summary>
    private NodeInfo[] m_pNodes;

    public CStageConfig()
    {
    }

    public NodeInfo[] Nodes
    {
        get { return m_pNodes; }
        set { m_pNodes = value; }
    }
}
