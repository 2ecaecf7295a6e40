using System.Collections.Generic;

/// <summary>
///  Weight of each attribute in a hero's power score (Configs/Database/PowerInfo:
///  a list of {"_Attribute": EEntityDataFields name, "Value": weight}).
/// </summary>
public class JPowerInfo
{
	private Dictionary<string, float> mData = new Dictionary<string, float>();

	public JPowerInfo()
	{
	}

	/// <summary>
	///  EEntityDataFields name -> weight
	/// </summary>
	public Dictionary<string, float> Data
	{
		get { return mData; }
	}

	public void LoadJSON(List<object> data)
	{
		mData.Clear();
		for (int i = 0; i < data.Count; i++)
		{
			Dictionary<string, object> row = data[i] as Dictionary<string, object>;
			if (row == null || !row.ContainsKey("_Attribute") || !row.ContainsKey("Value"))
			{
				continue;
			}
			mData[row["_Attribute"].ToString()] = float.Parse(row["Value"].ToString());
		}
	}
}
