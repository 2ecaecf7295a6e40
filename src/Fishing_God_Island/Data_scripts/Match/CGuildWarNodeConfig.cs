/*
 * Holds guild war positions: attacker and defender lists, assistant positions keyed by a direction
 * string, and tower and cannon points.
 */
using System.Collections.Generic;
using UnityEngine;

public class CGuildWarNodeConfig
{
	private List<Vector3> mListPosAttacker;

	private List<Vector3> mListPosDefender;

	private Dictionary<string, Vector3> mListPosAssistant;

	private Vector3 mPosTower;

	private Vector3 mPosCannon;

	public List<Vector3> ListPosAttacker
	{
		get
		{
			return mListPosAttacker;
		}
		set
		{
			mListPosAttacker = value;
		}
	}

	public List<Vector3> ListPosDefender
	{
		get
		{
			return mListPosDefender;
		}
		set
		{
			mListPosDefender = value;
		}
	}

	public Dictionary<string, Vector3> ListPosAssistant
	{
		get
		{
			return mListPosAssistant;
		}
		set
		{
			mListPosAssistant = value;
		}
	}

	public Vector3 PosTower
	{
		get
		{
			return mPosTower;
		}
		set
		{
			mPosTower = value;
		}
	}

	public Vector3 PosCannon
	{
		get
		{
			return mPosCannon;
		}
		set
		{
			mPosCannon = value;
		}
	}

	/// <summary>
	/// Returns Vector3.zero when the key is absent, so a missing entry looks the same as one placed
	/// at the origin. The map must be assigned before calling.
	/// </summary>
	public Vector3 GetPosAssistant(string dir)
	{
		if (mListPosAssistant.ContainsKey(dir))
		{
			return mListPosAssistant[dir];
		}
		return Vector3.zero;
	}
}
