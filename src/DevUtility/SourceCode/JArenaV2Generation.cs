/*
 * Parses an arena season record: its ID, begin and end times, and every key of the form
 * "Rank|from|to" as a reward bracket. Each bracket's value is parsed as a reward ID and looked up
 * in the data manager. The brackets are then ordered by their numeric lower bound.
 */
using JCore;
using System;
using System.Collections.Generic;

public class JArenaV2Generation
{
    public class RankReward
    {
        public string From { get; set; }
        public string To { get; set; }
        public int RewardID { get; set; }
        public JRewardInfo RewardInfo { get; set; }
    }

    public string GenerationID { get; private set; }
    public DateTime BeginTime { get; private set; }
    public DateTime EndTime { get; private set; }

    public List<RankReward> mRankReward = new List<RankReward>();

    public void LoadJson(Dictionary<string, object> data)
    {
        if (data.ContainsKey("GenerationID"))
        {
            GenerationID = data["GenerationID"].ToString();
        }
        if (data.ContainsKey("BeginTime"))
        {
            BeginTime = DateTime.Parse(data["BeginTime"].ToString());
        }
        if (data.ContainsKey("EndTime"))
        {
            EndTime = DateTime.Parse(data["EndTime"].ToString());
        }
        foreach (var pair in data)
        {
            string k = pair.Key;
            // A key like "Rank|11|50" splits into three parts, giving the bracket 11 to 50;
            // "GenerationID" splits into one part and is skipped.
            string[] arrDetail = k.Split(new char[] { '|' });
            if (arrDetail.Length == 3 && arrDetail[0] == "Rank")
            {
                RankReward rankReward = new RankReward();
                rankReward.From = arrDetail[1];
                rankReward.To = arrDetail[2];
                rankReward.RewardID = int.Parse(pair.Value.ToString());
                rankReward.RewardInfo = CDataManager.Instance.GetRewardInfo(rankReward.RewardID);

                // The list is never cleared here, so loading twice collects the brackets twice.
                mRankReward.Add(rankReward);
            }
        }
        mRankReward.Sort(CompareReward);
    }

    /// <summary>
    /// Compares the From values as integers rather than as text, so "3" comes before "20"; a From
    /// that is not a number throws when the list is sorted.
    /// </summary>
    private int CompareReward(RankReward x, RankReward y)
    {
        int a = int.Parse(x.From);
        int b = int.Parse(y.From);
        if (a < b)
        {
            return -1;
        }
        else if (a > b)
        {
            return 1;
        }
        return 0;
    }
}
