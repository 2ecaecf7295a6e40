/*
 * Mine state for three resource lines: gold, exp and gem. Each line has a begin time, a level and
 * a pass time. There is also an overall mine level and a list of pending gem rewards. Both
 * constructors set times to 0, levels to 1 and an empty reward list. The data constructor then
 * lets LoadJSON override only the keys it finds. Setters change single fields. SaveJSON writes the
 * state back under the same keys LoadJSON reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class JMine
{
	//! variables
	private Dictionary<string, object> mJsonData;
	private long m_beginGoldTime;
	private long m_beginExpTime;
	private long m_beginGemTime;
	private int m_MineLevel;
	private int m_GoldLevel;
	private int m_ExpLevel;
	private int m_GemLevel;
	private double m_PassGoldTime;
	private double m_PassExpTime;
	private double m_PassGemTime;
	private List<Dictionary<string, object>> m_GemReward;

	//! properties
	public long BeginGoldTime { get { return m_beginGoldTime;} }
	public long BeginExpTime { get { return m_beginExpTime;} }
	public long BeginGemTime { get { return m_beginGemTime;} }
	public int MineLevel { get { return m_MineLevel; } }
	public int GoldLevel { get { return m_GoldLevel; } }
	public int ExpLevel { get { return m_ExpLevel; } }
	public int GemLevel { get { return m_GemLevel; } }
	public double PassGoldTime { get { return m_PassGoldTime;} }
	public double PassExpTime { get { return m_PassExpTime;} }
	public double PassGemTime { get { return m_PassGemTime;} }
	public List<Dictionary<string, object>> GemReward { get { return m_GemReward;} }

	//! methods
	#region methods
	public void SetBeginGoldTime(long beginTime)
	{
		m_beginGoldTime = beginTime;
	}

	public void SetBeginExpTime(long beginTime)
	{
		m_beginExpTime = beginTime;
	}

	public void SetBeginGemTime(long beginTime)
	{
		m_beginGemTime = beginTime;
	}
	
	public void SetMineLevel(int level)
	{
		m_MineLevel = level;
	}
	
	public void SetGoldLevel(int level)
	{
		m_GoldLevel = level;
	}

	public void SetExpLevel(int level)
	{
		m_ExpLevel = level;
	}

	public void SetGemLevel(int level)
	{
		m_GemLevel = level;
	}

	public void SetPassGoldTime(double time)
	{
		m_PassGoldTime = time;
	}

	public void SetPassExpTime(double time)
	{
		m_PassExpTime = time;
	}

	public void SetPassGemTime(double time)
	{
		m_PassGemTime = time;
	}
	
	public void SetGemReward(List<Dictionary<string, object>> gemReward)
	{
		// Keeps the caller's list itself, so later changes to it show up here.
		m_GemReward = gemReward;
	}

	//! constructor
	public JMine()
	{
		m_beginGoldTime = 0;
		m_beginExpTime = 0;
		m_beginGemTime = 0;
		m_MineLevel = 1;
		m_GoldLevel = 1;
		m_ExpLevel = 1;
		m_GemLevel = 1;
		m_PassGoldTime = 0;
		m_PassExpTime = 0;
		m_PassGemTime = 0;
		m_GemReward = new List<Dictionary<string, object>>();
	}

	/// <summary>
	/// The defaults are set before LoadJSON, so keys that are absent or null keep them.
	/// </summary>
	public JMine(Dictionary<string, object> data)
	{
		m_beginGoldTime = 0;
		m_beginExpTime = 0;
		m_beginGemTime = 0;
		m_MineLevel = 1;
		m_GoldLevel = 1;
		m_ExpLevel = 1;
		m_GemLevel = 1;
		m_PassGoldTime = 0;
		m_PassExpTime = 0;
		m_PassGemTime = 0;
		m_GemReward = new List<Dictionary<string, object>>();
		LoadJSON(data);
	}

	public Dictionary<string,object> SaveJSON()
	{
		if (null == mJsonData)
		{
			mJsonData = new Dictionary<string,object>();
		}

		// Clearing first removes stale keys before the dictionary is refilled.
		mJsonData.Clear();

		mJsonData["BeginGoldTime"] = m_beginGoldTime;
		mJsonData["BeginExpTime"] = m_beginExpTime;
		mJsonData["BeginGemTime"] = m_beginGemTime;
		mJsonData["MineLevel"] = m_MineLevel;
		mJsonData["GoldLevel"] = m_GoldLevel;
		mJsonData["ExpLevel"] = m_ExpLevel;
		mJsonData["GemLevel"] = m_GemLevel;
		mJsonData["PassGoldTime"] = m_PassGoldTime;
		mJsonData["PassExpTime"] = m_PassExpTime;
		mJsonData["PassGemTime"] = m_PassGemTime;
		// Stores the live list, not a copy.
		mJsonData["GemReward"] = m_GemReward;
		
		return mJsonData;
	}

	public void LoadJSON(Dictionary<string,object> data)
	{
		// Every field follows this pattern: an absent or null key leaves the current value
		// unchanged.
		if( data.ContainsKey("BeginGoldTime") && data["BeginGoldTime"] != null )
		{
			m_beginGoldTime = long.Parse( data["BeginGoldTime"].ToString() );
		}
		if( data.ContainsKey("BeginExpTime") && data["BeginExpTime"] != null )
		{
			m_beginExpTime = long.Parse( data["BeginExpTime"].ToString() );
		}
		if( data.ContainsKey("BeginGemTime") && data["BeginGemTime"] != null )
		{
			m_beginGemTime = long.Parse( data["BeginGemTime"].ToString() );
		}
		if( data.ContainsKey("MineLevel") && data["MineLevel"] != null )
		{
			m_MineLevel = int.Parse( data["MineLevel"].ToString() );
		}
		if( data.ContainsKey("GoldLevel") && data["GoldLevel"] != null )
		{
			m_GoldLevel = int.Parse( data["GoldLevel"].ToString() );
		}
		if( data.ContainsKey("ExpLevel") && data["ExpLevel"] != null )
		{
			m_ExpLevel = int.Parse( data["ExpLevel"].ToString() );
		}
		if( data.ContainsKey("GemLevel") && data["GemLevel"] != null )
		{
			m_GemLevel = int.Parse( data["GemLevel"].ToString() );
		}
		if( data.ContainsKey("PassGoldTime") && data["PassGoldTime"] != null )
		{
			m_PassGoldTime = double.Parse( data["PassGoldTime"].ToString() );
		}
		if( data.ContainsKey("PassExpTime") && data["PassExpTime"] != null )
		{
			m_PassExpTime = double.Parse( data["PassExpTime"].ToString() );
		}
		if( data.ContainsKey("PassGemTime") && data["PassGemTime"] != null )
		{
			m_PassGemTime = double.Parse( data["PassGemTime"].ToString() );
		}
		if( data.ContainsKey("GemReward") && data["GemReward"] != null )
		{
			// Expects a List<object> as produced by a JSON parser. The typed list that SaveJSON
			// stores would fail this cast, so saved data has to be serialized and parsed before
			// reloading.
			List<object> rewardList = (List<object>)data["GemReward"];
			// The rewards are replaced only when the key is present. Each element must be a
			// Dictionary<string, object>, or the cast throws.
			m_GemReward.Clear();
			for( int i = 0; i < rewardList.Count; ++i )
			{
				Dictionary<string, object> reward = (Dictionary<string, object>)rewardList[i];
				m_GemReward.Add(reward);
			}
		}
	}
	#endregion //methods
}
