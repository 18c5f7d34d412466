/*
 * Defines the stored form of archive data. ArchivePos packs a file Guid and a byte offset into a
 * fixed 24-byte key. The config classes are saved to and loaded from XML files through
 * XmlSerializer and FileHelper, while ArchiveFrameSerializer writes and reads one frame record as
 * header, payload and additional data. The config classes keep their save path out of the XML, so
 * Deserialize must be given it again, and Serialize with an empty path writes nothing yet returns
 * true. ArchiveFrameSerializer keeps its header and frame in fields between calls, so
 * FillFromFrame must run before WriteArchiveData, and ReadArchiveData overwrites both.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Frames.Video;
using Gardalor.Util;
using System.Collections.Generic;
using System.Linq;


namespace Gardalor.Archiving
{
    /// <summary>
    /// A position inside the archive: which file (FileId) and the byte offset within it (FilePos).
    /// It converts to and from a 24-byte array laid out as 16 Guid bytes followed by 8 Int64 bytes.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ArchivePos
    {
        /// <summary>
        /// Byte length of the packed form, 16 for the Guid plus 8 for the offset; the constructors
        /// compare input length against this value.
        /// </summary>
        public static int Len = 24;
        /// <summary>
        /// Sentinel position with an all-zero Guid and offset 0; Equals treats any other position
        /// holding those same two values as equal to it.
        /// </summary>
        public static readonly ArchivePos Empty = new ArchivePos(Guid.Empty, 0);

        /// <summary>
        /// Static form of ToByteArray for callers that hold the two values without an ArchivePos;
        /// it uses the same layout and returns null on error.
        /// </summary>
        public static byte[] GetBytesFromPos(Guid fileId, long filePos)
        {
            try
            {
                var array = new byte[24];
                // Guid.ToByteArray gives the Guid's own mixed byte order, and new Guid(byte[]) in
                // the constructors reverses it exactly, so the round trip keeps the id.
                Buffer.BlockCopy(fileId.ToByteArray(), 0, array, 0, 16);
                // BitConverter uses the host byte order, so offset 1 becomes 01 00 00 00 00 00 00
                // 00 in bytes 16 to 23 on a little-endian host; arrays round-trip only between
                // hosts of the same endianness.
                Buffer.BlockCopy(BitConverter.GetBytes(filePos), 0, array, 16, 8);
                return array;
            }
            catch (Exception e)
            {
                LogHost.LogException(e, "Error converting an archive position into an array byte.");
                return null;
            }
        }

        public Guid FileId;
        public long FilePos;
        public ArchivePos(Guid fileId, long filePos)
        {
            FileId = fileId;
            FilePos = filePos;
        }

        /// <summary>
        /// Reads a position that starts at offset inside a larger buffer, such as one of several
        /// 24-byte entries packed back to back: with offset 48 it reads bytes 48 to 63 as the Guid
        /// and 64 to 71 as FilePos.
        /// </summary>
        public ArchivePos(byte[] bytes, int offset)
        {
            // Requires at least 24 bytes from offset to the end of the array; a null array or a
            // shorter tail throws ArgumentException before anything is read.
            if (bytes == null || bytes.Length - offset < Len)
            {
                throw new ArgumentException("The transmitted byte array is either equal to NULL or has less than 24 bytes.");
            }
            try
            {
                var fileArr = new byte[16];
                Buffer.BlockCopy(bytes, offset, fileArr, 0, 16);
                FileId = new Guid(fileArr);
                FilePos = BitConverter.ToInt64(bytes, offset + 16);
            }
            catch (Exception e)
            {
                // Any failure while unpacking is logged and rethrown as a plain Exception, so the
                // original exception type survives only in the log.
                LogHost.LogException(e, "Error in the archive position designer: Can't create a position from the byte array.");
                throw new Exception("Error in the archive position designer: Can't create a position from the byte array.");
            }
        }

        /// <summary>
        /// Same as the offset constructor with offset 0; bytes beyond the first 24 are ignored.
        /// </summary>
        public ArchivePos(byte[] bytes)
        {
            if (bytes == null || bytes.Length < Len)
            {
                throw new ArgumentException("The transmitted byte array is either equal to NULL, or its size is less than 24 bytes.");
            }
            try
            {
                var fileArr = new byte[16];
                Buffer.BlockCopy(bytes, 0, fileArr, 0, 16);
                FileId = new Guid(fileArr);
                FilePos = BitConverter.ToInt64(bytes, 16);
            }
            catch (Exception e)
            {
                LogHost.LogException(e, "Error in the archive position designer: Can't create a position from the byte array.");
                throw new Exception("Error in the archive position designer: Can't create a position from the byte array.");
            }
        }

        /// <summary>
        /// Packs this position into a new 24-byte array. It returns null instead of throwing if
        /// packing fails, so callers must check the result.
        /// </summary>
        public byte[] ToByteArray()
        {
            try
            {
                var array = new byte[24];
                Buffer.BlockCopy(FileId.ToByteArray(), 0, array, 0, 16);
                Buffer.BlockCopy(BitConverter.GetBytes(FilePos), 0, array, 16, 8);
                return array;
            }
            catch (Exception e)
            {
                LogHost.LogException(e, "Error converting an archive position into an array byte.");
                return null;
            }
        }

        /// <summary>
        /// Value equality on both FileId and FilePos; a null or non-ArchivePos argument fails the
        /// type test and gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ArchivePos && (obj as ArchivePos).FileId == this.FileId && (obj as ArchivePos).FilePos == this.FilePos)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Archive-wide settings persisted as XML at the path given to the constructor or to
    /// Deserialize.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ArchiveConfig
    {
        /// <summary>
        /// The save path is not part of the persisted data: [field: NonSerialized] keeps it out of
        /// binary serialization, and XmlSerializer writes only public members, so it never reaches
        /// the XML either.
        /// </summary>
        [field: NonSerialized]
        private string _saveConfigFileName;
        public Guid ArchiveId;
        public bool IsRebootIfArchiveProblemDetected;
        /// <summary>
        /// Nested settings objects start with their defaults, so a config built in code, or read
        /// from XML that lacks these elements, still holds non-null objects.
        /// </summary>
        public ArchiveFirebirdConfig FirebirdConfig = new ArchiveFirebirdConfig();
        public ArchivePostgreSqlConfig PostgreSqlConfig = new ArchivePostgreSqlConfig();
        public DateTime? NewArchiveStartTime;

        /// <summary>
        /// [OptionalField] lets binary deserialization accept streams without these fields. That
        /// path runs no constructor, so missing fields stay at their type default, while
        /// XmlSerializer constructs the object first, so missing XML elements keep initializer
        /// values such as 6 and 30.0.
        /// </summary>
        [OptionalField]
        public int ArchiveQueueSize;
        [OptionalField]
        public int ArchiveFileSizeInMb;
        [OptionalField]
        public int ArchiveQueueSizeInMb;
        [OptionalField]
        public int FileLinksCacheSizeMb;
        [OptionalField]
        public int DeletePortionFilesCount;
        [OptionalField]
        public int DelayLogTimeoutMs;
        [OptionalField]
        public SemaphoreOptions SemaphoreOptions = SemaphoreOptions.GetDefaultOptions();

        [OptionalField]
        public int MaxParallelTaskForLoadArchive = 6;
        [OptionalField]
        public double TailFragmentationInMinutes;
        [OptionalField]
        public double ArchiveMaxHoleSizeForDeepnessCalculationInDays = 30.0d;

        [OptionalField]
        public int SequentialWriteFramesCount;
        [OptionalField]
        public int ArchiveWriteBufferInBytes;

        [Serializable]
        [GardalorSerializable]
        public class ArchiveFirebirdConfig
        {
            public bool AutoSelectServerType = true;
            public bool IsEmbedded = true;
            public bool IsForceUseService;
            public bool Pooling;
            public int MinPoolSize;
            public int MaxPoolSize = 150;
            public bool DisableForOldVersion;
            public bool IsLocalDatabaseStorage = true;
            public string Ip = "127.0.0.1";
            public int Port = 3050;
            public string User = "SYSDBA";
            public string Password = "masterkey";

            public string DatabaseStoragePath = @"c:\";
            public int ConnectionTimeoutSeconds = 60;
            public int ConnectionLifeTimeSeconds = 60;
        }

        [Serializable]
        [GardalorSerializable]
        public class ArchivePostgreSqlConfig
        {
            public string Ip = "127.0.0.1";
            public int Port = 5432;
            public string User = "postgres";
            public string Password = "masterkey";
        }

        /// <summary>
        /// Parameterless constructor with an empty save path; Serialize on an instance built this
        /// way writes nothing until Deserialize assigns a path.
        /// </summary>
        private ArchiveConfig() : this(string.Empty, Guid.Empty)
        {
        }

        public ArchiveConfig(string saveConfigFileName) : this(saveConfigFileName, Guid.Empty)
        {
        }

        public ArchiveConfig(string saveConfigFileName, Guid archiveId)
        {
            _saveConfigFileName = saveConfigFileName;
            ArchiveId = archiveId;
        }

        /// <summary>
        /// Writes this config as XML to the save path and returns FileHelper.WriteFile's result.
        /// The XML is built fully in memory first, so the file is touched only after serialization
        /// succeeds. A null or empty path returns true without writing, and any exception is logged
        /// and gives false.
        /// </summary>
        public bool Serialize()
        {
            try
            {
                if (string.IsNullOrEmpty(_saveConfigFileName))
                {
                    return true;
                }
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(ArchiveConfig));

                using (var ms = new MemoryStream())
                {
                    serializer.Serialize(ms, this);
                    return FileHelper.WriteFile(_saveConfigFileName, ms.ToArray());
                }

            }
            catch (Exception e)
            {
                LogHost.LogException(e, "");
                return false;
            }
        }

        /// <summary>
        /// Loads from fileName but remembers saveConfigFileName for later Serialize calls, so a
        /// config can be read from one file and saved to another. Returns null when
        /// FileHelper.ReadFile gives null or when parsing fails, which is logged.
        /// </summary>
        public static ArchiveConfig Deserialize(string saveConfigFileName, string fileName)
        {
            try
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(ArchiveConfig));
                var content = FileHelper.ReadFile(fileName);
                if (content != null)
                {
                    using (var reader = new MemoryStream(content))
                    {
                        var conf = (ArchiveConfig)serializer.Deserialize(reader);
                        if (conf != null)
                            conf._saveConfigFileName = saveConfigFileName;
                        return conf;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                LogHost.LogException(e, "");
                return null;
            }
        }

        /// <summary>
        /// Returns a fresh instance holding only the field defaults, independent of any loaded
        /// config.
        /// </summary>
        public static ArchivePostgreSqlConfig GetDefaultPostgreSqlConfig()
        {
            return new ArchivePostgreSqlConfig();
        }
    }

    /// <summary>
    /// Replication settings. Unlike ArchiveConfig this class holds no save path, so Serialize takes
    /// the target path on each call.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ArchiveReplicationConfig
    {
        public Guid ArchiveId;
        public bool IsEnableManualReplication;
        public DateTime LastReplicationLaunchTime;

        public ArchiveReplicationConfig()
        {
        }

        /// <summary>
        /// A null or empty path returns true without writing; otherwise the XML is built in memory
        /// and handed to FileHelper.WriteFile, and errors are logged and give false.
        /// </summary>
        public bool Serialize(string saveConfigFileName)
        {
            try
            {
                if (string.IsNullOrEmpty(saveConfigFileName))
                {
                    return true;
                }
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(ArchiveReplicationConfig));

                using (var ms = new MemoryStream())
                {
                    serializer.Serialize(ms, this);
                    return FileHelper.WriteFile(saveConfigFileName, ms.ToArray());
                }
            }
            catch (Exception e)
            {
                LogHost.LogException(e, "");
                return false;
            }
        }

        /// <summary>
        /// Returns null when the file cannot be read or its XML does not parse; a thrown error is
        /// logged.
        /// </summary>
        public static ArchiveReplicationConfig Deserialize(string loadConfigFileName)
        {
            try
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(ArchiveReplicationConfig));
                var content = FileHelper.ReadFile(loadConfigFileName);
                if (content != null)
                {
                    using (var reader = new MemoryStream(content))
                    {
                        return (ArchiveReplicationConfig)serializer.Deserialize(reader);
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                LogHost.LogException(e, "");
                return null;
            }
        }
    }

    /// <summary>
    /// Plain record of one part of a logic drive, with an optional time range and flags; the
    /// constructor copies each argument as given, without checks.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ArchiveLogicDrivePart
    {
        public Guid Id;
        public Guid LogicDriveId;
        public DateTime? StartTime;
        public DateTime? FinishTime;
        public bool IsNewArchive;
        public bool NotInitialized;
        public int DbVersion;

        public ArchiveLogicDrivePart(Guid id, Guid logicDriveId, DateTime? startTime, DateTime? finishTime, bool isNewArchive, bool notInitialized, int dbVersion)
        {
            Id = id;
            LogicDriveId = logicDriveId;
            StartTime = startTime;
            FinishTime = finishTime;
            IsNewArchive = isNewArchive;
            NotInitialized = notInitialized;
            DbVersion = dbVersion;
        }
    }

    /// <summary>
    /// One archive database: its covered time range, its id, whether the range has been filled yet
    /// (NotInitialized) and its format version. NewArchive_CurUpdateTimes edits the last of these
    /// in a logic drive's list.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ArchiveDbConfig
    {
        public DateTime StartTime
        {
            get; set;
        }

        public DateTime FinishTime
        {
            get; set;
        }

        public Guid DbId
        {
            get; set;
        }

        public bool NotInitialized
        {
            get; set;
        }

        public int DbVersion
        {
            get; set;
        }

        /// <summary>
        /// Static, so XmlSerializer writes no copy of it inside each ArchiveDbConfig element.
        /// </summary>
        public static int CurrentDbVersion = 2;

        public ArchiveDbConfig()
        {

        }

    }

    /// <summary>
    /// Per-logic-drive archive settings plus the ids and time ranges of the previous and current
    /// parts, persisted as XML. Every member takes lock(this), so reads and writes from several
    /// threads never interleave within one member.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ArchiveLogicDriveConfig
    {
        private Guid archiveLogicDriveId;
        [OptionalField]
        private bool isTemporalArchive;
        /// <summary>
        /// Set to true by the constructor, by the setters that note a change and by the Cur/Prev
        /// methods; it is not serialized.
        /// </summary>
        [NonSerialized]
        private bool _isChanged;
        private bool isUseFirebird;
        private Guid archiveId;
        private Guid ringId;
        private string archiveBaseDirectory;
        private int maxArchiveFileSizeMb = 2048;
        private string tablespaceLocation;

        /// <summary>
        /// Previous and current part each hold an id with start and finish times; PrevClear and
        /// CurClear reset a group to Guid.Empty and DateTime.MinValue.
        /// </summary>
        private Guid prevId;
        private DateTime prevStartTime;
        private DateTime prevFinishTime;

        private Guid curId;
        private DateTime curStartTime;
        private DateTime curFinishTime;

        [NonSerialized]
        private string _saveConfigFileName;

        /// <summary>
        /// Each property reads or writes its field under lock(this), and every setter here except
        /// IsTemporalArchive also raises the change flag.
        /// </summary>
        public Guid ArchiveLogicDriveId
        {
            get
            {
                lock (this)
                {
                    return archiveLogicDriveId;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    archiveLogicDriveId = value;
                }
            }
        }

        /// <summary>
        /// This setter leaves the change flag as it is, unlike the other setters.
        /// </summary>
        public bool IsTemporalArchive
        {
            get
            {
                lock (this)
                {
                    return isTemporalArchive;
                }
            }
            set
            {
                lock (this)
                {
                    isTemporalArchive = value;
                }
            }
        }

        /// <summary>
        /// Get-only, so XmlSerializer does not write it to the XML.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                lock (this)
                {
                    return _isChanged;
                }
            }
        }

        public bool IsUseFirebird
        {
            get
            {
                lock (this)
                {
                    return isUseFirebird;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    isUseFirebird = value;
                }
            }
        }

        public Guid ArchiveId
        {
            get
            {
                lock (this)
                {
                    return archiveId;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    archiveId = value;
                }
            }
        }

        public Guid RingId
        {
            get
            {
                lock (this)
                {
                    return ringId;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    ringId = value;
                }
            }
        }

        public string ArchiveBaseDirectory
        {
            get
            {
                lock (this)
                {
                    return archiveBaseDirectory;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    archiveBaseDirectory = value;
                }
            }
        }

        public int MaxArchiveFileSizeMb
        {
            get
            {
                lock (this)
                {
                    return maxArchiveFileSizeMb;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    maxArchiveFileSizeMb = value;
                }
            }
        }

        public string TablespaceLocation
        {
            get
            {
                lock (this)
                {
                    return tablespaceLocation;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    tablespaceLocation = value;
                }
            }
        }

        public Guid PrevId
        {
            get
            {
                lock (this)
                {
                    return prevId;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    prevId = value;
                }
            }
        }

        public DateTime PrevStartTime
        {
            get
            {
                lock (this)
                {
                    return prevStartTime;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    prevStartTime = value;
                }
            }
        }

        public DateTime PrevFinishTime
        {
            get
            {
                lock (this)
                {
                    return prevFinishTime;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    prevFinishTime = value;
                }
            }
        }

        public Guid CurId
        {
            get
            {
                lock (this)
                {
                    return curId;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    curId = value;
                }
            }
        }

        public DateTime CurStartTime
        {
            get
            {
                lock (this)
                {
                    return curStartTime;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    curStartTime = value;
                }
            }
        }

        public DateTime CurFinishTime
        {
            get
            {
                lock (this)
                {
                    return curFinishTime;
                }
            }
            set
            {
                lock (this)
                {
                    _isChanged = true;
                    curFinishTime = value;
                }
            }
        }

        /// <summary>
        /// Names the XML wrapper element ArchiveDbConfigList and each item ArchiveDbConfig. The
        /// constructors start it as an empty list, but the public setter accepts null, which
        /// NewArchive_CurUpdateTimes checks for.
        /// </summary>
        [System.Xml.Serialization.XmlArray("ArchiveDbConfigList")]
        [System.Xml.Serialization.XmlArrayItem(typeof(ArchiveDbConfig), ElementName = "ArchiveDbConfig")]
        public List<ArchiveDbConfig> ArchiveDbConfigList { get; set; }

        /// <summary>
        /// Parameterless constructor with an empty path, empty ids and an empty directory;
        /// Serialize on such an instance writes nothing until Deserialize assigns a path.
        /// </summary>
        private ArchiveLogicDriveConfig() : this(string.Empty, Guid.Empty, Guid.Empty, string.Empty)
        {

        }

        public ArchiveLogicDriveConfig(string saveConfigFileName) : this(saveConfigFileName, Guid.Empty, Guid.Empty, string.Empty)
        {

        }

        public ArchiveLogicDriveConfig(string saveConfigFileName, Guid archiveLogicDriveId, Guid ringId, string archiveBaseDirectory)
        {
            lock (this)
            {
                _isChanged = true;
                _saveConfigFileName = saveConfigFileName;
                this.archiveLogicDriveId = archiveLogicDriveId;
                this.ringId = ringId;
                this.archiveBaseDirectory = archiveBaseDirectory;
                ArchiveDbConfigList = new List<ArchiveDbConfig>();
            }
        }

        /// <summary>
        /// Sets the current part's id and time range together under one lock, so no other member of
        /// this instance runs between the three assignments.
        /// </summary>
        public void CurInit(Guid currentId, DateTime currentStartTime, DateTime currentFinishTime)
        {
            lock (this)
            {
                _isChanged = true;
                curId = currentId;
                curStartTime = currentStartTime;
                curFinishTime = currentFinishTime;
            }
        }

        /// <summary>
        /// Marks the previous part as absent by resetting it to Guid.Empty and DateTime.MinValue
        /// under one lock.
        /// </summary>
        public void PrevClear()
		{
            lock (this)
            {
                _isChanged = true;
                prevId = Guid.Empty;
                prevStartTime = DateTime.MinValue;
                prevFinishTime = DateTime.MinValue;
            }
        }

        public void CurClear()
        {
            lock (this)
            {
                _isChanged = true;
                curId = Guid.Empty;
                curStartTime = DateTime.MinValue;
                curFinishTime = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Widens the time range of the last ArchiveDbConfig in the list so it contains savedTime.
        /// An uninitialized entry takes savedTime as both start and finish, and a bound at or
        /// before DateTimeExtensions2.MinSafeDate is replaced; otherwise the range only grows.
        /// Example: 10:00–11:00 with savedTime 11:30 becomes 10:00–11:30, and a later 09:00 makes
        /// it 09:00–11:30.
        /// </summary>
        public void NewArchive_CurUpdateTimes( DateTime savedTime )
        {
            lock (this)
            {
                // The change flag is raised even when the list is empty or savedTime is rejected
                // below.
                _isChanged = true;

                if (ArchiveDbConfigList != null && ArchiveDbConfigList.Count > 0)
                {
                    // A savedTime at or before MinSafeDate is ignored, so such a time never
                    // becomes a range bound.
                    if (savedTime <= DateTimeExtensions2.MinSafeDate) // this may happen
                    {
                        return;
                    }

                    // Only the newest entry, the last in the list, is widened; earlier entries
                    // stay as they are.
                    ArchiveDbConfig dbConfig = ArchiveDbConfigList.Last();
                    if( dbConfig.NotInitialized )
                    {
                        dbConfig.StartTime = savedTime;
                        dbConfig.FinishTime = savedTime;
                        dbConfig.NotInitialized = false;
                    }

                    if( dbConfig.StartTime <= DateTimeExtensions2.MinSafeDate )
                    {
                        dbConfig.StartTime = savedTime;
                    }

                    if( dbConfig.FinishTime <= DateTimeExtensions2.MinSafeDate )
                    {
                        dbConfig.FinishTime = savedTime;
                    }

                    // Interval may be expanded here according current time
                    // Expand interval right
                    if (savedTime > dbConfig.FinishTime)
                    {
                        dbConfig.FinishTime = savedTime;
                    }

                    // Expand interval left
                    if (savedTime < dbConfig.StartTime)
                    {
                        dbConfig.StartTime = savedTime;
                    }
                }
            }
        }

        /// <summary>
        /// Serializes under the instance lock so no setter runs mid-write. Monitor locks are
        /// reentrant, so the serializer's calls to the locking getters on this same thread do not
        /// block. An empty path returns true without writing, and errors are logged and give false.
        /// </summary>
        public bool Serialize()
        {
            lock (this)
            {
                try
                {
                    if (string.IsNullOrEmpty(_saveConfigFileName))
                    {
                        return true;
                    }
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(ArchiveLogicDriveConfig));

                    using (var ms = new MemoryStream())
                    {
                        serializer.Serialize(ms, this);                        
                        return FileHelper.WriteFile(_saveConfigFileName, ms.ToArray());
                    }

                }
                catch (Exception e)
                {
                    LogHost.LogException(e, "");
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads fileName and remembers saveConfigFileName for later saves. XmlSerializer fills the
        /// object through the public setters, so a loaded config reports IsChanged as true.
        /// </summary>
        public static ArchiveLogicDriveConfig Deserialize(string saveConfigFileName, string fileName)
        {
            try
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(ArchiveLogicDriveConfig));
                var content = FileHelper.ReadFile(fileName);
                if (content != null)
                {
                    using (var reader = new MemoryStream(content))
                    {
                        var conf = (ArchiveLogicDriveConfig)serializer.Deserialize(reader);
                        if (conf != null)
                            lock (conf)
                            {
                                conf._saveConfigFileName = saveConfigFileName;
                            }
                        return conf;
                    }
                }
                return null;
            }
            catch (Exception e)
            {
                LogHost.LogException(e, "");
                return null;
            }
        }
    }
}

/// <summary>
/// Converts one frame to and from a record: a header of ArchiveHeader.HeaderSize bytes, then the
/// payload, then the frame's additional data. header.Flags holds the additional-data length and
/// header.ReferenceIndex holds payload plus additional-data length, which together let a reader
/// split the record. One instance holds one header and one frame at a time and takes no lock.
/// </summary>
public class ArchiveFrameSerializer
{

    private readonly IFrameFactory frameDecodingService;
    private readonly IByteBufferOps payloadCodec;

    /// <summary>
    /// Upper limit of 10 MiB (10,485,760 bytes), which ReadArchiveData applies both to the coded
    /// payload and to the additional data.
    /// </summary>
    public const int MaxDataSize = 10 * 1024 * 1024;

    /// <summary>
    /// Reused for every record this instance handles; each call overwrites its fields.
    /// </summary>
    public ArchiveHeader header;

    public Gardalor.RealTimeFrameProviding.RawFrameWrapper frame;

    /// <summary>
    /// Total bytes of the last record written or read: with a 1000-byte payload and 24 bytes of
    /// additional data, ReferenceIndex is 1024 and this returns HeaderSize + 1024.
    /// </summary>
    public int TotalFrameLength
    {
        get
        {
            return header.ReferenceIndex + ArchiveHeader.HeaderSize;
        }
    }

    public ArchiveFrameSerializer(IFrameFactory frameDecodingService) : this(frameDecodingService, PlainCipher.Instance) { }

    /// <summary>
    /// A null frameDecodingService throws ArgumentNullException; payloadCodec is stored as given.
    /// </summary>
    public ArchiveFrameSerializer(IFrameFactory frameDecodingService, IByteBufferOps payloadCodec)
    {
        if (frameDecodingService == null)
        {
            throw new ArgumentNullException("frameDecodingService");
        }

        this.frameDecodingService = frameDecodingService;
        this.payloadCodec = payloadCodec;
        header = new ArchiveHeader();
    }

    /// <summary>
    /// Copies the frame's id, timestamp, type and encoding into the header, tags the record with
    /// srcId and stores the additional-data length in Flags, or 0 when there is none. The frame is
    /// kept for the next WriteArchiveData, which sets ReferenceIndex once the payload length is
    /// known.
    /// </summary>
    public void FillFromFrame(Gardalor.RealTimeFrameProviding.RawFrameWrapper fr, Guid srcId)
    {
        if (fr == null) { throw new ArgumentNullException("Frame fr"); }

        frame = fr;

        header.frameId = frame.Id;
        header.ContentGuid = srcId;
        header.Timestamp = frame.TimeStamp;
        header.FrameType = frame.FrameType;
        header.EncodingFormat = frame.EncodingFormat;
        header.Flags = 0;
        byte[] additionalData = frame.GetAdditionalData();
        if (additionalData != null)
        {
            header.Flags = additionalData.Length;
        }

    }

    /// <summary>
    /// Writes header, payload and additional data in that order and returns the record length, or 0
    /// when there is no payload, the header cannot be built or an error occurs. It uses the frame
    /// and Flags set by FillFromFrame, so that call must come first.
    /// </summary>
    public int WriteArchiveData(Stream stream)
    {
        try
        {
            if (frame.UndecodedRefData == null)
            {
                return (0);
            }

            // The payload passes through payloadCodec.Clone, and the length of that result is what
            // goes into the header, so the stored length matches the bytes written below.
            IReferencedBytes refBuffer = payloadCodec.Clone(frame.UndecodedRefData);

            // Must be set before ToReusableBytes so the written header carries the section lengths
            // that ReadArchiveData uses to split the record.
            header.ReferenceIndex = header.Flags + refBuffer.Length;

            ReusableArray<byte> serBuffer = header.ToReusableBytes();
            if (serBuffer == null)
            {
                return (0);
            }

            stream.Write(serBuffer.Data, serBuffer.Offset, serBuffer.Length);
            stream.Write(refBuffer.Buffer, refBuffer.Offset, refBuffer.Length);
            // Additional data is fetched again here, and its length must still equal the Flags
            // value taken in FillFromFrame, or the lengths in the header no longer describe the
            // bytes that follow.
            byte[] additionalData = frame.GetAdditionalData();
            if (additionalData != null)
            {
                stream.Write(additionalData, 0, additionalData.Length);
            }

            return TotalFrameLength;
        }
        catch (System.Threading.ThreadAbortException e)
        {
            // On .NET Framework the runtime raises ThreadAbortException again at the end of this
            // catch block, so the thread still aborts after the message is logged.
            LogHost.LogDebugMessage("fdfgsdffdkgf,dl" + e.Message);
            return (0);
        }
        catch (System.Exception e)
        {
            LogHost.LogException(e, "Error writing archive data into stream.");
            return (0);
        }
    }

    /// <summary>
    /// Reads one record from the current stream position, rebuilds header and frame from it, and
    /// returns the bytes consumed. It returns 0 when the stream ends early, a check fails or an
    /// error occurs; by then the stream may already have moved past the bytes read so far.
    /// </summary>
    public int ReadArchiveData(Stream stream)
    {
        int length = 0;
        try
        {
            byte[] serBuffer = new byte[ArchiveHeader.HeaderSize];
            int nextLength = stream.Read(serBuffer, 0, ArchiveHeader.HeaderSize);
            // Fewer than HeaderSize bytes, including 0 at end of stream, ends the read quietly,
            // without a warning.
            if (nextLength != ArchiveHeader.HeaderSize)
            {
                return (0);
            }
            length += nextLength;

            // The header is rejected when the helper reports its bytes as empty or when
            // ArchiveHeader.ReadFrom fails.
            if (EqualityHelper.IsBytesEmpty(serBuffer) || !header.ReadFrom(serBuffer, 0))
            {
                LogHost.LogWarning("Could not read a damaged frame from the disk." +
                           "The title is damaged.");
                return (0);
            }

            // Payload length is ReferenceIndex minus the additional-data length, the inverse of
            // the sum made in WriteArchiveData: ReferenceIndex 1024 and Flags 24 give 1000.
            nextLength = header.ReferenceIndex - header.Flags;

            // A zero or negative result means no payload or inconsistent lengths, so the record is
            // treated as damaged.
            if (nextLength <= 0)
            {
                LogHost.LogWarning("Could not read a damaged frame from the disk." + "Incorrect header length.");
                return (0);
            }

            byte[] rbBuf = new byte[nextLength];
            int frLen = stream.Read(rbBuf, 0, nextLength);
            // A single Read may return fewer bytes than asked; any shortfall is treated as damage
            // rather than retried.
            if (frLen < 0 || frLen != nextLength)
            {
                LogHost.LogWarning("Could not read a damaged frame from the disk." +
                           "The size of the data does not match the title indicated.");
                return (0);
            }

            // The payload read from disk goes through payloadCodec.Compress, and the size limit
            // applies to that result, not to the bytes read.
            byte[] refBuffer = payloadCodec.Compress(rbBuf);
            if (refBuffer.Length > MaxDataSize)
            {
                LogHost.LogWarning("Could not read a damaged frame from the disk." +
                           "The size of the data is too large.");
                return (0);
            }

            length += frLen;

            byte[] additionalData = null;
            // Flags is checked against MaxDataSize before the buffer is allocated, so a damaged
            // header cannot request a buffer above that limit.
            if (header.Flags > 0)
            {
                if (header.Flags > MaxDataSize)
                {
                    LogHost.LogWarning("Could not read a damaged frame from the disk." + "The title size is too big.");
                    return (0);
                }

                additionalData = new byte[header.Flags];
                nextLength = stream.Read(additionalData, 0, header.Flags);
                // A short read of the additional data returns 0 without a warning.
                if (nextLength != header.Flags)
                {
                    return (0);
                }

                length += nextLength;
            }

            ReusableArray<byte> refData = new ReusableArray<byte>(refBuffer);
            frame = frameDecodingService.CreateRawFrame(header.FrameType, header.EncodingFormat, refData);
            if (additionalData != null)
            {
                frame.SetAdditionalData(additionalData);
            }
            // Runs after the additional data is attached, since it may replace the inner frame and
            // then reattaches that data itself.
            RestoreNMjpegFrame(additionalData);

            // CreateRawFrame gets only type, format and payload, so id and timestamp are restored
            // from the header here; ReceivedTime records when the frame was read, in UTC.
            frame.Id = header.frameId;
            frame.TimeStamp = header.Timestamp;
            frame.ReceivedTime = DateTime.UtcNow;
            return (length);
        }
        catch (System.Threading.ThreadAbortException e)
        {
            LogHost.LogDebugMessage("fdfgsdffdkgf,dl" + e.Message);
            return (0);
        }
        catch (System.Exception e)
        {
            LogHost.LogException(e, "Error reading archive data from stream.");
            return (0);
        }
    }

    /// <summary>
    /// When the inner frame is a RawNMJPEGFrame with IsNMjpegFrame set, replaces it with a new
    /// RawNMJPEGFrame holding only the same UndecodedRefData, then reattaches the additional data;
    /// any other frame is left unchanged.
    /// </summary>
    private void RestoreNMjpegFrame(byte[] additionalData)
    {
        RawNMJPEGFrame jPEGFrame = frame.Frame as RawNMJPEGFrame;
        if (jPEGFrame != null && jPEGFrame.IsNMjpegFrame)
        {
            frame.Frame = new RawNMJPEGFrame
            {
                UndecodedRefData = jPEGFrame.UndecodedRefData
            };
            if (additionalData != null)
            {
                frame.SetAdditionalData(additionalData);
            }
        }
    }
}
