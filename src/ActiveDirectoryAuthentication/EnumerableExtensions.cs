/*
 * Computes the symmetric difference of two sequences with default equality, keeping both order and
 * duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ActiveDirectoryAuthentication
{
  public static class EnumerableExtensions
  {
    /// <summary>
    /// Returns the elements that occur in only one of the two lists.
    /// </summary>
    public static IEnumerable<T> MergeUnique<T>(
      this IEnumerable<T> currentList, IEnumerable<T> targetList)
    {
      if (currentList == null)
      {
        throw new ArgumentNullException(nameof(currentList));
      }

      if (targetList == null)
      {
        throw new ArgumentNullException(nameof(targetList));
      }

      // Target-only elements come first, then current-only ones: current [1,2,3] and target [2,4]
      // yield [4,1,3], and duplicates such as target [4,4] both survive.
      var mergedResult =
        targetList.Where(element => !currentList.Contains(element))
          .ToList();
      mergedResult.AddRange(currentList.Where(element => !targetList.Contains(element)));

      return mergedResult;
    }
  }
}
