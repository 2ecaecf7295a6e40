using System;
using System.Collections.Generic;
using MOBA;

/// <summary>
///  One node of the campaign, crusade, assault, guild war, arena or multiplayer maps
///  (Configs/Database/NodeInfo, one entry per node).
/// </summary>
public class JNodeInfo
{
	private int mID;
	private string mName = string.Empty;
	private string mDescription = string.Empty;
	private ENodeType mType;
	private int mChapter;
	private string mSceneID = string.Empty;
	private string mLogicID = string.Empty;
	private string mBGMusic = string.Empty;
	private string mTrackingID = string.Empty;
	private int mRequiredEnergy;
	private int mRequiredEnergyFee;
	private int mRequiredLevel;
	private List<int> mEliteNodeIDList = new List<int>();
	private List<int> mNodeUnlockList = new List<int>();
	private Dictionary<int, int> mConstraint = null;
	private List<string> mListDescriptionCharacterID = new List<string>();
	private List<int> mListDescriptionCharacterGrade = new List<int>();
	private List<int> mListDescriptionCharacterStar = new List<int>();
	private List<int> mListDescriptionCharacterQuality = new List<int>();
	private List<string> mListDescriptionItemID = new List<string>();

	public JNodeInfo()
	{
	}

	#region properties
	public int _ID
	{
		get { return mID; }
	}

	/// <summary>
	///  Localized name of the node
	/// </summary>
	public string Name
	{
		get { return mName; }
	}

	public string Description
	{
		get { return mDescription; }
	}

	public ENodeType Type
	{
		get { return mType; }
	}

	public int Chapter
	{
		get { return mChapter; }
	}

	/// <summary>
	///  Scene played by the node (also names its path-find graph "NodeGraph_" + SceneID)
	/// </summary>
	public string SceneID
	{
		get { return mSceneID; }
	}

	/// <summary>
	///  Logic node config loaded from Configs/Nodes/
	/// </summary>
	public string LogicID
	{
		get { return mLogicID; }
	}

	/// <summary>
	///  Background musics, separated by '|'
	/// </summary>
	public string BGMusic
	{
		get { return mBGMusic; }
	}

	public string TrackingID
	{
		get { return mTrackingID; }
	}

	/// <summary>
	///  Energy spent by a won match (or one raid)
	/// </summary>
	public int RequiredEnergy
	{
		get { return mRequiredEnergy; }
	}

	/// <summary>
	///  Energy spent by a lost match
	/// </summary>
	public int RequiredEnergyFee
	{
		get { return mRequiredEnergyFee; }
	}

	public int RequiredLevel
	{
		get { return mRequiredLevel; }
	}

	/// <summary>
	///  Elite nodes opened by this normal node
	/// </summary>
	public List<int> EliteNodeIDList
	{
		get { return mEliteNodeIDList; }
	}

	/// <summary>
	///  Nodes unlocked when this node is cleared (the first one is the next node)
	/// </summary>
	public List<int> NodeUnlockList
	{
		get { return mNodeUnlockList; }
	}

	/// <summary>
	///  Campaign node ID -> stars required on it before this node can be played; null when free
	/// </summary>
	public Dictionary<int, int> Constraint
	{
		get { return mConstraint; }
	}

	public List<string> ListDescriptionCharacterID
	{
		get { return mListDescriptionCharacterID; }
	}

	public List<int> ListDescriptionCharacterGrade
	{
		get { return mListDescriptionCharacterGrade; }
	}

	public List<int> ListDescriptionCharacterStar
	{
		get { return mListDescriptionCharacterStar; }
	}

	public List<int> ListDescriptionCharacterQuality
	{
		get { return mListDescriptionCharacterQuality; }
	}

	public List<string> ListDescriptionItemID
	{
		get { return mListDescriptionItemID; }
	}
	#endregion //properties

	/// <summary>
	/// Missing keys keep their current values, except Constraint, which is reset on every load.
	/// </summary>
	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data.ContainsKey("_ID"))
		{
			mID = int.Parse(data["_ID"].ToString());
		}
		if (data.ContainsKey("Name"))
		{
			mName = data["Name"].ToString();
		}
		if (data.ContainsKey("Description"))
		{
			mDescription = data["Description"].ToString();
		}
		if (data.ContainsKey("Type"))
		{
			// Enum.Parse throws on a name that is not an ENodeType member, and the match is
			// case-sensitive.
			mType = (ENodeType)Enum.Parse(typeof(ENodeType), data["Type"].ToString());
		}
		if (data.ContainsKey("Chapter"))
		{
			mChapter = int.Parse(data["Chapter"].ToString());
		}
		if (data.ContainsKey("SceneID"))
		{
			mSceneID = data["SceneID"].ToString();
		}
		if (data.ContainsKey("LogicID"))
		{
			mLogicID = data["LogicID"].ToString();
		}
		if (data.ContainsKey("BGMusic"))
		{
			mBGMusic = data["BGMusic"].ToString();
		}
		if (data.ContainsKey("TrackingID"))
		{
			mTrackingID = data["TrackingID"].ToString();
		}
		if (data.ContainsKey("RequiredEnergy"))
		{
			mRequiredEnergy = int.Parse(data["RequiredEnergy"].ToString());
		}
		if (data.ContainsKey("RequiredEnergyFee"))
		{
			mRequiredEnergyFee = int.Parse(data["RequiredEnergyFee"].ToString());
		}
		if (data.ContainsKey("RequiredLevel"))
		{
			mRequiredLevel = int.Parse(data["RequiredLevel"].ToString());
		}

		// Node ID lists use '_' as the separator, and the description lists use '|'.
		if (data.ContainsKey("EliteNodeIDList"))
		{
			mEliteNodeIDList = _ParseListInt(data["EliteNodeIDList"], '_');
		}
		if (data.ContainsKey("NodeUnlockList"))
		{
			mNodeUnlockList = _ParseListInt(data["NodeUnlockList"], '_');
		}

		mConstraint = null;
		if (data.ContainsKey("Constraint"))
		{
			Dictionary<string, object> constraint = data["Constraint"] as Dictionary<string, object>;
			// An empty or non-dictionary Constraint leaves null, so null alone means no
			// constraint.
			if (constraint != null && constraint.Count > 0)
			{
				mConstraint = new Dictionary<int, int>();
				foreach (KeyValuePair<string, object> pair in constraint)
				{
					// Keys are node IDs written as text, e.g. "20001" becomes 20001.
					mConstraint[int.Parse(pair.Key)] = int.Parse(pair.Value.ToString());
				}
			}
		}

		if (data.ContainsKey("ListDescriptionCharacterID"))
		{
			mListDescriptionCharacterID = _ParseListString(data["ListDescriptionCharacterID"]);
		}
		if (data.ContainsKey("ListDescriptionCharacterGrade"))
		{
			mListDescriptionCharacterGrade = _ParseListInt(data["ListDescriptionCharacterGrade"], '|');
		}
		if (data.ContainsKey("ListDescriptionCharacterStar"))
		{
			mListDescriptionCharacterStar = _ParseListInt(data["ListDescriptionCharacterStar"], '|');
		}
		if (data.ContainsKey("ListDescriptionCharacterQuality"))
		{
			mListDescriptionCharacterQuality = _ParseListInt(data["ListDescriptionCharacterQuality"], '|');
		}
		if (data.ContainsKey("ListDescriptionItemID"))
		{
			mListDescriptionItemID = _ParseListString(data["ListDescriptionItemID"]);
		}
	}

	// "1_2_3" (or "null" / "" for none) to a list of ints
	List<int> _ParseListInt(object value, char separator)
	{
		List<int> result = new List<int>();
		// Only the literal text "null" or a null value yields an empty list here.
		if (value == null || value.ToString().Equals("null"))
		{
			return result;
		}
		result.AddRange(CGameUtility.ConvertStringToArrayInt(value.ToString(), separator));
		return result;
	}

	// "a|b|c" (or "null" / "" for none) to a list of strings
	List<string> _ParseListString(object value)
	{
		List<string> result = new List<string>();
		if (value == null || value.ToString().Equals("null"))
		{
			return result;
		}
		string[] items = value.ToString().Split('|');
		for (int i = 0; i < items.Length; i++)
		{
			// Empty pieces are dropped, e.g. "a||b" gives two items and "" gives none.
			if (items[i] != string.Empty)
			{
				result.Add(items[i]);
			}
		}
		return result;
	}
}
