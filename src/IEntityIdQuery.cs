using System;
using System.Collections.Generic;

/// <summary>
/// Lists entity ids grouped by state.
/// </summary>
public interface IEntityIdQuery
{
    List<Guid> GetActiveIds();
    List<Guid> GetInactiveIds();
    List<Guid> GetPendingIds();
    List<Guid> GetFailedIds();
    /// <summary>
    /// Counts are keyed by name, not by id.
    /// </summary>
    Dictionary<string, int> GetCountsByName();
    List<Guid> GetDeletedIds();
}
