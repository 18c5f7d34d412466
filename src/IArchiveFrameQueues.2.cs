/*
 * Disposable contract exposing a channel and a device identifier, plus two writers that accept
 * frame references: one for the main archive video queue and one for the alternate.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IArchiveFrameQueues : IDisposable
{
    Guid ChannelId { get; }

    Guid DeviceId { get; }

    IQueueWriter<FrameRef> AltArchVideoFrameQueue { get; }

    IQueueWriter<FrameRef> MainArchVideoFrameQueue { get; }
}
