/*
 * Collects one machine's hardware facts for telemetry. The OS string is read from
 * Environment.OSVersion, and the processor, video card and network lists are stored as passed.
 * Drive and server details are derived only when those inputs are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class ComputerInfo
    {
        public ComputerInfo(
            ServerInfo serverInfo,
            List<DriveHardware> drivesHardware,
            string processorName,
            List<string> videoCards,
            List<NetworkInterfaceInfo> networkInterfaces)
        {
            OperatingSystem = Environment.OSVersion.VersionString;
            ProcessorName = processorName;
            NetworkInterfaces = networkInterfaces;
            VideoCards = videoCards;

            // With null drivesHardware, DiskDrives stays null rather than empty, and each drive's
            // byte size is turned into megabytes by DiskDriveInfo.
            if (drivesHardware != null)
            {
                DiskDrives = drivesHardware
                    .Select(hardware => new DiskDriveInfo(hardware))
                    .ToList();
            }

            // Without serverInfo, RamSizeMb, ClockRateMhz and CoreNumber keep their default of 0.
            if (serverInfo != null)
            {
                // Integer division drops any remainder below 1 MB: 8,589,934,592 bytes gives 8192.
                RamSizeMb = serverInfo.TotalRamBytes / (1024 * 1024);
                ClockRateMhz = (int)serverInfo.ClockRate;
                CoreNumber = serverInfo.CoreNumber;
            }
        }

        public string OperatingSystem { get; }

        public string ProcessorName { get; }

        public long RamSizeMb { get; }

        public int ClockRateMhz { get; }

        public int CoreNumber { get; }

        public List<DiskDriveInfo> DiskDrives { get; }

        public List<string> VideoCards { get; }

        public List<NetworkInterfaceInfo> NetworkInterfaces { get; }
    }
}
