/*
 * Declares contracts for reading and writing archived media. A player seeks to a time, plays in
 * either direction at a given speed, fetches frames on request or with a timeout, and looks up
 * fragments in a time range. A frame writer stores raw video or audio frames with a rotation mode,
 * a source id and a channel name, and it can be closed as well as disposed.
 */
using System;
using System.Windows;
using Gardalor;
using Archiving = Gardalor.Archiving;
using Config = Gardalor.Config;
using NewArchive = Gardalor.NewArchive;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;

public interface IArchivePlayer : IDisposable
{
    void FindVideoFrame(DateTime findTime);
    /// <summary>
    /// When only direction, speed, frame skipping, sound and buffer size are passed, there is no
    /// start time, the three force and one-frame flags stay false, and the search type is Nearest.
    /// </summary>
    void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, NewArchive.SearchTypes searchType = NewArchive.SearchTypes.Nearest);
    bool IsPlaying { get; }
    /// <summary>
    /// Here searchType comes before startTime, which is the reverse of Play. Positional calls
    /// copied between the two methods therefore bind to the wrong parameters or fail to compile.
    /// </summary>
    void RequestNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxSequentialCommands, int maxBufferedFrames, NewArchive.SearchTypes searchType = NewArchive.SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
    bool IsRequestPending { get; }
    /// <summary>
    /// Unlike RequestNextFrames, this returns an ArchiveFrame and also takes a timeout in
    /// milliseconds and a group id.
    /// </summary>
    ArchiveFrame GetNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, NewArchive.SearchTypes searchType = NewArchive.SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);
    void Stop();
    bool IsPaused { get; }
    void FindFragments(DateTime fromTime, DateTime toTime);
}

public interface IClosableResource : IDisposable
{
    void Close();
}

/// <summary>
/// Dispose comes in both directly and through IClosableResource, and a single implementation
/// satisfies both.
/// </summary>
public interface IFrameArchiveWriter : IDisposable, IClosableResource
{
    Archiving.ArchiveExport.SaveFrameStatus WriteFrame(bool isVideo, RealTimeFrameProviding.RawFrameWrapper[] frames, Config.RotationModes rotationModes, Guid srcId, string channelName, bool saveDependencies = true);
}


