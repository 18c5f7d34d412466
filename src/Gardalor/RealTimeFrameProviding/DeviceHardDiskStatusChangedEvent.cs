using System;
using System.Runtime.InteropServices;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Reports a change in the hard disk status of a device. The disk number and status code are
    /// passed along as received, with no range check.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [Guid("0261EBEE-FE03-4A13-8327-1B62D3B6F9E5")]
    public class DeviceHardDiskStatusChangedEvent : RawEvent
    {
        /// <summary>
        /// Информация о хард диске.
        /// </summary>
        public string DiskInfo;
        /// <summary>
        /// Номер хард диска.
        /// </summary>
        public int DiskNumber;
        /// <summary>
        /// Код состояния диска.
        /// </summary>
        public int CodeStatus;

        /// <summary>
        /// A null disk info is stored as is; nothing here validates any of the three values.
        /// </summary>
        public DeviceHardDiskStatusChangedEvent(string diskInfo, int diskNumber, int codeStatus)
        {
            DiskInfo = diskInfo;
            DiskNumber = diskNumber;
            CodeStatus = codeStatus;
        }
    }
}
