/// <summary>
/// Disposable frame searcher over an archive. It keeps a set of frame batches, is positioned by a
/// time or a time range, and finds a batch for the current playback settings.
/// </summary>
public interface IArchiveFrameSearcher : System.IDisposable {
    void Initialize();

    FrameBatch GetCurrentFrame();

    void AddFrame(FrameBatch frame);

    void RemoveFrame(FrameBatch frame);

    void SeekTo(System.DateTime time);

    void SetTimeRange(System.DateTime start, System.DateTime end);

    /// <summary>
    /// Only the first seven arguments are required; the rest default to a nearest search, no
    /// play-after time and all flags off.
    /// </summary>
    FrameBatch FindFrame(bool isRandomReadMode, double speed, bool isReverse, bool injectInside, int regularFrameParts, int preFrameParts, System.Guid chanelId, Gardalor.NewArchive.SearchTypes searchType = Gardalor.NewArchive.SearchTypes.Nearest, System.Nullable<System.DateTime> distanceToPlayAfter = null, bool canLoadOnly20PercentQuality = false, bool includeLockedEvent = false, bool evenIfTimedout = false);
}
