/*
 * Holds one mine level row: type, level, separate gold, EXP and gem level values, and a required
 * star count and gold amount. As in CMineData, the constructor loads the fields from a dictionary,
 * and SaveJson rebuilds a private dictionary from them.
 */
using System.Collections.Generic;

public class CMineLevelData
{
	private Dictionary<string, object> m_JsonData;

	private string m_Type;

	private int m_Level;

	private int m_GoldLevel;

	private int m_EXPLevel;

	private int m_GemLevel;

	private int m_RequiredStars;

	private int m_RequiredGold;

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

	public int GoldLevel
	{
		get
		{
			return m_GoldLevel;
		}
		set
		{
			m_GoldLevel = value;
		}
	}

	public int EXPLevel
	{
		get
		{
			return m_EXPLevel;
		}
		set
		{
			m_EXPLevel = value;
		}
	}

	public int GemLevel
	{
		get
		{
			return m_GemLevel;
		}
		set
		{
			m_GemLevel = value;
		}
	}

	public int RequiredStars
	{
		get
		{
			return m_RequiredStars;
		}
		set
		{
			m_RequiredStars = value;
		}
	}

	public int RequiredGold
	{
		get
		{
			return m_RequiredGold;
		}
		set
		{
			m_RequiredGold = value;
		}
	}

	/// <summary>
	/// data must be non-null, because LoadJson calls ContainsKey on it straight away.
	/// </summary>
	public CMineLevelData(Dictionary<string, object> data)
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
		m_JsonData["GoldLevel"] = m_GoldLevel;
		m_JsonData["EXPLevel"] = m_EXPLevel;
		m_JsonData["GemLevel"] = m_GemLevel;
		m_JsonData["RequireStars"] = m_RequiredStars;
		m_JsonData["RequireGold"] = m_RequiredGold;
	}

	/// <summary>
	/// A missing or null key leaves its field unchanged: on a new object the field stays null or 0,
	/// and on a reused object it keeps its older value. Numbers go through ToString and then
	/// int.Parse, so a boxed 5 and the text "5" both give 5, while non-numeric text makes int.Parse
	/// throw.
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
		if (data.ContainsKey("GoldLevel") && data["GoldLevel"] != null)
		{
			m_GoldLevel = int.Parse(data["GoldLevel"].ToString());
		}
		if (data.ContainsKey("EXPLevel") && data["EXPLevel"] != null)
		{
			m_EXPLevel = int.Parse(data["EXPLevel"].ToString());
		}
		if (data.ContainsKey("GemLevel") && data["GemLevel"] != null)
		{
			m_GemLevel = int.Parse(data["GemLevel"].ToString());
		}
		if (data.ContainsKey("RequiredStars") && data["RequiredStars"] != null)
		{
			m_RequiredStars = int.Parse(data["RequiredStars"].ToString());
		}
		if (data.ContainsKey("RequiredGold") && data["RequiredGold"] != null)
		{
			m_RequiredGold = int.Parse(data["RequiredGold"].ToString());
		}
	}
}
