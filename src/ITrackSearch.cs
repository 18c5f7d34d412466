/*
 * Contract for searching tracks between two dates. TrySearch receives caller-owned lists for
 * results and track IDs. CurrentResult and ResultChanged expose the current result, and Completed
 * passes a flag for an archive with no records.
 */
using System;
using System.Collections.Generic;

public interface ITrackSearch
{
    DateTime StartDate { get; set; }

    DateTime EndDate { get; set; }

    bool TrySearch(DateTime startDate, DateTime endDate, List<TrackSearchResult> results, List<Guid> trackIds);

    TrackSearchResult CurrentResult { get; }

    event Action<TrackSearchResult> ResultChanged;

    event ArchiveToggleHandler Completed;

    ISimilaritySearchCriteria BeginSearch(TrackSearchResult result);

    List<Guid> GetTrackIds();

    void Cancel();
}
