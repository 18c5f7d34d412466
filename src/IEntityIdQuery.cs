using System;
using System.Collections.Generic;

/// <summary>
/// Lists entity ids grouped by state.
/// </summary>
public interface IEntityIdQuery
{
    List<Guid> GetActiveIds();
    List<Guid> GetInactiveIds();
    List<Guid> GetExtraIds();
    List<Guid> GetFailedIds();
    /// <summary>
    /// Keyed by lowercase id strings, not by Guid.
    /// </summary>
    Dictionary<string, int> GetIdOrder();
    List<Guid> GetDeletedIds();
}
