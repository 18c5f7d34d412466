/*
 * Exposes a camera id and a channel id with two frame queue writers, one for the main archive
 * stream and one for the alternate stream; it is disposable.
 */
#region

using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

#endregion

public interface IArchiveChannel : IDisposable
{
    Guid CameraId { get; }
    Guid ChannelId { get; }
    IQueueWriter<FrameRef> AltArchVideoFrameQueue { get; }
    IQueueWriter<FrameRef> MainArchVideoFrameQueue { get; }
}
