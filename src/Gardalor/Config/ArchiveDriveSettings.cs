/*
 * Describes one archive drive: its name, ID, status, folder path, size limits, drive type and
 * whether archive and database storage are enabled on it. The DriveInfo constructor takes the name
 * and path from its arguments. If DriveReadiness.IsDriveUsable accepts the drive, it also sets the
 * size cap from free space and sets the drive type. A deserialization hook then turns an Unknown
 * drive type into Fixed and missing enable flags into true.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Gardalor.Config
{
    [Serializable]
    [GardalorSerializable]
    public class ArchiveDriveSettings
    {
        /// <summary>
        /// Имя диска
        /// </summary>
        [OptionalField]
        private string driveName;
        public string DriveName
        {
            get { return driveName; }
            set { driveName = value; }
        }

        /// <summary>
        /// Уникальный ID архивного диска
        /// </summary>
        [OptionalField]
        private Guid driveId;
        public Guid DriveId
        {
            get { return driveId; }
            set { driveId = value; }
        }

        /// <summary>
        /// Текущий статус диска
        /// </summary>
        [OptionalField]
        private ArchiveDriveStatus driveStatus;
        public ArchiveDriveStatus DriveStatus
        {
            get { return driveStatus; }
            set { driveStatus = value; }
        }
       
        /// <summary>
        /// Путь к папке архива на диске
        /// </summary>
        private string path = MacroscopPaths.ArchiveFolderName;
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// Минимальный объем свободного места
        /// </summary>
        private int minFreeSpace = 1000;
        public int MinFreeSpace
        {
            get { return minFreeSpace; }
            set { minFreeSpace = value; }
        }

        /// <summary>
        /// Максимальный размер архива на диске
        /// </summary>
        private int maxArchiveSize = 10000;
        public int MaxArchiveSize
        {
            get { return maxArchiveSize; }
            set { maxArchiveSize = value; }
        }

        /// <summary>
        /// Тип диска (фиксированный, сетевой)
        /// </summary>
        private DriveType driveType;
        public DriveType DriveType
        {
            get { return driveType; }
            set { driveType = value; }
        }
        
        /// <summary>
        /// Диск аварийного сохранения
        /// </summary>
        [OptionalField]
        bool _emergencyDrive;
        public bool EmergencyDrive
        {
            get { return _emergencyDrive; }
            set { _emergencyDrive = value; }
        }

        /// <summary>
        /// Диск для дублирования архива
        /// </summary>
        [OptionalField]
        bool _duplicateDrive;
        public bool DuplicateDrive
        {
            get { return _duplicateDrive; }
            set { _duplicateDrive = value; }
        }

        /// <summary>
        /// Nullable so the deserialization hook can tell a flag missing from stored data (null)
        /// from an explicit false. New objects start with true, and the getter reads null as false.
        /// </summary>
        [OptionalField] 
        bool? _enableDatabaseOnDrive = true;
        public Boolean EnableDatabaseOnDrive
        {
            get { return _enableDatabaseOnDrive == true; }
            set { _enableDatabaseOnDrive = value; }
        }
        /// <summary>
        /// Ведется ли запись архива на данном диске
        /// </summary>
        [OptionalField]
        bool? _enableArchiveOnDrive;
        /// <summary>
        /// Unlike the database flag, this one starts as null on new objects, so
        /// EnableArchiveOnDrive reads false until it is set. Only deserialized objects get the
        /// null-to-true repair.
        /// </summary>
        public Boolean EnableArchiveOnDrive
        {
            get { return _enableArchiveOnDrive == true; }
            set { _enableArchiveOnDrive = value; }
        }

        public ArchiveDriveSettings()
        {
        }

        public ArchiveDriveSettings(DriveInfo archiveDriveInfo, String archivePath)
        {
            if (archiveDriveInfo == null)
            {
                // The check comes before the try, so this exception reaches the caller instead of
                // being logged.
                throw new ArgumentNullException("archiveDriveInfo");
            }

            try
            {
                // Name and path are assigned before the readiness check, so they are kept even
                // when the drive is not usable or a later step throws.
                driveName = archiveDriveInfo.Name;
                path = archivePath;

                if (DriveReadiness.IsDriveUsable(archiveDriveInfo, 60000))
                {
                    long totalSpace = archiveDriveInfo.TotalSize / 1024 / 1024;
                    int availableFreeSpace =  (int)(archiveDriveInfo.AvailableFreeSpace / 1024 / 1024);

                    // Sizes are in megabytes because the byte counts are divided by 1024 twice,
                    // and the int cast rounds toward zero. Example: 512000 MB free gives a cap of
                    // 460800, which is 90%. If the check fails, the cap stays 10000 and DriveType
                    // stays Unknown.
                    maxArchiveSize = (int)(availableFreeSpace * 0.9);
                    driveType = archiveDriveInfo.DriveType;
                }       
            }
            catch (Exception ex)
            {
                // Past the null check, construction never fails: the caller receives the object
                // with whatever fields were set before the exception.
                LogHost.LogException(ex, "");
            }
        }

        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            // Unknown is the enum's zero value, which an unset field holds, so such data is
            // treated as a fixed drive.
            if (driveType == DriveType.Unknown)
            {
                driveType = DriveType.Fixed;
            }

            if (_enableArchiveOnDrive == null)
                _enableArchiveOnDrive = true;

            if (_enableDatabaseOnDrive == null)
                _enableDatabaseOnDrive = true;
        }
    }
}
