using System.Collections.Generic;
using System.Linq;

public static class ExtensionMethods
{
    /// <summary>
    /// Получить элементы, которые есть только в одной из двух последовательностей.
    /// </summary>
    /// <param name="currentList">Текущая последовательность.</param>
    /// <param name="targetList">Последовательность, с которой сравнивают.</param>
    public static IEnumerable<T> SymmetricDifference<T>(this IEnumerable<T> currentList, IEnumerable<T> targetList)
    {
        if (currentList == null)
            throw new System.ArgumentNullException("currentList");

        if (targetList == null)
            throw new System.ArgumentNullException("targetList");

        // Items of targetList missing from currentList come first, then items of currentList
        // missing from targetList. Each Contains call scans the other sequence, so the cost is
        // quadratic, and duplicates are kept.
        var result = targetList.Where(element => !currentList.Contains(element)).ToList();
        result.AddRange(currentList.Where(element => !targetList.Contains(element)));

        return result;
    }
}
