using UnityEngine;
using System.Collections.Generic;

public class JDailySignInInfo
{
    private string mTrackingID;
    private string mRewardID;
    private string mAvatarID;

    /// <summary>
    /// JDailySignInInfo
    /// </summary>
    public JDailySignInInfo()
    {
    }
    
    /// <summary>
    /// TrackingID
    /// </summary>
    public string TrackingID
    {
        get { return mTrackingID; }
    }
    
    /// <summary>
    /// RewardID
    /// </summary>
    public string RewardID
    {
        get { return mRewardID; }
    }
    
    /// <summary>
    /// Load info from database
    /// </summary>
    /// <param name="data">The data.</param>
    public void LoadJSON(Dictionary<string, object> data)
    {
        // Only TrackingID and RewardID are read. An absent key leaves its field as it was, null on
        // a fresh instance.
        if (data.ContainsKey("TrackingID"))
        {
            mTrackingID = data["TrackingID"].ToString();
        }
        if (data.ContainsKey("RewardID"))
        {
            mRewardID = data["RewardID"].ToString();
        }
    }
}
