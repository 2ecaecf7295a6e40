using System.Collections.Generic;

/// <summary>
///  Sorts the unlock progressions by level, lowest first (CDataManager.GetUnlockProgression(int)
///  returns the first one above a level).
/// </summary>
public class CompareCollectionSortLevel : IComparer<JUnlockProgression>
{
	public int Compare(JUnlockProgression x, JUnlockProgression y)
	{
		if (x == null || y == null)
		{
			// Nulls sort first: (null, item) gives 0 - 1 = -1, and two nulls compare equal.
			return (x == null ? 0 : 1) - (y == null ? 0 : 1);
		}
		return x.Level.CompareTo(y.Level);
	}
}
