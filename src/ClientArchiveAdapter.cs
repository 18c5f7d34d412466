/*
 * Declares an archive channel, identified by its channel id, that is started with a timestamp
 * source, an archive writer, a frame source and an event id, then synchronized and fed realtime
 * video frames. It also declares an audio stream that exposes its format fields alongside its raw
 * bytes.
 */
using System;
using Gardalor;
using NewArchive = Gardalor.NewArchive;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;
using Sound = Gardalor.Sound;

public interface IArchiveChannel : IDisposable
{
    Guid ChannelId { get; }
    NewArchive.ArchiveTypes ArchiveType { get; }
    IFrameWriter FrameSource { get; }
    void StartArchive(ITimestampProvider realtimeEvent, IArchiveFrameWriter baseInfo, IFrameSource fileInfo, Guid realtimeEventId);
    void Synchronize();
    void NotifyAboutRealtimeVideoFrame(RealTimeFrameProviding.RawFrameWrapper rawFrame);
}

/// <summary>
/// Also extends IReferencedData and IEncodedFrame, so an implementer must meet those contracts as
/// well as the members below.
/// </summary>
public interface IAudioStream : IDisposable, IReferencedData, IEncodedFrame
{
    int SampleRate { get; }
    int BitsPerSample { get; }
    int Channels { get; }
    int FrameCount { get; }
    Sound.WaveFormat Format { get; }
    byte[] Data { get; }
    double GetDuration();
}
