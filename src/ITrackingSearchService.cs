using System;
using System.Collections.Generic;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;

/// <summary>
/// Defines tracking and archive search that starts and stops cross-camera searches, runs frame-part
/// and pattern searches, and fetches results.
/// </summary>
public interface ITrackingSearchService
{
    /// <summary>
    /// Returns a bool and reports results through the supplied handler, and StopSearch ends it.
    /// </summary>
    bool StartSearch(Guid channelId, DateTime time, CrossCameraTrackingStartSearchDirection direction, bool useAllChannels, ResultHandler handler);

    void StopSearch();

    /// <summary>
    /// Returns an IArchiveSearch, whose ResultFound and SearchCompleted events and Stop method
    /// report and end the search.
    /// </summary>
    IArchiveSearch StartFramePartSearch(FramePartLink framePart, IDirectoryTree directoryTree, SearchOptions options);

    IArchiveSearch StartPatternSearch(IndexatorPattern pattern, IDecodedVideoFrame frame, IDirectoryTree directoryTree);

    List<SearchResultItem> GetSearchResults(List<FramePartWithReqId> frameParts);
}
