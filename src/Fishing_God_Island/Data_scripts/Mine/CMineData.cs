/*
 * Holds one mine entry's settings and maps them to and from a JSON-style dictionary. The
 * constructor runs LoadJson, which copies each present, non-null key into its field and parses
 * numbers from their text form. SaveJson writes the fields back under the same keys into a private
 * dictionary.
 */
using System.Collections.Generic;

public class CMineData
{
	private Dictionary<string, object> m_JsonData;

	private string m_Type;

	private int m_Level;

	private int m_Countdown;

	private int m_Amount;

	private int m_Capacity;

	private int m_RewardID;

	private string m_MaxGemLevel;

	public string Type
	{
		get
		{
			return m_Type;
		}
		set
		{
			m_Type = value;
		}
	}

	public int Level
	{
		get
		{
			return m_Level;
		}
		set
		{
			m_Level = value;
		}
	}

	public int Countdown
	{
		get
		{
			return m_Countdown;
		}
		set
		{
			m_Countdown = value;
		}
	}

	public int Amount
	{
		get
		{
			return m_Amount;
		}
		set
		{
			m_Amount = value;
		}
	}

	public int Capacity
	{
		get
		{
			return m_Capacity;
		}
		set
		{
			m_Capacity = value;
		}
	}

	public int RewardID
	{
		get
		{
			return m_RewardID;
		}
		set
		{
			m_RewardID = value;
		}
	}

	public string MaxGemLevel
	{
		get
		{
			return m_MaxGemLevel;
		}
		set
		{
			m_MaxGemLevel = value;
		}
	}

	/// <summary>
	/// data must be non-null, because LoadJson calls ContainsKey on it straight away.
	/// </summary>
	public CMineData(Dictionary<string, object> data)
	{
		LoadJson(data);
	}

	public void SaveJson()
	{
		if (m_JsonData == null)
		{
			m_JsonData = new Dictionary<string, object>();
		}
		// Cleared first so keys from an earlier save do not linger; every field is then written,
		// nulls and zeros included.
		m_JsonData.Clear();
		m_JsonData["Type"] = m_Type;
		m_JsonData["Level"] = m_Level;
		m_JsonData["Countdown"] = m_Countdown;
		m_JsonData["Amount"] = m_Amount;
		m_JsonData["Capacity"] = m_Capacity;
		m_JsonData["Reward"] = m_RewardID;
		m_JsonData["MaxGemLevel"] = m_MaxGemLevel;
	}

	/// <summary>
	/// A missing or null key leaves its field unchanged: on a new object the field stays null or 0,
	/// and on a reused object it keeps its older value. Numbers go through ToString and then
	/// int.Parse, so a boxed 30 and the text "30" both give 30.
	/// </summary>
	public void LoadJson(Dictionary<string, object> data)
	{
		if (data.ContainsKey("Type") && data["Type"] != null)
		{
			m_Type = data["Type"].ToString();
		}
		if (data.ContainsKey("Level") && data["Level"] != null)
		{
			m_Level = int.Parse(data["Level"].ToString());
		}
		if (data.ContainsKey("Countdown") && data["Countdown"] != null)
		{
			m_Countdown = int.Parse(data["Countdown"].ToString());
		}
		if (data.ContainsKey("Amount") && data["Amount"] != null)
		{
			m_Amount = int.Parse(data["Amount"].ToString());
		}
		if (data.ContainsKey("Capacity") && data["Capacity"] != null)
		{
			m_Capacity = int.Parse(data["Capacity"].ToString());
		}
		// An empty Reward string is also skipped, which leaves RewardID at its prior value (0 when
		// new) instead of passing an empty string to int.Parse.
		if (data.ContainsKey("Reward") && data["Reward"] != null && !data["Reward"].ToString().Equals(string.Empty))
		{
			m_RewardID = int.Parse(data["Reward"].ToString());
		}
		if (data.ContainsKey("MaxGemLevel") && data["MaxGemLevel"] != null)
		{
			// Kept as text, unlike the numeric fields, so this value is not parsed.
			m_MaxGemLevel = data["MaxGemLevel"].ToString();
		}
	}
}
