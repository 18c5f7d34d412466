using System;
using System.Collections.Generic;
using System.Linq;

public static class CollectionExtensions
{
    /// <summary>
    /// Calculates difference between two collections and retrieves combined collection object
    /// where all equal items that exists in both were excluded.
    /// Difference is a set of items that contains all items that one collection contains, but the other does not.
    /// </summary>
    /// <typeparam name="T">The type of elements in the collection.</typeparam>
    /// <param name="currentList">The current list.</param>
    /// <param name="targetList">List of items to find difference to.</param>
    /// <returns>Object of <see cref="IEnumerable{T}"/> where the difference is.</returns>
    /// <exception cref="System.ArgumentNullException">Parameter targetList cannot be a null.</exception>
    /// <exception cref="System.ArgumentNullException">Parameter currentList cannot be a null.</exception>
    public static IEnumerable<T> GetSymmetricDifference<T>(this IEnumerable<T> currentList, IEnumerable<T> targetList)
    {
        // Both null checks run before any enumeration, so the method fails immediately rather than
        // lazily.
        if (currentList == null)
        {
            throw new ArgumentNullException("currentList");
        }

        if (targetList == null)
        {
            throw new ArgumentNullException("targetList");
        }

        // items that target collection has, but current does not
        var newList = targetList.Where(element => !currentList.Contains(element)).ToList();

        // items that new collection does not have, but current has
        newList.AddRange(currentList.Where(element => !targetList.Contains(element)));
        return newList;
    }

    /// <summary>
    /// A new list with the same items, so the caller can change it without touching the source.
    /// </summary>
    public static List<T> Clone<T>(this List<T> list)
    {
        return list == null ? null : new List<T>(list);
    }
}
