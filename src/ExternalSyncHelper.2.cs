/*
 * Manages archive synchronizers through a fixed order of calls. TryCreateSynchronizers adds
 * synchronizers by server role, and TryInitializeSynchronizers then wires each one, once, to a
 * frame source and an ArchiveFramesWriter. Notification, synchronization and Dispose then fan out
 * to every listed synchronizer; failures are logged per synchronizer and the loop goes on, and
 * OutOfMemoryException is rethrown except in Dispose. RealTimeFramesReceiver turns realtime
 * DvrArchiveProvider playback into frame and playback events.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.Archiving;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;

internal class ExternalSyncHelper : IDisposable
{
    #region fields

    private readonly List<IChannelArchive> _synchronizers = new List<IChannelArchive>();
    private volatile bool _initialized;
    /// <summary>
    /// Stored by TryCreateSynchronizers and read by TryInitializeSynchronizers to pick the frame
    /// source, so creation must come first.
    /// </summary>
    private bool _isReplicationServer;

    #endregion fields

    # region public methods
    public void TryCreateSynchronizers(SecChannel chDef, IEventArchiveWriter archiveWriter, IArchiveSynchronizerFactory archiveSynchronizing, ArchiveTypes archiveType, bool isReplicationServer, IReplicationArchiveProvider replicationArchiveProvider)
    {
        try
        {
            _isReplicationServer = isReplicationServer;
            if (isReplicationServer)
                CreateReplicationArchiveSynchronizers(chDef, archiveWriter, archiveSynchronizing, archiveType, replicationArchiveProvider);
            else
                CreateDeviceArchiveSynchronizers(chDef, archiveWriter, archiveSynchronizing, archiveType);
        }
        catch (Exception e)
        {
            // Creation failures are logged and leave the list without that synchronizer;
            // out-of-memory is rethrown.
            if (e is OutOfMemoryException) throw;
            LogHost.LogException(e, "ExternalSyncHelper create");
        }
    }

    public void TryInitializeSynchronizers(IEventArchiveWriter archiveWriter, int maxArchiveQueueSizeForSynchronizers, IReplicationArchiveProvider replicationArchiveProvider, IChannelsConfigReader channelsConfigReader, IMultiServerConfigReader multiServerConfigReader)
    {
        // The flag is set before the loop, so later calls return at once even if the first saw an
        // empty list or every synchronizer failed. Synchronizers added afterwards are never wired.
        if (_initialized)
            return;
        _initialized = true;

        foreach (IChannelArchive synchronizer in _synchronizers)
        {
            try
            {
                IRawFrameSource receiver;
                if (_isReplicationServer)
                {
                    // A replication server reads frames from the replication provider; otherwise a
                    // realtime receiver is built from the channel's configuration.
                    receiver = replicationArchiveProvider.GetReplicationArchiveFramesReceiver(synchronizer.ChannelId);
                }
                else
                {
                    ChannelFullConfig ccfg = channelsConfigReader.FindChannelConfig(synchronizer.ChannelId);
                    // If FindChannelConfig returns null, reading ChDef throws and only this
                    // synchronizer is skipped.
                    receiver = new RealTimeFramesReceiver(channelsConfigReader.ServerForChannelResolver, multiServerConfigReader, ccfg.ChDef);
                }
                var archiveType = synchronizer.ArchiveType;
                // One writer serves as both the time source and the frame writer, since it
                // implements both interfaces; its queue is the synchronizer's own Archive.
                var framesWriter = new ArchiveFramesWriter(synchronizer.ChannelId, archiveType, synchronizer.Archive, archiveWriter, maxArchiveQueueSizeForSynchronizers);
                // The replication provider is used in both modes here, so a null provider makes
                // every synchronizer fail and be logged.
                var externalBalancerId = replicationArchiveProvider.GetExternalBalancerId(synchronizer.ChannelId);
                synchronizer.WriteArchiveEntry(framesWriter, framesWriter, receiver, externalBalancerId);
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException) throw;
                LogHost.LogException(e, "ExternalSyncHelper initialize");
            }
        }
    }

    public void TryNotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame)
    {
        // Each synchronizer gets the frame independently; one that throws does not stop the rest.
        foreach (var synchronizer in _synchronizers)
        {
            try
            {
                synchronizer.NotifyAboutRealtimeVideoFrame(rawFrame);
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException) throw;
                LogHost.LogException(e, "ExternalSyncHelper TryNotifyAboutRealtimeVideoFrame");
            }
        }
    }

    public void TrySynchronize()
    {
        // As with notification, a failing synchronizer is logged and the next one still runs.
        foreach (var synchronizer in _synchronizers)
        {
            try
            {
                synchronizer.Synchronize();
            }
            catch (Exception e)
            {
                if (e is OutOfMemoryException) throw;
                LogHost.LogException(e, "ExternalSyncHelper TrySynchronize");
            }
        }
    }

    public void Dispose()
    {
        foreach (var synchronizer in _synchronizers)
        {
            try
            {
                synchronizer.Dispose();
            }
            catch (Exception e)
            {
                // Every exception, out-of-memory included, is logged so each synchronizer gets a
                // dispose attempt; the list itself is kept.
                LogHost.LogException(e, "ExternalSyncHelper Dispose");
            }
        }
    }

    #endregion

    #region private methods
    private void CreateDeviceArchiveSynchronizers(SecChannel chDef, IEventArchiveWriter archiveWriter,
                                                  IArchiveSynchronizerFactory archiveSynchronizing, ArchiveTypes archiveType)
    {
        // Only device-type archives get a synchronizer, and its frames go to the SyncDevice stream
        // rather than the passed archive type.
        if (archiveType != ArchiveTypes.Device)
            return;

        if (ArchiveSyncPolicy.DeviceArchiveSynchronizationEnabled(chDef))
        {
            var archiveFramesWriterStream = archiveWriter.GetStreamForFramesWriting(ArchiveTypes.SyncDevice, chDef.Id);
            var synchronizer = archiveSynchronizing.CreateArchiveSynchronizer(chDef.Id, archiveFramesWriterStream);
            _synchronizers.Add(synchronizer);
        }
    }

    private void CreateReplicationArchiveSynchronizers(SecChannel chDef, IEventArchiveWriter archiveWriter, 
                                                       IArchiveSynchronizerFactory archiveSynchronizing, ArchiveTypes archiveType, IReplicationArchiveProvider replicationArchiveProvider)
    {
        // Replication writes into a stream of the given archive type and is driven by the
        // channel's scheduler from the provider.
        if (!chDef.ArchiveEnabled)
            return;

        var archiveFramesWriterStream = archiveWriter.GetStreamForFramesWriting(archiveType, chDef.Id);
        var sheduler = replicationArchiveProvider.GetReplicationSheduler(chDef.Id);
        var synchronizer = archiveSynchronizing.CreateExternalReplicationArchiveSynchronizer(chDef.Id, archiveFramesWriterStream, archiveType, sheduler);
        _synchronizers.Add(synchronizer);

    }
    #endregion
}

/// <summary>
/// Frame source that plays a channel in realtime mode and reports frames and playback stops as
/// events.
/// </summary>
public class RealTimeFramesReceiver : IRawFrameSource
{
    public event Action<RawFrameWrapper> NewFrame;
    public event Action PlaybackFailed;
    public event Action PlaybackEnded;

    private DvrArchiveProvider player;

    #region constructors
    public RealTimeFramesReceiver(Gardalor.Config.ConfigProviding.IServerForChannelResolver serverForChannelResolver, IMultiServerConfigReader multiServerConfigReader, SecChannel secChannel)
    {
        player = new DvrArchiveProvider(serverForChannelResolver, multiServerConfigReader, secChannel, DvrSearchMode.Realtime);
        // FrameProduced receives every playback result and maps it to one of the three events.
        player.Subscribe(FrameProduced);
    }
    #endregion constructors

    #region Реализация IRawFrameSource
    public double PollIntervalSeconds
    {
        get { return 0.05; }
    }

    public double RequestTimeoutMs
    {
        get { return 600000; } //10 minutes
    }
    #endregion

    #region public methods - реализация IRawFrameSource
    public void SeekTo(DateTime playStartTime)
    {
        // Starts playback at playStartTime, searching for the nearest frame.
        player.Play(true,
                    FrameProcessingDefaults.DefaultFactor,
                    false,
                    false,
                    HttpHelper.DefaultBufferSize,
                    playStartTime,
                    false,
                    false,
                    false,
                    Gardalor.NewArchive.SearchTypes.Nearest);
    }

    public void StopCapture()
    {
        player.Stop();
    }
    #endregion public methods

    #region private methods

    private void FrameProduced(Guid channelId, FrameRequestDataWithLink cmdResult)
    {
        // A null result, or a frameless result not at end of archive, raises PlaybackFailed. A
        // frameless end-of-archive result raises PlaybackEnded, and only a frame raises NewFrame.
        if (cmdResult == null)
        {
            RiseAsyncDisconnect();
        }
        else
        {
            if (cmdResult.frame == null)
            {
                if (cmdResult.IsEndOfArchive == true)
                {
                    RiseAsyncErrorDisconnect();
                }
                else
                {
                    RiseAsyncDisconnect();
                }
            }
            else
                RiseNewFrameReady(cmdResult.frame.FrameWrapper);
        }
    }

    private void RiseAsyncDisconnect()
    {
        // Copying the delegate first keeps a concurrent unsubscribe from nulling it between check
        // and call; with no subscribers nothing happens.
        var notifyAsyncDisconnect = PlaybackFailed;
        if (notifyAsyncDisconnect != null)
            notifyAsyncDisconnect();
    }

    private void RiseAsyncErrorDisconnect()
    {
        var notifyAsyncErrorDisconnect = PlaybackEnded;
        if (notifyAsyncErrorDisconnect!=null)
            notifyAsyncErrorDisconnect();
    }

    private void RiseNewFrameReady(RawFrameWrapper rawFrame)
    {
        var newFrame = NewFrame;
        if (newFrame != null)
            newFrame(rawFrame);
    }

    #endregion
}
