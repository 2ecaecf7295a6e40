/*
 * Holds one row of skill level configuration: the gold a level costs, its tracking ID for
 * analytics, and a skill ID. LoadJSON sets only the keys present in the data, so missing ones stay
 * null or 0.
 */
using System.Collections.Generic;


public class JSkillLevelInfo
{
    public string SkillID { get; private set; }
    public string TrackingID { get; private set; }
    public int Level { get; private set; }
    public int RequiredGold { get; private set; }

    public JSkillLevelInfo()
	{
	}

    public void LoadJSON(Dictionary<string, object> data)
	{
        if (data.ContainsKey("SkillID"))
        {
            SkillID = data["SkillID"].ToString();
        }
        if (data.ContainsKey("Level"))
        {
            Level = int.Parse(data["Level"].ToString());
        }
        if (data.ContainsKey("RequiredGold"))
        {
            RequiredGold = int.Parse(data["RequiredGold"].ToString());
        }
        if (data.ContainsKey("TrackingID"))
        {
            TrackingID = data["TrackingID"].ToString();
        }
	}
}
