/*
 * Defines an archive search that has a time range, a current result, events for each result found
 * and for completion, object lookup, and stop.
 */
using System;
using System.Collections.Generic;

public interface IArchiveSearch
{
    DateTime StartTime { get; set; }

    DateTime EndTime { get; set; }

    /// <summary>
    /// Takes caller-supplied result and id lists together with a bool return, in the Try pattern.
    /// </summary>
    bool TryGetResults(DateTime from, DateTime to, List<SearchResult> results, List<Guid> ids);

    SearchResult CurrentResult { get; }

    event Action<SearchResult> ResultFound;

    event NoArchiveHandler SearchCompleted;

    ITrackedObjectInfo GetObjectInfo(SearchResult result);

    List<Guid> GetMatchedIds();

    void Stop();
}
