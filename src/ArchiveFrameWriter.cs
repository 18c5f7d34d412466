/*
 * Connects one channel's archive frame stream and the event writer to the time-provider and
 * frame-writer roles a synchronizer subscribes to. GetLastSyncTime asks the archive index for the
 * channel's latest video record time for the configured archive type. CanWrite throttles callers
 * by the default writer's queue length, and WriteFramesToArchive passes each frame to the stream.
 */
using System;

using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public class ArchiveFrameWriter : ITimeProvider, IFrameArchiveWriter
{
    private readonly Guid _channelId;
    private readonly ArchiveTypes _archiveType;
    private readonly IFrameWriter2 _archiveFramesWriterStream;
    private readonly IEventWriter _archiveWriter;
    private readonly int _maxArchiveQueueSize;

    /// <summary>
    /// Tick state owned by RefreshTickTimer, passed by reference so the helper can update it
    /// between calls.
    /// </summary>
    private int _canWriteCheckTicks;
    /// <summary>
    /// Starts false and holds the last computed answer between refreshes.
    /// </summary>
    private bool _canWrite;

    public ArchiveFrameWriter(
        Guid channelId,
        ArchiveTypes archiveType,
        IFrameWriter2 archiveFramesWriterStream,
        IEventWriter archiveWriter,
        int maxArchiveQueueSize)
    {
        // Only the two writers are checked; a queue limit of 0 makes CanWrite false for any
        // non-negative queue length.
        if (archiveFramesWriterStream == null)
        {
            throw new ArgumentNullException(nameof(archiveFramesWriterStream));
        }

        if (archiveWriter == null)
        {
            throw new ArgumentNullException(nameof(archiveWriter));
        }

        _channelId = channelId;
        _archiveType = archiveType;
        _archiveFramesWriterStream = archiveFramesWriterStream;
        _archiveWriter = archiveWriter;
        _maxArchiveQueueSize = maxArchiveQueueSize;
    }

    public DateTime? GetLastSyncTime()
    {
        // Stays null when the index lookup throws, so callers get no time rather than an
        // exception.
        DateTime? result = default;

        try
        {
            result = ServerFacade.GetArchiveReader().GetIndex().GetLastRecordTime(
                _channelId,
                _archiveType,
                MediaTypes.Video);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "ksldksdlksldedsa");
        }

        return result;
    }

    /// <summary>
    /// Returns true while the default writer's queue is below the limit. It
    /// is recomputed at most once per 500 ticks, and between refreshes it returns the cached value.
    /// Example: a limit of 100 and a queue of 100 gives false, which lets callers slow down.
    /// </summary>
    public bool CanWrite()
    {
        if (AppHelpers.RefreshTickTimer(ref _canWriteCheckTicks, 500))
        {
            _canWrite = _archiveWriter.GetDefaultWriter().QueueLength < _maxArchiveQueueSize;
        }

        return _canWrite;
    }

    public bool WriteFramesToArchive(RawFrameWrapper[] frames)
    {
        try
        {
            // An empty array returns true; a null array throws inside the try, is logged and
            // returns false.
            foreach (RawFrameWrapper frame in frames)
            {
                _archiveFramesWriterStream.TryWriteAsync(frame);
            }

            // True only means nothing threw while the frames were handed over.
            return true;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "lsdksldksldklskdl");
        }

        return false;
    }
}
