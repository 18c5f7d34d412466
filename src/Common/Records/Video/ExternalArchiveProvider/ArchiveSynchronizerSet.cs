/*
 * Holds the archive synchronizers for one channel and passes each call on to every one of them.
 * TryCreateSynchronizers adds at most one synchronizer per call. On a replication server it adds
 * one driven by the channel's replication scheduler when archiving is enabled. Otherwise it adds
 * one writing to the internal archive, but only for RECORD archives with device archive
 * synchronization enabled. TryInitializeSynchronizers then starts each synchronizer once, with a
 * frame receiver and a queued synchronizer. Per-synchronizer failures are logged so the remaining
 * synchronizers still run; only OutOfMemoryException escapes, and Dispose rethrows nothing.
 */
using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Config.ConfigProviding;
using Gardalor.ConfigProviding;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Common.Cameras.Settings;
using Common.NewArchive;
using Common.Records.Video.ArchiveFramesProvider;

namespace Common.Records.Video.ExternalArchiveProvider
{
    internal class ArchiveSynchronizerSet : IDisposable
    {
        public void TryCreateSynchronizers(
            Gardalor.Config.SecChannel chDef,
            IEventWriter archiveWriter,
            IArchiveSynchronizerFactory archiveSynchronizing,
            ArchiveTypes archiveType, bool isReplicationServer, Gardalor.ConfigProviding.IReplicationArchiveProvider replicationArchiveProvider)
        {
            try
            {
                // The stored mode decides which frame receiver TryInitializeSynchronizers builds,
                // so creation has to happen before initialization.
                this.isReplicationServer = isReplicationServer;

                if (isReplicationServer)
                    CreateReplicationArchiveSynchronizers(chDef, archiveWriter, archiveSynchronizing, archiveType, replicationArchiveProvider);
                else
                    CreateDeviceArchiveSynchronizers(chDef, archiveWriter, archiveSynchronizing, archiveType);
            }
            catch (OutOfMemoryException) { throw; }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; a synchronizer added before the failure stays
                // in the list.
                ErrorLogger.LogException(ex, "ExternalSyncHelper create");
            }
        }

        public void TryInitializeSynchronizers(IEventWriter archiveWriter, int maxArchiveQueueSizeForSynchronizers, IReplicationArchiveProvider replicationArchiveProvider, Gardalor.Config.IChannelsConfigReader channelsConfigReader, Gardalor.Config.IMultiServerConfigReader multiServerConfigReader)
        {
            // Only the first call does any work; synchronizers added after it are never started
            // here.
            if (isInitialized)
                return;

            isInitialized = true;

            foreach (IArchiveChannel synchronizer in synchronizers)
            {
                try
                {
                    IFrameSource framesReceiver;

                    if (isReplicationServer)
                    {
                        // In replication mode, frames come from the replication provider for the
                        // synchronizer's channel.
                        framesReceiver = replicationArchiveProvider.GetReplicationArchiveFramesReceiver(synchronizer.ChannelId);
                    }
                    else
                    {
                        // Outside replication mode, a live source is built from the channel's
                        // configuration; if this throws, the exception is logged below and the
                        // loop moves on.
                        Gardalor.Config.ChannelFullConfig chConfig = channelsConfigReader.FindChannelConfig(synchronizer.ChannelId);
                        framesReceiver = new LiveFrameSource(channelsConfigReader.ServerForChannelResolver, multiServerConfigReader, chConfig.ChDef);
                    }

                    ArchiveTypes archiveType = synchronizer.ArchiveType;
                    // The same QueuedArchiveSynchronizer is passed as both of the first two
                    // StartArchive arguments. It pairs the synchronizer's own FrameSource with the
                    // shared writer, bounded by maxArchiveQueueSizeForSynchronizers.
                    var archiveReaderProvider = new QueuedArchiveSynchronizer(synchronizer.ChannelId, archiveType, synchronizer.FrameSource, archiveWriter, maxArchiveQueueSizeForSynchronizers);
                    // The balancer id is requested from replicationArchiveProvider in both modes,
                    // so that provider is used even when this is not a replication server.
                    Guid externalBalancerId = replicationArchiveProvider.GetExternalBalancerId(synchronizer.ChannelId);

                    synchronizer.StartArchive(archiveReaderProvider, archiveReaderProvider, framesReceiver, externalBalancerId);
                }
                catch (OutOfMemoryException) { throw; }
                catch (Exception ex)
                {
                    ErrorLogger.LogException(ex, "ExternalSyncHelper initialize");
                }
            }
        }

        /// <summary>
        /// Each realtime frame goes to every synchronizer; one that throws is logged and does not
        /// stop the others.
        /// </summary>
        public void TryNotifyAboutRealtimeVideoFrame(RawFrameWrapper rawFrame)
        {
            foreach (IArchiveChannel synchronizer in synchronizers)
            {
                try
                {
                    synchronizer.NotifyAboutRealtimeVideoFrame(rawFrame);
                }
                catch (OutOfMemoryException) { throw; }
                catch (Exception ex)
                {
                    ErrorLogger.LogException(ex, "ExternalSyncHelper TryNotifyAboutRealtimeVideoFrame");
                }
            }
        }

        public void Synchronize()
        {
            foreach (IArchiveChannel synchronizer in synchronizers)
            {
                try
                {
                    synchronizer.Synchronize();
                }
                catch (OutOfMemoryException) { throw; }
                catch (Exception ex)
                {
                    ErrorLogger.LogException(ex, "ExternalSyncHelper TrySynchronize");
                }
            }
        }

        /// <summary>
        /// Each synchronizer gets a Dispose attempt even if an earlier one throws; the list itself
        /// is not cleared.
        /// </summary>
        public void Dispose()
        {
            foreach (IArchiveChannel synchronizer in synchronizers)
            {
                try
                {
                    synchronizer.Dispose();
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogException(ex, "ExternalSyncHelper Dispose");
                }
            }
        }

        /// <summary>
        /// The device path only applies to RECORD archives; any other archive type adds nothing.
        /// </summary>
        private void CreateDeviceArchiveSynchronizers(Gardalor.Config.SecChannel chDef, IEventWriter archiveWriter, IArchiveSynchronizerFactory archiveSynchronizing, ArchiveTypes archiveType)
        {
            if (archiveType != ArchiveTypes.RECORD)
                return;

            if (ArchiveSyncPolicy.DeviceArchiveSynchronizationEnabled(chDef))
            {
                // Synchronized frames are written to the INTERNAL archive of the channel, not to
                // the RECORD archive that triggered this path.
                var channelArchive = archiveWriter.GetArchive(ArchiveTypes.INTERNAL, chDef.Id);
                var synchronizer = archiveSynchronizing.CreateReplicationSynchronizer(chDef.Id, channelArchive);
                synchronizers.Add(synchronizer);
            }
        }

        private void CreateReplicationArchiveSynchronizers(Gardalor.Config.SecChannel chDef, IEventWriter archiveWriter, IArchiveSynchronizerFactory archiveSynchronizing, ArchiveTypes archiveType, IReplicationArchiveProvider replicationArchiveProvider)
        {
            if (!chDef.ArchiveEnabled)
                return;

            // The replication path writes to the archive of the requested type and uses the
            // channel's replication scheduler.
            IFrameWriter channelArchive = archiveWriter.GetArchive(archiveType, chDef.Id);
            Gardalor.Config.ReplicationSheduler replicationSheduler = replicationArchiveProvider.GetReplicationSheduler(chDef.Id);

            IArchiveChannel synchronizer = archiveSynchronizing.CreateExternalReplicationArchiveSynchronizer(chDef.Id, channelArchive, archiveType, replicationSheduler);
            synchronizers.Add(synchronizer);
        }

        private readonly List<IArchiveChannel> synchronizers = new List<IArchiveChannel>();
        /// <summary>
        /// Volatile so that the flag set at the start of initialization is seen by other threads
        /// that call it.
        /// </summary>
        private volatile bool isInitialized;
        private bool isReplicationServer;
    }
}
