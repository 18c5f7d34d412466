using System;
using Gardalor.NewArchive;

/// <summary>
/// Провайдер сырых кадров видеоархива
/// </summary>
public interface IVideoArchivePlayer : IDisposable {
    /// <summary>
    /// Поместить кадр найденный по времени в конец очереди
    /// </summary>
    void FindVideoFrame(DateTime findTime);
    /// <summary>
    /// Начать воспроизведение
    /// </summary>
    void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, SearchTypes searchType = SearchTypes.Nearest);
    /// <summary>
    /// Busy state is reported separately from IsBuffering and IsSeeking, so a caller that needs an
    /// idle player has to check all three.
    /// </summary>
    bool IsBusy { get; }

    /// <summary>
    /// Only queues a request and returns nothing. Unlike GetNextFrames it takes
    /// maxSequentialCommands and has no timeout or group id. Note that searchType comes before
    /// startTime here, unlike in Play.
    /// </summary>
    void RequestNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxSequentialCommands, int maxBufferedFrames, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
    /// <summary>
    /// Buffering is reported apart from IsBusy, so one flag alone does not show that frames are
    /// ready.
    /// </summary>
    bool IsBuffering { get; }

    /// <summary>
    /// Returns the batch to the caller, waiting up to timeoutMs, and tags it with groupId. Optional
    /// arguments follow the same order as in RequestNextFrames, not the order in Play, so
    /// positional calls must not be copied between these methods.
    /// </summary>
    FrameBatch GetNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);

    /// <summary>
    /// Остановить
    /// </summary>
    void Stop();
    /// <summary>
    /// Seeking state sits apart from IsBusy and IsBuffering.
    /// </summary>
    bool IsSeeking { get; }

    /// <summary>
    /// Найти все фрагменты записей в кэше, которые покрывают интервал времени.
    /// Фрагменты выставляются в очередь на выдачу
    /// </summary>
    void FindFragments(DateTime fromTime, DateTime toTime);
}
