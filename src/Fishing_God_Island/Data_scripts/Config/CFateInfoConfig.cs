/*
 * Holds fate team data as settable properties: a string-to-string info map, two lists of string
 * rows for team A and team B, and a list of uint rows for abilities. Nothing is allocated here, so
 * each stays null until assigned.
 */
using System.Collections.Generic;

public class CFateInfoConfig
{
	private Dictionary<string, string> mFateTeamInfo;

	private List<List<string>> mFateTeamAList;

	private List<List<string>> mFateTeamBList;

	private List<List<uint>> mFateAbilityList;

	public Dictionary<string, string> FateTeamInfo
	{
		get
		{
			return mFateTeamInfo;
		}
		set
		{
			mFateTeamInfo = value;
		}
	}

	public List<List<string>> FateTeamAList
	{
		get
		{
			return mFateTeamAList;
		}
		set
		{
			mFateTeamAList = value;
		}
	}

	public List<List<string>> FateTeamBList
	{
		get
		{
			return mFateTeamBList;
		}
		set
		{
			mFateTeamBList = value;
		}
	}

	public List<List<uint>> FateAbilityList
	{
		get
		{
			return mFateAbilityList;
		}
		set
		{
			mFateAbilityList = value;
		}
	}
}
