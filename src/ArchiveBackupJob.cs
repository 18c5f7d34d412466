/*
 * Streams archived frames for a list of sources over a time window on a background thread and
 * hands each frame to a caller callback. Traverse wraps each source id in a channel source and
 * merges them through a channel synchronizer that starts at the start time. It pulls results until
 * the stream ends, a frame passes the end time, or Dispose raises the shared stop flag. The
 * completion callback runs only when the walk was not stopped, and exceptions are logged instead.
 */
using System;
using System.Collections.Generic;

using Gardalor.Archiving;
using Gardalor.Util;

public class ArchiveBackupJob : IDisposable
{
    readonly IArchiveFramesService _archiveFramesReceiverFabric;
    readonly List<Guid> _srcIds;
    readonly DateTime _startFrom;
    readonly DateTime _finishTill;
    readonly bool _backupSubstreams;
    readonly Action<Guid, ArchiveFrameData> _frameDistribute;
    readonly Action _backupFinished;
    /// <summary>
    /// Dispose writes this flag on the caller's thread and the worker loop reads it, so it is
    /// volatile to make the change visible without a lock.
    /// </summary>
    volatile bool _finish;

    public ArchiveBackupJob(IArchiveFramesService archiveFramesReceiverFabric,
        List<Guid> srcIds, DateTime startFrom, DateTime finishTill, bool backupSubstreams,
        Action<Guid, ArchiveFrameData> frameDistribute, Action backupFinished)
    {
        if (archiveFramesReceiverFabric == null)
            throw new ArgumentNullException("archiveFramesReceiverFabric");
        if (srcIds == null)
            throw new ArgumentNullException("srcIds");
        if (frameDistribute == null)
            throw new ArgumentNullException("frameDistribute");
        if (backupFinished == null)
            throw new ArgumentNullException("backupFinished");

        _archiveFramesReceiverFabric = archiveFramesReceiverFabric;
        _srcIds = srcIds;
        _startFrom = startFrom;
        _finishTill = finishTill;
        _backupSubstreams = backupSubstreams;
        _frameDistribute = frameDistribute;
        _backupFinished = backupFinished;
    }

    /// <summary>
    /// Returns at once, and each call starts another worker thread.
    /// </summary>
    public void Start2()
    {
        ThreadUtils.CreateThread(Traverse, "ArchiveBackupManager").Start();
    }

    void Traverse()
    {
        try
        {
            // Keys are positions 0..n-1 in the source list, so the ids [A, B] give 0→A and 1→B.
            var receivers = new Dictionary<int, IFrameSequencer>();
            int i = 0;
            foreach (var srcId in _srcIds)
            {
                receivers.Add(i, new ArchiveChannelSource(_archiveFramesReceiverFabric, srcId, null));
                ++i;
            }
            var receiver = new ArchiveExpertChannelsSync(receivers, true, 1, false,
                UrlBuilder.AbsoluteTimestampReader, Guid.NewGuid(), _backupSubstreams, _startFrom);
            ArchiveChannelsSyncResult<ArchiveFrameData> rdBase = receiver.GetNextData();
            try
            {
                while (!_finish && rdBase != null)
                {
                    if (rdBase.Data != null)
                    {
                        // The first frame stamped after the end time stops the walk. The break
                        // leaves its data undisposed here, so the finally block releases it.
                        if (rdBase.Data.frame != null && rdBase.Data.frame.FrameWrapper.TimeStamp > _finishTill)
                            break;
                        // Data with a null frame is not handed on.
                        if (rdBase.Data.frame != null)
                            _frameDistribute(rdBase.Data.frame.SrcId, rdBase.Data);
                        rdBase.Data.Dispose();
                    }
                    rdBase = receiver.GetNextData();
                }
            }
            finally
            {
                // This releases data after a break or after an exception from the callback. After
                // a normal end rdBase is null and nothing is left to release.
                if (rdBase != null && rdBase.Data != null) rdBase.Data.Dispose();
            }
            if (!_finish)
                _backupFinished();
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "uidfkmgdndfjk");
        }
    }

    /// <summary>
    /// Only requests a stop and does not wait for the thread. The worker sees the flag at its next
    /// loop check and then skips the completion callback.
    /// </summary>
    public void Dispose()
    {
        _finish = true;
    }
}
