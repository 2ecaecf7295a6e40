/*
 * Describes one crusade node: starting point, team spawn positions, extra level, the enemy array,
 * and single ancient, rune, sentry and tower entries. Each property is a plain setter and getter.
 * GetEnemyByIndex finds an enemy by its own index, not by its position in the array.
 */
using UnityEngine;

public class CCrusadeNodeConfig
{
	private int mStartingPoint;

	private Vector3[] mMyTeamPositions;

	private int mExtraLevel;

	private CNodeCharacterInfo[] mListEnemy;

	private CNodeCharacterInfo mAncient;

	private CNodeCharacterInfo mRune;

	private CNodeCharacterInfo mSentry;

	private CNodeCharacterInfo mTower;

	public int StartingPoint
	{
		get
		{
			return mStartingPoint;
		}
		set
		{
			mStartingPoint = value;
		}
	}

	public Vector3[] MyTeamPositions
	{
		get
		{
			return mMyTeamPositions;
		}
		set
		{
			mMyTeamPositions = value;
		}
	}

	public int ExtraLevel
	{
		get
		{
			return mExtraLevel;
		}
		set
		{
			mExtraLevel = value;
		}
	}

	public CNodeCharacterInfo[] Enemies
	{
		get
		{
			return mListEnemy;
		}
		set
		{
			mListEnemy = value;
		}
	}

	public CNodeCharacterInfo Ancient
	{
		get
		{
			return mAncient;
		}
		set
		{
			mAncient = value;
		}
	}

	public CNodeCharacterInfo Rune
	{
		get
		{
			return mRune;
		}
		set
		{
			mRune = value;
		}
	}

	public CNodeCharacterInfo Sentry
	{
		get
		{
			return mSentry;
		}
		set
		{
			mSentry = value;
		}
	}

	public CNodeCharacterInfo Tower
	{
		get
		{
			return mTower;
		}
		set
		{
			mTower = value;
		}
	}

	/// <summary>
	/// Scans Enemies in order and returns the first entry whose Base.Index matches, or null if none
	/// does; Enemies must be assigned before calling. Example: with enemies of Base.Index 4 and 9,
	/// index 9 returns the second entry and index 0 returns null.
	/// </summary>
	public CNodeCharacterInfo GetEnemyByIndex(ushort index)
	{
		for (int i = 0; i < mListEnemy.Length; i++)
		{
			if (mListEnemy[i].Base.Index == index)
			{
				return mListEnemy[i];
			}
		}
		return null;
	}
}
