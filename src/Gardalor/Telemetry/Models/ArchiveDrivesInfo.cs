/*
 * Summarizes archive drive settings for telemetry. It keeps the maximum archive size and minimum
 * free space of each drive in input order, and counts how many drives there are of each drive
 * type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [GardalorSerializable]
    [Serializable]
    internal class ArchiveDrivesInfo
    {
        public ArchiveDrivesInfo(List<ArchiveDriveSettings> driveSettings)
        {
            MaxArchiveSizesMb = new List<int>();
            MinFreeSpacesMb = new List<int>();
            var driveTypesMap = new Dictionary<DriveType, int>();

            // Each setting adds exactly one entry to both size lists, so index i in each list
            // refers to the same drive. An empty settings list gives empty results.
            foreach (var setting in driveSettings)
            {
                this.MaxArchiveSizesMb.Add(setting.MaxArchiveSize);
                this.MinFreeSpacesMb.Add(setting.MinFreeSpace);

                // This tallies drives per DriveType. For example, two Fixed settings and one
                // Network setting give Fixed→2 and Network→1.
                if (!driveTypesMap.ContainsKey(setting.DriveType))
                {
                    driveTypesMap.Add(setting.DriveType, 0);
                }

                driveTypesMap[setting.DriveType]++;
            }

            // The order of DriveTypes follows dictionary enumeration, which is not specified.
            DriveTypes = driveTypesMap.Select(pair => new DriveTypeInfo(pair.Key, pair.Value)).ToList();
        }

        public List<DriveTypeInfo> DriveTypes { get; }
        public List<int> MaxArchiveSizesMb { get; }
        public List<int> MinFreeSpacesMb { get; }
    }
}
