/*
 * Contract for the hosting server. It covers settings, identity, licensing, state loading and
 * saving, problems, replication, maintenance mode, the certificate and realtime camera channels.
 * Several members are marked Obsolete, with messages pointing to IServerArchiveReaderProvider.
 */
using System;
using System.Collections.Generic;

using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics;

namespace Gardalor
{
    public interface IServerHost
    {
        ServerSettings ServerSettings { get; }

        /// <summary>
        /// The attribute message, in Russian, directs callers to
        /// IServerArchiveReaderProvider.GetArchiveReader instead.
        /// </summary>
        [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetArchiveReader()")]
        IArchiveReaderService GetArchiveReader();

        void SetNewServerSettings(ServerSettings settings);

        [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetServerId()")]
        Guid ServerId { get; }

        [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetServerPort()")]
        int ServerPort { get; }

        [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetServerState()")]
        ServerStates ServerState { get; }

        bool IsLicensed { get; }
        string ServerName { get; }
        string ServerVersion { get; }
        IncorrectConfigProblem ConfigProblem { get; }
        SubSystemStates SubSystemState { get; }
        ServerProblems Problems { get; }
        DateTime StartTime { get; }

        void Initialize();
        bool CanStop();
        void Shutdown();
        /// <summary>
        /// LoadState takes an access kind and returns a saveable state; SaveState takes no
        /// arguments.
        /// </summary>
        ServerStateSaveable LoadState(ServerStateAccess access);

        void SaveState();
        /// <summary>
        /// LocalState, RemoteState, CustomData, ServiceHandle and LicenseKey are typed as object,
        /// so callers must cast them.
        /// </summary>
        object LocalState { get; }
        object RemoteState { get; }

        object CustomData { get; set; }

        [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetTotalLicParams()")]
        LicParams LicenseParameters { get; set; }

        [Obsolete("Используйте сервис IServerArchiveReaderProvider.GetUsedLicParams()")]
        LicParams UsedLicenses { get; set; }

        List<DriveHardwareSmartInfo> DrivesSmartInfo { get; set; }

        bool IsReplicationServer { get; }
        ReplicationInfo GetReplicationInfo();

        bool IsMaintenanceMode { get; set; }
        IConfigProvider GetConfigProvider();

        object ServiceHandle { get; }

        /// <summary>
        /// The certificate is held as raw bytes.
        /// </summary>
        byte[] CertificateData { get; set; }

        object LicenseKey { get; }

        void DistributeCoreEvent(CoreEvent coreEvent);
        IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; }

        /// <summary>
        /// Two overloads: one by channel id, one by channel id and a number.
        /// </summary>
        RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId);

        RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num);
        /// <summary>
        /// Returns all realtime camera channels as an enumerable.
        /// </summary>
        IEnumerable<RealTimeCameraChannel> GetServerRealtimeCameraChannels();

        bool IsChannelEnabled(Guid channelId);
    }
}
