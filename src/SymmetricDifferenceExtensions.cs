/*
 * Merge returns the symmetric difference of the two sequences: items of targetList missing from
 * currentList, then items of currentList missing from targetList. For example, current {1,2} and
 * target {2,3} give {3,1}. Null arguments throw.
 */
using System.Collections.Generic;
using System.Linq;
using System;

public static class SymmetricDifferenceExtensions
{
    public static IEnumerable<T> Merge<T>(this IEnumerable<T> currentList, IEnumerable<T> targetList)
    {
        if (currentList == null)
            throw new ArgumentNullException("currentList");
        if (targetList == null)
            throw new ArgumentNullException("targetList");

        var itemsToRemove = targetList.Where(element => !currentList.Contains(element)).ToList();
        itemsToRemove.AddRange(currentList.Where(element => !targetList.Contains(element)));

        return itemsToRemove;
    }
}
