/*
 * Holds one gem tablet's state: five gem slots, a recipe ID, and parallel lists of ability IDs and
 * levels. LoadJSON rebuilds all of this from a parsed JSON map. CalculateSlotToEquipGem reads the
 * slots to find where the next gem goes.
 */
using System.Collections.Generic;

public class CGemTabletData
{
	/// <summary>
	/// Has five slots. An empty string marks a free slot, and CalculateSlotToEquipGem depends on
	/// that, so slots are kept as empty strings rather than null.
	/// </summary>
	private string[] m_lsGemID;

	private string m_strRecipeID;

	/// <summary>
	/// Parallel with m_lsAbilityLevel: entry i in each list comes from the same key-value pair of
	/// the Ability map.
	/// </summary>
	private List<uint> m_lsAbilityID;

	private List<ushort> m_lsAbilityLevel;

	public string[] ListGemID
	{
		get
		{
			return m_lsGemID;
		}
	}

	public string RecipeID
	{
		get
		{
			return m_strRecipeID;
		}
	}

	public List<uint> ListAbilityID
	{
		get
		{
			return m_lsAbilityID;
		}
	}

	public List<ushort> ListAbilityLevel
	{
		get
		{
			return m_lsAbilityLevel;
		}
	}

	public CGemTabletData()
	{
		m_lsGemID = new string[5];
		m_strRecipeID = string.Empty;
		m_lsAbilityID = new List<uint>();
		m_lsAbilityLevel = new List<ushort>();
		// Slots start empty rather than null, so CalculateSlotToEquipGem can check their Length
		// before any load.
		for (int i = 0; i < m_lsGemID.Length; i++)
		{
			m_lsGemID[i] = string.Empty;
		}
	}

	public void LoadJSON(Dictionary<string, object> data)
	{
		// Input without "_v" is ignored and the previous state is kept. With it, every section
		// below is reset first, so absent sections end up empty rather than stale.
		if (data == null || !data.ContainsKey("_v"))
		{
			return;
		}
		if (m_lsAbilityID == null)
		{
			m_lsAbilityID = new List<uint>();
		}
		else
		{
			m_lsAbilityID.Clear();
		}
		if (m_lsAbilityLevel == null)
		{
			m_lsAbilityLevel = new List<ushort>();
		}
		else
		{
			m_lsAbilityLevel.Clear();
		}
		if (data.ContainsKey("Ability"))
		{
			Dictionary<string, object> dictionary = data["Ability"] as Dictionary<string, object>;
			// Each key is an ability ID and its value is the level, both parsed from text; for
			// example, {"101": 3} adds 101 and 3.
			foreach (KeyValuePair<string, object> item in dictionary)
			{
				m_lsAbilityID.Add(uint.Parse(item.Key.ToString()));
				m_lsAbilityLevel.Add(ushort.Parse(item.Value.ToString()));
			}
		}
		if (m_lsGemID == null)
		{
			m_lsGemID = new string[5];
		}
		for (int i = 0; i < m_lsGemID.Length; i++)
		{
			m_lsGemID[i] = string.Empty;
		}
		if (data.ContainsKey("Gem"))
		{
			List<object> list = data["Gem"] as List<object>;
			// Gems fill slots by list position. An entry that is not a map, or has no "_id",
			// leaves its slot empty. Example: [{_id:"g1"}, {}, {_id:"g3"}] gives slots g1, empty,
			// g3, empty, empty.
			for (int j = 0; j < list.Count; j++)
			{
				Dictionary<string, object> dictionary2 = list[j] as Dictionary<string, object>;
				if (dictionary2 != null && dictionary2.ContainsKey("_id"))
				{
					m_lsGemID[j] = dictionary2["_id"].ToString();
				}
			}
		}
		m_strRecipeID = string.Empty;
		if (data.ContainsKey("Tablet"))
		{
			Dictionary<string, object> dictionary3 = data["Tablet"] as Dictionary<string, object>;
			if (dictionary3 != null && dictionary3.ContainsKey("_id"))
			{
				m_strRecipeID = dictionary3["_id"].ToString();
			}
		}
	}

	public Dictionary<string, object> SaveJSON()
	{
		return null;
	}

	/// <summary>
	/// Returns the first empty slot index, or -1 when every slot holds an ID. Example: with slots
	/// g1, empty, g3, empty, empty it returns 1.
	/// </summary>
	public int CalculateSlotToEquipGem()
	{
		int result = -1;
		for (int i = 0; i < m_lsGemID.Length; i++)
		{
			if (m_lsGemID[i].Length <= 0)
			{
				return i;
			}
		}
		return result;
	}
}
