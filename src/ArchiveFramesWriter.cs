/*
 * Connects a synchronizer's output to the archive. It reports the channel's last archived video
 * frame time, tells whether the archive writer's message queue has room, and hands frames to a
 * frame writer queue.
 */
using System;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public class ArchiveFramesWriter : IOptionalTimeSource, IArchiveFrameWriter
{
    private readonly Guid _channelId;
    private readonly ArchiveTypes _archiveType;
    private readonly IFrameWriterQueue _archiveFramesWriterStream;
    private readonly IEventArchiveWriter _archiveWriter;
    private readonly int _MaxSimultaniousWriteQueueSize;
    private int _counter;
    private bool _queueHasRoom;

    public ArchiveFramesWriter(Guid channelId, ArchiveTypes archiveType, IFrameWriterQueue archiveFramesWriterStream, IEventArchiveWriter archiveWriter, int maxSimultaniousWriteQueueSize)
    {
        if (archiveFramesWriterStream == null)
            throw new ArgumentNullException("archiveFramesWriterStream");
        if (archiveWriter == null)
            throw new ArgumentNullException("archiveWriter");

        _channelId = channelId;
        _archiveType = archiveType;
        _archiveFramesWriterStream = archiveFramesWriterStream;
        _archiveWriter = archiveWriter;
        _MaxSimultaniousWriteQueueSize = maxSimultaniousWriteQueueSize;
    }

    public DateTime? GetOptionalTime()
    {
        DateTime? lastFrameTime = null;
        try
        {
            lastFrameTime = VideoServerFacade.GetInstance().GetArchiveBuffers().GetLastFrameTime(_channelId, _archiveType, MediaTypes.Video);
        }
        catch (Exception ex)
        {
            // A failed lookup is logged and reported as null, the same as no known frame.
            LogHost.LogException(ex, "ksldksdlksldedsa");
        }
        return lastFrameTime;
    }

    public bool IsArchiveReady()
    {
        // The queue size is re-read only when ResetTickIfExpired returns true for the 500
        // interval. Otherwise the cached answer is returned, which is false until the first
        // refresh.
        if (DateTimeExtensions2.ResetTickIfExpired(ref _counter, 500))
            _queueHasRoom = _archiveWriter.GetArchive().MessagesQueueSize < _MaxSimultaniousWriteQueueSize;
        return _queueHasRoom;
    }

    public bool WriteFramesToArchive(RawFrameWrapper[] frames)
    {
        try
        {
            foreach (var frame in frames)
            {
                // True only means each frame was passed to TryWriteAsync without throwing. If one
                // throws, the earlier frames stay handed over and false is returned.
                _archiveFramesWriterStream.TryWriteAsync(frame);
            }
            return true;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "lsdksldksldklskdl");
        }
        return false;
    }
}
