/*
 * Pairs a drive type with how many drives of that type were counted, as an immutable telemetry
 * record.
 */
using System;
using System.IO;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class DriveTypeInfo
    {
        public DriveTypeInfo(DriveType driveType, int count)
        {
            DriveType = driveType;
            DrivesCountWithThisType = count;
        }

        public DriveType DriveType { get; }

        public int DrivesCountWithThisType { get; }
    }
}
