/*
 * Groups mine settings into four lists: CMineData entries for gold, experience and gem, plus
 * CMineLevelData rows. The lists are not created here and stay null until assigned.
 */
using System.Collections.Generic;

public class CMineConfig
{
	private List<CMineData> m_GoldDataList;

	private List<CMineData> m_ExpDataList;

	private List<CMineData> m_GemDataList;

	private List<CMineLevelData> m_MineLevelDataList;

	public List<CMineData> GoldDataList
	{
		get
		{
			return m_GoldDataList;
		}
		set
		{
			m_GoldDataList = value;
		}
	}

	public List<CMineData> ExpDataList
	{
		get
		{
			return m_ExpDataList;
		}
		set
		{
			m_ExpDataList = value;
		}
	}

	public List<CMineData> GemDataList
	{
		get
		{
			return m_GemDataList;
		}
		set
		{
			m_GemDataList = value;
		}
	}

	public List<CMineLevelData> MineLevelDataList
	{
		get
		{
			return m_MineLevelDataList;
		}
		set
		{
			m_MineLevelDataList = value;
		}
	}
}
