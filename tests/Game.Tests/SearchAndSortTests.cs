/*
 * Checks JCore's QuickSort and BinarySearch through a comparison delegate. QuickSort orders the
 * list in place, keeping duplicates. BinarySearch takes inclusive bounds, here 0 to Count - 1. It
 * finds an element either by value or, with a second type parameter, by a key compared to each
 * element. When nothing matches it returns the element type's default.
 */
using System.Collections.Generic;
using JCore;
using Xunit;

namespace Game.Tests
{
	public class SearchAndSortTests
	{
		private static int Compare(int a, int b)
		{
			return a.CompareTo(b);
		}

		[Fact]
		public void QuickSortOrdersAListWithDuplicates()
		{
			List<int> values = new List<int> { 5, 3, 9, 1, 5, 7, 2, 8, 0, 3 };
			JQuickSort<int>.QuickSort(values, Compare);
			Assert.Equal(new List<int> { 0, 1, 2, 3, 3, 5, 5, 7, 8, 9 }, values);
		}

		[Fact]
		public void BinarySearchFindsByValueOrByFieldAndGivesDefaultWhenAbsent()
		{
			List<int> values = new List<int> { 1, 4, 6, 9, 12, 15 };
			Assert.Equal(9, JBinarySearch<int>.BinarySearch(values, 9, 0, values.Count - 1, Compare));
			// 7 is absent, so default(int) comes back: a 0 that cannot be told apart from a stored
			// 0.
			Assert.Equal(0, JBinarySearch<int>.BinarySearch(values, 7, 0, values.Count - 1, Compare));

			List<KeyValuePair<int, string>> heroes = new List<KeyValuePair<int, string>>
			{
				new KeyValuePair<int, string>(10, "knight"),
				new KeyValuePair<int, string>(20, "archer"),
				new KeyValuePair<int, string>(30, "mage")
			};
			// Compares a stored pair's Key with the id being searched for.
			System.Func<KeyValuePair<int, string>, int, int> byId = (hero, id) => hero.Key.CompareTo(id);
			Assert.Equal("mage", JBinarySearch<KeyValuePair<int, string>, int>.BinarySearch(heroes, 30, 0, heroes.Count - 1, byId).Value);
			// No key 25, so the result is a default KeyValuePair whose Value is null.
			Assert.Null(JBinarySearch<KeyValuePair<int, string>, int>.BinarySearch(heroes, 25, 0, heroes.Count - 1, byId).Value);
		}
	}
}
