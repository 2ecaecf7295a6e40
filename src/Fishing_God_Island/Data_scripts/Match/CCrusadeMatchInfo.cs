/*
 * Carries one crusade match's setup: version, random seed, match ID, node info and the chosen
 * heroes. SetSelectedHeroes turns a plain array of hero IDs into CNodeCharacterInfo entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CCrusadeMatchInfo
{
	private int mVersion;

	private int mRandomSeed;

	private string mMatchID;

	private JNodeInfo mNodeInfo;

	private List<CNodeCharacterInfo> mListSelectedHero;

	public int Version
	{
		get
		{
			return mVersion;
		}
		set
		{
			mVersion = value;
		}
	}

	public string MatchID
	{
		get
		{
			return mMatchID;
		}
		set
		{
			mMatchID = value;
		}
	}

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

	public JNodeInfo NodeInfo
	{
		get
		{
			return mNodeInfo;
		}
		set
		{
			mNodeInfo = value;
		}
	}

	public List<CNodeCharacterInfo> SelectedHeroes
	{
		get
		{
			return mListSelectedHero;
		}
		set
		{
			mListSelectedHero = value;
		}
	}

	/// <summary>
	/// Reuses the existing list, so anyone holding SelectedHeroes sees the new contents. A null
	/// array leaves the list empty but non-null. Each ID is wrapped with an empty second argument;
	/// for example, ["h1","h2"] yields two entries in that order.
	/// </summary>
	public void SetSelectedHeroes(string[] ids)
	{
		if (mListSelectedHero == null)
		{
			mListSelectedHero = new List<CNodeCharacterInfo>();
		}
		else
		{
			mListSelectedHero.Clear();
		}
		if (ids != null)
		{
			for (int i = 0; i < ids.Length; i++)
			{
				mListSelectedHero.Add(new CNodeCharacterInfo(ids[i], string.Empty));
			}
		}
	}
}
