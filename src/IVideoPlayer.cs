/*
 * Disposable video player: it finds single frames or fragments over a range, plays or requests
 * frames with direction, speed, skipping, sound and buffering options, and stops. IsPlaying,
 * IsSeeking and IsBuffering report its state.
 */
using System;

public interface IVideoPlayer : IDisposable
{
    void FindVideoFrame(DateTime findTime);
    void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, Gardalor.NewArchive.SearchTypes searchType = Gardalor.NewArchive.SearchTypes.Nearest);
    bool IsPlaying { get; }
    /// <summary>
    /// Differs from Play by an extra maxSequentialCommands limit and by the order of its optional
    /// parameters.
    /// </summary>
    void RequestNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxSequentialCommands, int maxBufferedFrames, Gardalor.NewArchive.SearchTypes searchType = Gardalor.NewArchive.SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
    bool IsSeeking { get; }
    /// <summary>
    /// Takes the same parameters as IFrameSequencer.FindFrame and returns the same
    /// FrameRequestDataWithLink type.
    /// </summary>
    FrameRequestDataWithLink GetNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, Gardalor.NewArchive.SearchTypes searchType = Gardalor.NewArchive.SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
    void Stop();
    bool IsBuffering { get; }
    void FindFragments(DateTime fromTime, DateTime toTime);
}
