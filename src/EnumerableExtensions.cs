/*
 * Extension that returns the target elements missing from the current sequence, followed by the
 * current elements missing from the target, using default equality through Contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;

 
public static class EnumerableExtensions
{
    public static IEnumerable<T> GetSymmetricDifference<T>(this IEnumerable<T> currentList, IEnumerable<T> targetList)
    {
        if (currentList == null)
        {
            throw new ArgumentNullException("currentList");
        }

        if (targetList == null)
        {
            throw new ArgumentNullException("targetList");
        }

        // Duplicates are kept: current [1, 2] and target [2, 3, 3] give [3, 3, 1].
        var minus = targetList
            .Where(element => !currentList.Contains(element))
            .ToList();

        minus.AddRange(currentList
            .Where(element => !targetList.Contains(element)));

        return minus;
    }
}
