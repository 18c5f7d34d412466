/*
 * Immutable set of five nullable archive error flags, all set in the constructor. A null flag
 * counts as no error, the same as false.
 */
using System;

namespace Gardalor.Monitoring
{
    [Serializable]
    [GardalorSerializable]
    public class ArchiveErrors
    {
        public ArchiveErrors(bool? errorDb, bool? errorFrameSaving, bool? errorAllDrives, bool? errorFramesShrinked, bool? badSmartStatus)
        {
            ErrorDb = errorDb;
            ErrorFrameSaving = errorFrameSaving;
            ErrorAllDrives = errorAllDrives;
            ErrorFramesShrinked = errorFramesShrinked;
            BadSmartStatus = badSmartStatus;
        }

        public bool? ErrorDb { get; }
        public bool? ErrorFrameSaving { get; }
        public bool? ErrorAllDrives { get; }
        public bool? ErrorFramesShrinked { get; }
        public bool? BadSmartStatus { get; }

        /// <summary>
        /// Only an explicit true counts. For example, flags (null, false, null, true, null) give
        /// true, and all null gives false.
        /// </summary>
        public bool IsAny => (ErrorDb == true || ErrorAllDrives == true || ErrorFrameSaving == true || ErrorFramesShrinked == true || BadSmartStatus == true);
    }
}
