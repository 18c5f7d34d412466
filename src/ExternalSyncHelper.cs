/*
 * Owns a channel's archive synchronizers and moves them through one lifecycle: create, initialize
 * once, then notify and synchronize repeatedly, then dispose. The isReplicationServer flag picks
 * the replication or device-archive creation path and is stored so initialization builds the
 * matching frame source. Initialization subscribes each synchronizer to an ArchiveFrameWriter, a
 * frame source and a balancer id. The create, initialize, notify and synchronize loops log each
 * synchronizer's errors so one failure doesn't stop the rest, but rethrow OutOfMemoryException.
 */
using System;
using System.Collections.Generic;

using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.NewArchive;

internal class ExternalSyncHelper : IDisposable
{
    /// <summary>
    /// Filled only by the Create methods, each adding at most one entry; calling
    /// TryCreateSynchronizers again appends rather than replaces.
    /// </summary>
    private readonly List<IArchiveChannelReader> _synchronizers =
        new List<IArchiveChannelReader>();

    /// <summary>
    /// Volatile so a call from another thread sees the flag once it is set.
    /// </summary>
    private volatile bool _isInitialized;
    /// <summary>
    /// Must be set by TryCreateSynchronizers first; otherwise it is false and initialization takes
    /// the device path.
    /// </summary>
    private bool _isReplicationServer;

    public void TryCreateSynchronizers(
        SecChannel chDef,
        IEventWriter archiveWriter,
        IArchiveSynchronizerFactory archiveSynchronizing,
        ArchiveTypes archiveType,
        bool isReplicationServer,
        IReplicationArchiveProvider replicationArchiveProvider)
    {
        try
        {
            // Stored before branching, so it is kept even when creation throws.
            _isReplicationServer = isReplicationServer;

            if (isReplicationServer)
            {
                CreateReplicationArchiveSynchronizers(chDef, archiveWriter, archiveSynchronizing, archiveType, replicationArchiveProvider);
            }
            else
            {
                CreateDeviceArchiveSynchronizers(chDef, archiveWriter, archiveSynchronizing, archiveType);
            }
        }
        catch (OutOfMemoryException)
        {
            // Rethrown instead of logged, so the process sees the memory failure.
            throw;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "ExternalSyncHelper create");
        }
    }

    public void TryInitializeSynchronizers(
        IEventWriter archiveWriter,
        int maxArchiveQueueSizeForSynchronizers,
        IReplicationArchiveProvider replicationArchiveProvider)
    {
        if (_isInitialized)
        {
            return;
        }

        // Set before the loop, so a second call returns at once and failed subscriptions are never
        // retried.
        _isInitialized = true;

        foreach (IArchiveChannelReader externalSynchronizer in _synchronizers)
        {
            try
            {
                IFrameSource archiveReader;

                if (_isReplicationServer)
                {
                    // On both paths replicationArchiveProvider is used for the balancer id below,
                    // so a null provider fails each subscription and is logged.
                    archiveReader = replicationArchiveProvider.GetReplicationArchiveFramesReceiver(externalSynchronizer.ChannelId);
                }
                else
                {
                    DvrFrameSource externalFrameProvider = new DvrFrameSource(externalSynchronizer.ChannelId);

                    archiveReader = externalFrameProvider;
                }

                ArchiveFrameWriter archiveWriterStream;
                
                ArchiveTypes archiveType = externalSynchronizer.ArchiveType;
                // The archive type comes from the synchronizer, not from the type passed at
                // creation.
                archiveWriterStream = new ArchiveFrameWriter(externalSynchronizer.ChannelId, archiveType, externalSynchronizer.Archive, archiveWriter, maxArchiveQueueSizeForSynchronizers);

                Guid id = replicationArchiveProvider.GetExternalBalancerId(externalSynchronizer.ChannelId);

                // The same writer is passed twice because it implements both ITimeProvider and
                // IFrameArchiveWriter.
                externalSynchronizer.Subscribe(archiveWriterStream, archiveWriterStream, archiveReader, id);
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "ExternalSyncHelper initialize");
            }
        }
    }

    public void TryNotifyAboutRealtimeVideoFrame(Gardalor.RealTimeFrameProviding.RawFrameWrapper rawFrame)
    {
        foreach (IArchiveChannelReader externalSynchronizer in _synchronizers)
        {
            try
            {
                // Each synchronizer gets the same frame; one throwing still lets the rest be
                // notified.
                externalSynchronizer.NotifyAboutRealtimeVideoFrame(rawFrame);
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "ExternalSyncHelper TryNotifyAboutRealtimeVideoFrame");
            }
        }
    }

    public void TrySynchronize()
    {
        foreach (IArchiveChannelReader externalSynchronizer in _synchronizers)
        {
            try
            {
                externalSynchronizer.Synchronize();
            }
            catch (OutOfMemoryException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "ExternalSyncHelper TrySynchronize");
            }
        }
    }

    public void Dispose()
    {
        // Every exception is logged here, and the list is not cleared, so each entry stays in it
        // after disposal.
        foreach (IArchiveChannelReader externalSynchronizer in _synchronizers)
        {
            try
            {
                externalSynchronizer.Dispose();
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "ExternalSyncHelper Dispose");
            }
        }
    }

    private void CreateDeviceArchiveSynchronizers(
        SecChannel chDef,
        IEventWriter archiveWriter,
        IArchiveSynchronizerFactory archiveSynchronizing,
        ArchiveTypes archiveType)
    {
        // Device synchronization is created only from the Service archive; a call with any other
        // type adds nothing.
        if (archiveType != ArchiveTypes.Service)
        {
            return;
        }

        if (ArchiveSyncPolicy.DeviceArchiveSynchronizationEnabled(chDef))
        {
            // Frames go to the channel's Device archive, although this path runs only for the
            // Service type.
            IFrameWriter2 archiveWriterStream = archiveWriter.GetArchive(ArchiveTypes.Device, chDef.Id);

            IArchiveChannelReader externalSynchronizer = archiveSynchronizing.GetSynchronizer(chDef.Id, archiveWriterStream);
            _synchronizers.Add(externalSynchronizer);
        }
    }

    private void CreateReplicationArchiveSynchronizers(
        SecChannel chDef,
        IEventWriter archiveWriter,
        IArchiveSynchronizerFactory archiveSynchronizing,
        ArchiveTypes archiveType,
        IReplicationArchiveProvider replicationArchiveProvider)
    {
        // The replication path checks only ArchiveEnabled, not the device synchronization policy.
        if (!chDef.ArchiveEnabled)
        {
            return;
        }

        // Unlike the device path, frames go to the archive type passed in.
        IFrameWriter2 archiveWriterStream = archiveWriter.GetArchive(archiveType, chDef.Id);
        ReplicationSheduler replicationSheduler = replicationArchiveProvider.GetReplicationSheduler(chDef.Id);
        IArchiveChannelReader externalSynchronizer = archiveSynchronizing.CreateExternalReplicationArchiveSynchronizer(chDef.Id, archiveWriterStream, archiveType, replicationSheduler);
        _synchronizers.Add(externalSynchronizer);
    }
}
