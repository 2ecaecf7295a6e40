/*
 * Holds the player's skill point quantity and a begin time stored as a long. The SkillPoint
 * currency info is fetched from CDataManager on first access and cached. SaveJSON writes the same
 * two keys that LoadJSON reads, and absent keys leave the current values.
 */
using UnityEngine;
using System.Collections.Generic;

public class JSkillPoint {
	
	private JCurrencyInfo mInfo;
	private long mBeginTime;
	private int mQuantity;
	
	public JSkillPoint() {
		
	}
	
	public JCurrencyInfo Info {
		get{
			// A null lookup result is not cached, so the lookup is retried on the next read.
			if(mInfo == null) {
				mInfo = CDataManager.Instance.GetCurrencyInfo("SkillPoint");
			}
			return mInfo;
		}
	}


	public long BeginTime {
		get{return mBeginTime;}
		set{mBeginTime = value;}
	}
	
	public int Quantity {
		get{return mQuantity;}
		set{mQuantity = value;}
	}
    
    public Dictionary<string, object> SaveJSON()
    {
        Dictionary<string, object> dict = new Dictionary<string,object>();
        dict["BeginTime"] = mBeginTime;
        dict["Quantity"] = mQuantity;
        return dict;
    }

	public void LoadJSON(Dictionary<string, object> data) {
		
		if(data.ContainsKey("BeginTime")) {
			mBeginTime = long.Parse(data["BeginTime"].ToString());
		}
		if(data.ContainsKey("Quantity")) {
			mQuantity = int.Parse(data["Quantity"].ToString());
		}
		
	}
}
