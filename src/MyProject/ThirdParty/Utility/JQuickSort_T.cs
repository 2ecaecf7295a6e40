/*
 * In-place iterative quicksort driven by a stack of index ranges. It takes the first element of
 * each range as the pivot and orders by the supplied comparison; an empty or single-item list is
 * left as is.
 */
using System;
using System.Collections.Generic;

namespace JCore
{
    public class JQuickSort<T>
    {
        public static void QuickSort(List<T> input, Func<T, T, Int32> compare)
        {
            // push left and right;
            Stack<Int32> rightLeftStack = new Stack<Int32>();

            int left, right, i, j;
            T temp;
            left = 0;
            i = left + 1;
            right = input.Count - 1;

            // Each range is pushed as left then right, so the first pop returns the upper bound,
            // held in sharedLeft.
            rightLeftStack.Push(left);
            rightLeftStack.Push(right);

            while (rightLeftStack.Count > 0)
            {
                int sharedLeft = rightLeftStack.Pop();
                left = rightLeftStack.Pop();

                i = left + 1;
                left = left;
                right = sharedLeft;

                if (i > right)
                    continue;

                temp = input[left];

                // Partitioning: i skips items not above the pivot, right skips items not below it,
                // and out-of-place pairs are swapped until the two cross.
                while (i < right)
                {
                    for (; i <= right && compare(input[i], temp) <= 0; i++) ;
                    for (; i <= right && compare(input[right], temp) >= 0; right--) ;

                    if (right >= i)
                    {
                        T iVal = input[i];
                        input[i] = input[right];
                        input[right] = iVal;
                    }
                }

                // The pivot is swapped into right when it is larger, then the ranges left..right-1
                // and right+1..sharedLeft are queued. For example, [3, 1, 2] becomes [2, 1, 3]
                // here, then [1, 2, 3] on the next range.
                if (left <= right)
                {
                    if (compare(input[left], input[right]) > 0)
                    {
                        T leftB = input[left];
                        input[left] = input[right];
                        input[right] = leftB;
                    }
                }

                if (left < right)
                {
                    rightLeftStack.Push(left);
                    rightLeftStack.Push(right - 1);
                }

                if (sharedLeft > right)
                {
                    rightLeftStack.Push(right + 1);
                    rightLeftStack.Push(sharedLeft);
                }
            }
        }
    }
}
