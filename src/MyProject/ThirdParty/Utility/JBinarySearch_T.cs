/*
 * Recursive binary search over a list already sorted by the given comparison. It searches the
 * inclusive range left to right and returns the matching element, or default(T) once the range
 * empties. The second class compares elements against a key of another type.
 */
using System;
using System.Collections.Generic;

namespace JCore
{
    public class JBinarySearch<T>
    {
        /// <summary>
        /// With [1, 3, 5, 7], value 5, left 0 and right 3: midpoint 1 holds 3, so the search moves
        /// to 2..3, whose midpoint 2 holds 5 and is returned. A miss and a stored default value
        /// both return default(T).
        /// </summary>
        public static T BinarySearch(List<T> arr, T searchValue, int left, int right, Func<T, T, Int32> compare)
        {
            if (right < left)
            {
                return default(T);
            }
            Int32 midpoint = (left + right) / 2;
            if (compare(searchValue, arr[midpoint]) > 0)
            {
                return JBinarySearch<T>.BinarySearch(arr, searchValue, midpoint + 1, right, compare);
            }
            else if (compare(searchValue, arr[midpoint]) < 0)
            {
                return JBinarySearch<T>.BinarySearch(arr, searchValue, left, midpoint - 1, compare);
            }
            else
            {
                return arr[midpoint];
            }
        }
    }
    public class JBinarySearch<T, V>
    {
        /// <summary>
        /// Here compareByFiled takes the element first and the key second, the reverse argument
        /// order of the first class's compare.
        /// </summary>
        public static T BinarySearch(List<T> arr, V searchValue, int left, int right, Func<T, V, Int32> compareByFiled)
        {
            if (right < left)
            {
                return default(T);
            }
            Int32 midpoint = (left + right) / 2;
            if (compareByFiled(arr[midpoint], searchValue) < 0)
            {
                return JBinarySearch<T, V>.BinarySearch(arr, searchValue, midpoint + 1, right, compareByFiled);
            }
            else if (compareByFiled(arr[midpoint], searchValue) > 0)
            {
                return JBinarySearch<T, V>.BinarySearch(arr, searchValue, left, midpoint - 1, compareByFiled);
            }
            else
            {
                return arr[midpoint];
            }
        }
    }
}
