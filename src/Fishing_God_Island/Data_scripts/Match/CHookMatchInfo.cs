/// <summary>
/// Holds a hook match's random seed, node ID, scene ID and background music name, each readable and
/// writable with no checks.
/// </summary>
public class CHookMatchInfo
{
	private int mRandomSeed;

	private string mNodeID;

	private string mSceneID;

	private string mBGM;

	public int RandomSeed
	{
		get
		{
			return mRandomSeed;
		}
		set
		{
			mRandomSeed = value;
		}
	}

	public string NodeID
	{
		get
		{
			return mNodeID;
		}
		set
		{
			mNodeID = value;
		}
	}

	public string SceneID
	{
		get
		{
			return mSceneID;
		}
		set
		{
			mSceneID = value;
		}
	}

	public string BGM
	{
		get
		{
			return mBGM;
		}
		set
		{
			mBGM = value;
		}
	}
}
