/*
 * Gathers system telemetry into a single object. The single-argument constructor fills everything
 * derived from CommonConfig, plus the application name and the trial flag. The three-argument
 * constructor calls it first, then queries SystemInfoCollector for hardware and server data.
 * Values that depend on server data stay null when the collector returns no server info: the
 * licence parts, the server id, and archive drive info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Core;
using Gardalor.Server;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class SystemInfo
    {
        public ComputerInfo ComputerInfo { get; }
        /// <summary>
        /// ServerStatisticsInfo and WebMonitoringInfo have public setters, so callers can replace
        /// them after construction; most other parts are fixed.
        /// </summary>
        public ServerStatisticsInfo ServerStatisticsInfo { get; set; }
        public GroupedParametersOfCameras GroupedParametersOfCameras { get; }
        public UsersAndGroupsInfo UsersAndGroupsInfo { get; private set; }
        public ArchiveDrivesInfo ArchiveDrivesInfo { get; }
        public PlansInfo PlansInfo { get; }
        public ViewsInfo ViewsInfo { get; }
        public LicenseInfo LicenseInfo { get; }
        public WebMonitoringInfo WebMonitoringInfo { get; set; }
        public string ApplicationName { get; }
        public bool IsDemo { get; }
        public string ConfigurationApplyTimeUtc { get; }
        public string LicenseKeyId { get; }
        public string ServerId { get; }


        /// <summary>
        /// Fills only the configuration-derived parts; ComputerInfo, LicenseInfo, LicenseKeyId,
        /// ServerId and ArchiveDrivesInfo stay null on this path.
        /// </summary>
        public SystemInfo(CommonConfig commonConfig)
        {
            // The timestamp is stored as text in DateTimeFormats.DateTimeMillisFormat, which keeps
            // milliseconds.
            ConfigurationApplyTimeUtc = commonConfig.TimeStamp.ToString(DateTimeFormats.DateTimeMillisFormat);
            UsersAndGroupsInfo = new UsersAndGroupsInfo(commonConfig);
            WebMonitoringInfo = new WebMonitoringInfo(commonConfig.MonitoringInfo);
            ServerStatisticsInfo = new ServerStatisticsInfo(commonConfig);
            GroupedParametersOfCameras = new GroupedParametersOfCameras(commonConfig);
            PlansInfo = new PlansInfo(commonConfig.Plans);
            // SecMaps is copied into a list because ViewsInfo needs a List and reads Count from
            // it.
            ViewsInfo = new ViewsInfo(commonConfig.SecMaps.ToList(), commonConfig.SecMapsSwitchersCount);
            ApplicationName = AppEnvironment.ExecutableName;
            IsDemo = AppEnvironment.IsTrialExpired;
        }

        /// <summary>
        /// Chains to the configuration constructor, so by the time the collector runs, all
        /// CommonConfig-based parts are already set.
        /// </summary>
        public SystemInfo(
            CommonConfig commonConfig,
            IServerInfoResolver serverInfoGetter,
            IServiceFactoryHub platformServicesProvider)
            : this(commonConfig)
        {
            // Each collector call is made once and its result stored in a local, so one snapshot
            // is used for the rest of the constructor.
            SystemInfoCollector systemInfoCollector = new SystemInfoCollector(serverInfoGetter, platformServicesProvider);
            ServerInfo serverInfo = systemInfoCollector.GetServerInfo();
            List<DriveHardware> drivesHardwareData = systemInfoCollector.GetDisks();
            string processorName = systemInfoCollector.GetProcessorName();
            var videoCards = systemInfoCollector.GetVideoCards();
            var networkInterfacesInfo = systemInfoCollector.GetNetworkInterfaces();
            // The null-conditional read means missing server info also leaves the logical drive
            // settings null.
            var logicDriveSettings = serverInfo?.CachedLogicDrives;

            // ComputerInfo is always built on this path, even when serverInfo is null.
            ComputerInfo = new ComputerInfo(serverInfo, drivesHardwareData, processorName, videoCards,
                networkInterfacesInfo);

            // With no server info, LicenseKeyId, ServerId and LicenseInfo stay null; the
            // serverInfo members used inside are not checked for null.
            if (serverInfo != null)
            {
                LicenseKeyId = serverInfo.LicenseInformation.LicenseId;
                ServerId = serverInfo.ServerId.ToString();
                LicenseInfo = new LicenseInfo(serverInfo.LicenseParameters, serverInfo.UsedLicenses);
            }

            // ArchiveDrivesInfo is built only when cached logical drive settings exist; otherwise
            // it stays null.
            if (logicDriveSettings != null)
            {
                ArchiveDrivesInfo = new ArchiveDrivesInfo(logicDriveSettings);
            }
        }
    }
}
