/*
 * Yields the names of available items as a sequence of strings.
 */
using System.Collections.Generic;

public interface IItemNameSource
{
    IEnumerable<string> GetAvailableItems();
}
