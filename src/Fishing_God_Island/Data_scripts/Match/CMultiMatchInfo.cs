/// <summary>
/// Holds a multiplayer match's version, random seed, match ID, node info and opponent info. Every
/// property reads and writes its field directly, and the reference fields stay null until assigned.
/// </summary>
public class CMultiMatchInfo
{
	private int m_nVersion;

	private int m_nRandomSeed;

	private string m_sMatchID;

	private JNodeInfo m_pNodeInfo;

	private JMultiMatchInfo m_pOpponentInfo;

	public int Version
	{
		get
		{
			return m_nVersion;
		}
		set
		{
			m_nVersion = value;
		}
	}

	public string MatchID
	{
		get
		{
			return m_sMatchID;
		}
		set
		{
			m_sMatchID = value;
		}
	}

	public int RandomSeed
	{
		get
		{
			return m_nRandomSeed;
		}
		set
		{
			m_nRandomSeed = value;
		}
	}

	public JNodeInfo NodeInfo
	{
		get
		{
			return m_pNodeInfo;
		}
		set
		{
			m_pNodeInfo = value;
		}
	}

	public JMultiMatchInfo OpponentInfo
	{
		get
		{
			return m_pOpponentInfo;
		}
		set
		{
			m_pOpponentInfo = value;
		}
	}
}
