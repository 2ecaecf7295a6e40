/*
 * Plain holder for three per-node lookups keyed by string: a detail dictionary, an enemy power
 * string and an integer power. It has no logic, and each property is null until a caller assigns
 * it.
 */
using System.Collections.Generic;

public class CNodeDifficultyConfig
{
    private Dictionary<string, Dictionary<string, object>> mNodeDetailInfo;
    private Dictionary<string, string> mNodeEnemyPowerDic;
    private Dictionary<string, int> mNodePower;

    //constructor
    public CNodeDifficultyConfig()
    {
    }

    public Dictionary<string, Dictionary<string, object>> NodeDetailInfo
    {
        get { return mNodeDetailInfo; }
        set { mNodeDetailInfo = value; }
    }

    public Dictionary<string, int> NodePower
    {
        get { return mNodePower; }
        set { mNodePower = value; }
    }

    public Dictionary<string, string> NodeEnemyPowerDic
    {
        get { return mNodeEnemyPowerDic; }
        set { mNodeEnemyPowerDic = value; }
    }

}
