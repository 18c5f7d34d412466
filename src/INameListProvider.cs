/*
 * Yields a sequence of name strings.
 */
#region

using System.Collections.Generic;

#endregion

public interface INameListProvider
{
    IEnumerable<string> GetNames();
}
