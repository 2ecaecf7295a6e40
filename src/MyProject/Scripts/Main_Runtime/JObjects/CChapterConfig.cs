/// <summary>
/// Describes a chapter by index, name and an array of stages. Each StageInfo takes its index,
/// required level, node and stage energy costs and reward only through its constructor and exposes
/// them read-only, so a stage cannot be changed after it is built.
/// </summary>
public class CChapterConfig {
    int m_nIndex;

    string m_sName;

    StageInfo[] m_pStages;

    public int Index {
        get { return m_nIndex; }
        set { m_nIndex = value; }
    }

    public string Name {
        get { return m_sName; }
        set { m_sName = value; }
    }

    public StageInfo[] Stages {
        get { return m_pStages; }
        set { m_pStages = value; }
    }

    public class StageInfo {
        int m_nIndex;
        public int Index {
            get { return m_nIndex; }
        }

        int m_nRequiredLevel;
        public int RequiredLevel {
            get { return m_nRequiredLevel; }
        }

        int m_nNodeEnergy;
        public int NodeEnergy {
            get { return m_nNodeEnergy; }
        }

        int m_nStageEnergy;
        public int StageEnergy {
            get { return m_nStageEnergy; }
        }

        CRewardConfig m_pReward;
        public CRewardConfig Reward {
            get { return m_pReward; }
        }

        public StageInfo(int index, int requiredLevel, int nodeEnergy, int stageEnergy, CRewardConfig reward) {
            m_nIndex = index;
            m_nRequiredLevel = requiredLevel;
            m_nNodeEnergy = nodeEnergy;
            m_nStageEnergy = stageEnergy;
            m_pReward = reward;
        }
    }
}
