using System.Collections.Generic;

/// <summary>
///  A feature that opens at an account level (Configs/Database/UnlockProgression):
///  the panels (scenes) it locks below that level and the text shown meanwhile.
/// </summary>
public class JUnlockProgression
{
	private string mID = string.Empty;
	private int mLevel;
	private string mInfo = string.Empty;
	private List<string> mScenes = new List<string>();

	public JUnlockProgression()
	{
	}

	/// <summary>
	///  Key, e.g. "Unlock_Assault"
	/// </summary>
	public string _ID
	{
		get { return mID; }
	}

	/// <summary>
	///  Account level that unlocks the feature
	/// </summary>
	public int Level
	{
		get { return mLevel; }
	}

	/// <summary>
	///  Localization key of the text shown while the feature is locked
	/// </summary>
	public string Info
	{
		get { return mInfo; }
	}

	/// <summary>
	///  Panels locked below Level
	/// </summary>
	public List<string> Scenes
	{
		get { return mScenes; }
	}

	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data.ContainsKey("_ID"))
		{
			mID = data["_ID"].ToString();
		}
		if (data.ContainsKey("Level"))
		{
			mLevel = int.Parse(data["Level"].ToString());
		}
		if (data.ContainsKey("Info"))
		{
			mInfo = data["Info"].ToString();
		}
		if (data.ContainsKey("Scenes"))
		{
			mScenes = new List<string>();
			string scenes = data["Scenes"].ToString();
			if (!scenes.Equals("null"))
			{
				string[] array = scenes.Split('|');
				for (int i = 0; i < array.Length; i++)
				{
					if (array[i] != string.Empty)
					{
						mScenes.Add(array[i]);
					}
				}
			}
		}
	}
}
