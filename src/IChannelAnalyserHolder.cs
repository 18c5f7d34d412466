using System;
using Gardalor;

/// <summary>
/// Analysers grouped into running, stopped and failed sets, with lookups by id; the collections
/// returned are read-only.
/// </summary>
public interface IChannelAnalyserHolder : IService
{
    bool HasAnalysers { get; }

    System.Collections.Generic.IReadOnlyCollection<IChannelAnalyser> GetRunningAnalysers();
    System.Collections.Generic.IReadOnlyCollection<IChannelAnalyser> GetStoppedAnalysers();
    System.Collections.Generic.IReadOnlyCollection<IChannelAnalyser> GetFailedAnalysers();
    System.Collections.Generic.IReadOnlyCollection<IChannelAnalyser> GetAllAnalysers();

    bool IsRunning(Guid id);
    bool IsStopped(Guid id);
    bool IsFailed(Guid id);
    bool IsAvailable(Guid id);

    /// <summary>
    /// Both Get and Find take an id; GetOrCreateAnalyser adds one when the id is absent.
    /// </summary>
    IChannelAnalyser GetAnalyser(Guid id);
    IChannelAnalyser FindAnalyser(Guid id);
    IChannelAnalyser GetOrCreateAnalyser(Guid id);
    IChannelAnalyser RemoveAnalyser(Guid id);

    /// <summary>
    /// Defaults: main stream preferred, key frames not always decoded, local stream.
    /// </summary>
    IChannelAnalyser AddAnalyser(Guid id, bool priorityMainStream = true, bool alwaysDecodeKeyFrames = false, bool remoteStream = false);
}
