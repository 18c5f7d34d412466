/*
 * Turns one drive's hardware record into telemetry fields, converting its size string to megabytes
 * when it parses as a whole number.
 */
using System;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class DiskDriveInfo
    {
        public DiskDriveInfo(DriveHardware driveHardware)
        {
            InterfaceType = driveHardware.InterfaceType;
            var sizeString = driveHardware.Size;
            Description = driveHardware.Description;
            // "500107862016" becomes "476940"; a null, empty or non-numeric size is kept as it is.
            SizeMb = long.TryParse(sizeString, out long sizeLong)
                ? $"{sizeLong / (1024 * 1024)}"
                : sizeString;
        }

        public string InterfaceType { get; }

        public string SizeMb { get; }

        public string Description { get; }
    }
}
