/*
 * Archive video playback contract. FindVideoFrame and FindFragments locate content by time, while
 * Play and Stop control playback, with IsPlaying, IsBuffering and CanSeek reporting status.
 * RequestNextFrames and GetNextFrames request and return frames, and they share direction, speed,
 * frame-skipping, sound and buffering options with Play.
 */
using System;
using Gardalor.NewArchive;

public interface IVideoPlayer : IDisposable
{
    void FindVideoFrame(DateTime findTime);
    void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, SearchTypes searchType = SearchTypes.Nearest);
    bool IsPlaying { get; }
    /// <summary>
    /// Here and in GetNextFrames, searchType comes right after the required arguments and before
    /// startTime, while Play takes searchType last, so positional optional arguments must follow
    /// each signature; named arguments avoid the mismatch.
    /// </summary>
    void RequestNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxSequentialCommands, int maxBufferedFrames, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
    bool IsBuffering { get; }
    /// <summary>
    /// Unlike RequestNextFrames, this takes a millisecond timeout and a group id, drops
    /// maxSequentialCommands, and returns a FrameResult.
    /// </summary>
    FrameResult GetNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
    void Stop();
    bool CanSeek { get; }
    void FindFragments(DateTime fromTime, DateTime toTime);
}
