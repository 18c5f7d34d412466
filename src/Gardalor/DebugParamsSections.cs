/*
 * Holds serializable debug and tuning settings for archive caching, logging, mobile push, the
 * server, the smart assistant and visualization. Each class stores plain values, and its
 * constructor sets the defaults. Many backing fields carry OptionalField, so a formatter that
 * honours it can read data lacking those fields without failing. Such a formatter does not run the
 * constructors, so those fields then hold their type defaults (false, 0 or null) rather than the
 * constructor values. DebugServerParams nests two further parameter objects and rejects oversized
 * WebSocket limits.
 */
namespace Gardalor
{
    /// <summary>
    /// The constructor turns the cache on and sets: distributor queue size 128 (1 at high speed),
    /// 25 fps for both read speeds, flush count 4 and rise time 10000 ms.
    /// </summary>
    [System.GardalorSerializable]
    [System.Serializable]
    public class DebugArchiveCachingParams
    {
        /// <summary>
        /// Every field in this class is optional, so a deserialized instance lacking one gets false
        /// or 0, not the constructor default.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        private bool _enableArchiveCache;

        [System.Runtime.Serialization.OptionalField]
        private int _maxDistributorQueueSize;

        [System.Runtime.Serialization.OptionalField]
        private int _maxDistributorQueueSizeAtHighSpeed;

        [System.Runtime.Serialization.OptionalField]
        private int _archiveMiddleSpeedReadFps;

        [System.Runtime.Serialization.OptionalField]
        private int _archiveHighSpeedReadFps;

        [System.Runtime.Serialization.OptionalField]
        private int _flushCacheFramesCount;

        [System.Runtime.Serialization.OptionalField]
        private int _riseTimeOfDistributorQueueSizeToMaxMs;
        
        public DebugArchiveCachingParams()
        {
            EnableArchiveCache = true;
            MaxDistributorQueueSize = 128;
            MaxDistributorQueueSizeAtHighSpeed = 1;
            // Middle and high read rates start out equal at 25. The two speeds therefore differ
            // only in queue size (128 against 1) until these values are changed.
            ArchiveHighSpeedReadFps = 25;
            ArchiveMiddleSpeedReadFps = 25;
            FlushCacheFramesCount = 4;
            RiseTimeOfDistributorQueueSizeToMaxMs = 10000;
        }

        public bool EnableArchiveCache
        {
            get { return this._enableArchiveCache; }
            set { this._enableArchiveCache = value; }
        }
        
        public int MaxDistributorQueueSize
        {
            get { return this._maxDistributorQueueSize; }
            set { this._maxDistributorQueueSize = value; }
        }

        public int MaxDistributorQueueSizeAtHighSpeed
        {
            get { return this._maxDistributorQueueSizeAtHighSpeed; }
            set { this._maxDistributorQueueSizeAtHighSpeed = value; }
        }

        public int ArchiveMiddleSpeedReadFps
        {
            get { return this._archiveMiddleSpeedReadFps; }
            set { this._archiveMiddleSpeedReadFps = value; }
        }
        
        public int ArchiveHighSpeedReadFps
        {
            get { return this._archiveHighSpeedReadFps; }
            set { this._archiveHighSpeedReadFps = value; }
        }

        public int FlushCacheFramesCount
        {
            get { return this._flushCacheFramesCount; }
            set { this._flushCacheFramesCount = value; }
        }

        public int RiseTimeOfDistributorQueueSizeToMaxMs
        {
            get { return this._riseTimeOfDistributorQueueSizeToMaxMs; }
            set { this._riseTimeOfDistributorQueueSizeToMaxMs = value; }
        }
    }

    /// <summary>
    /// The constructor sets log size 100, file size 3 and 2 roll backups, and leaves error-log
    /// opening and the system log switched on.
    /// </summary>
    [System.GardalorSerializable]
    [System.Serializable]
    public class DebugLoggerParams
    {
        public DebugLoggerParams()
        {
            MaxLogSize = 100;
            MaxFileSize = 3;
            MaxSizeRollBackups = 2;
            DisableErrorLogOpening = false;
            DisableSystemLog = false;
        }
        
        /// <summary>
        /// These three auto-properties carry no OptionalField attribute, unlike the flagged fields
        /// below, so a formatter that checks for it treats their values as required.
        /// </summary>
        public int MaxLogSize { get; set; }

        public int MaxFileSize { get; set; }

        public int MaxSizeRollBackups { get; set; }

        [System.Runtime.Serialization.OptionalField]
        private bool _disableErrorLogOpening;

        public bool DisableErrorLogOpening
        {
            get { return this._disableErrorLogOpening; }
            set { this._disableErrorLogOpening = value; }
        }
        
        /// <summary>
        /// Not set in the constructor, so rendering starts at false in new instances as well as in
        /// deserialized ones.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        private bool _enabledLogRendering;

        public bool EnabledLogRendering
        {
            get { return this._enabledLogRendering; }
            set { this._enabledLogRendering = value; }
        }

        [System.Runtime.Serialization.OptionalField]
        private bool _disableSystemLog;

        public bool DisableSystemLog
        {
            get { return this._disableSystemLog; }
            set { this._disableSystemLog = value; }
        }

        /// <summary>
        /// Unlike the other logger flags, this field has no OptionalField attribute and is not set
        /// in the constructor; new instances start with false.
        /// </summary>
        private bool _enableLogArchiveDeletingFiles;

        public bool EnableLogArchiveDeletingFiles
        {
            get { return _enableLogArchiveDeletingFiles; }
            set { _enableLogArchiveDeletingFiles = value; }
        }
    }

    /// <summary>
    /// Holds a single web service address. It is empty in new instances but null when deserialized
    /// from data that lacks the field, so readers may meet either value.
    /// </summary>
    [System.GardalorSerializable]
    [System.Serializable]
    public class DebugMobilePushParams
    {
        [System.Runtime.Serialization.OptionalField]
        private string _webServiceAddress;

        public DebugMobilePushParams()
        {
            WebServiceAddress = string.Empty;
        }
        
        public string WebServiceAddress
        {
            get { return this._webServiceAddress; }
            set { this._webServiceAddress = value; }
        }
    }
    
    /// <summary>
    /// The constructor leaves every disable flag false, which keeps SSL, performance counters,
    /// stream statistics and database backups on and allows a proxy for mobile clients. It also
    /// creates both nested parameter objects.
    /// </summary>
    [System.GardalorSerializable]
    [System.Serializable]
    public class DebugServerParams
    {
        [System.Runtime.Serialization.OptionalField]
        private bool _disableStreamStatistic;
        
        [System.Runtime.Serialization.OptionalField]
        private bool _disableDbBackups;
        
        [System.Runtime.Serialization.OptionalField]
        private bool _forbidProxyForMobileClients;

        /// <summary>
        /// The constructor sets -1, but the value is 0 when it is absent from deserialized data, so
        /// readers may meet either.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        private int _gcCollectIntervalMin;

        [System.Runtime.Serialization.OptionalField]
        private int _maxWebSocketMessageSizeMb;

        [System.Runtime.Serialization.OptionalField]
        private int _maxArchiveSpeedWithoutSkippingFrames;

        /// <summary>
        /// Both nested objects are created by the constructor, but they stay null when deserialized
        /// from data that lacks them, so readers must allow for null.
        /// </summary>
        [System.Runtime.Serialization.OptionalField]
        private DebugActiveDirectoryParams _activeDirectoryParams;

        [System.Runtime.Serialization.OptionalField]
        private DebugBackupParams _backupParams;
        
        public bool DisableSsl { get; set; }

        public bool DisablePerformanceCounters { get; set; }

        public bool DisableStreamStatistic
        {
            get { return _disableStreamStatistic; }
            set { _disableStreamStatistic = value; }
        }

        public bool DisableDbBackups
        {
            get { return _disableDbBackups; }
            set { _disableDbBackups = value; }
        }

        public bool ForbidProxyForMobileClients
        {
            get { return _forbidProxyForMobileClients; }
            set { _forbidProxyForMobileClients = value; }
        }

        public int GcCollectIntervalMin
        {
            get { return _gcCollectIntervalMin; }
            set { _gcCollectIntervalMin = value; }
        }

        public int MaxWebSocketMessageSizeMb
        {
            get { return _maxWebSocketMessageSizeMb; }
            set
            {
                // Values above 1280 are dropped without error and the previous value is kept. For
                // example, setting 2000 keeps the default 10, while 1280, 0 or any negative number
                // is stored.
                if (value <= 1280)
                {
                    _maxWebSocketMessageSizeMb = value;
                }
            }
        }

        public int MaxArchiveSpeedWithoutSkippingFrames
        {
            get { return _maxArchiveSpeedWithoutSkippingFrames; }
            set { _maxArchiveSpeedWithoutSkippingFrames = value; }
        }

        public DebugActiveDirectoryParams ActiveDirectoryParams
        {
            get { return this._activeDirectoryParams; }
            set { this._activeDirectoryParams = value; }
        }

        public DebugBackupParams BackupParams
        {
            get { return this._backupParams; }
            set { this._backupParams = value; }
        }

        public DebugServerParams()
        {
            DisableSsl = false;
            DisablePerformanceCounters = false;
            DisableStreamStatistic = false;
            DisableDbBackups = false;
            ForbidProxyForMobileClients = false;
            GcCollectIntervalMin = -1;
            // This goes through the guarded setter, and since 10 is within the 1280 limit it is
            // stored.
            MaxWebSocketMessageSizeMb = 10;
            MaxArchiveSpeedWithoutSkippingFrames = 2;
            ActiveDirectoryParams = new DebugActiveDirectoryParams();
            BackupParams = new DebugBackupParams();
        }
    }

    /// <summary>
    /// Same shape as DebugMobilePushParams: one address, empty in new instances and null when
    /// missing from deserialized data.
    /// </summary>
    [System.GardalorSerializable]
    [System.Serializable]
    public class DebugSmartAssistantParams
    {
        [System.Runtime.Serialization.OptionalField]
        private string _webServiceAddress;

        public DebugSmartAssistantParams()
        {
            WebServiceAddress = string.Empty;
        }
        
        public string WebServiceAddress
        {
            get { return this._webServiceAddress; }
            set { this._webServiceAddress = value; }
        }
    }
    
    /// <summary>
    /// The constructor sets every flag false and sets render sleep 8 ms, delay 130 ms, delay queue
    /// size 6 and minimum dequeue interval 24 ms.
    /// </summary>
    [System.GardalorSerializable]
    [System.Serializable]
    public class DebugVisualizationParams
    {
        public DebugVisualizationParams()
        {
            DisableGlobalRenderThread = false;
            EnableDebugLogging = false;
            DisableClientProblemNotifications = false;
            DisableIconTray = false;
            SaveOnDisk = false;
            GlobalRenderSleepTimeMs = 8;
            DelayMs = 130;
            DelayQueueSize = 6;
            DelayMinDequeueIntervalMs = 24;
            EnableHighIppScaleQuality = false;
            // 0 is also the type default, so new instances and data lacking this field agree on
            // its value.
            MulticastReceiveBufferSizeInBytes = 0;
            IsUseAlternativeDecoderEditable = false;
        }
        
        public bool EnableDebugLogging { get; set; }
        
        public int GlobalRenderSleepTimeMs { get; set; }
        
        public bool DisableGlobalRenderThread { get; set; }

        public bool SaveOnDisk { get; set; }
        
        public int DelayMs { get; set; }
        
        public int DelayQueueSize { get; set; }
        
        public int DelayMinDequeueIntervalMs { get; set; }
        
        public bool EnableHighIppScaleQuality { get; set; }
        
        /// <summary>
        /// Only the four fields declared with OptionalField from here on are optional; the
        /// auto-properties above carry no such attribute.
        /// </summary>
        [System.Runtime.Serialization.OptionalField] private bool _disableIconTray;

        public bool DisableIconTray
        {
            get { return this._disableIconTray; }
            set { this._disableIconTray = value; }
        }

        [System.Runtime.Serialization.OptionalField] private bool _disableClientProblemNotifications;

        public bool DisableClientProblemNotifications
        {
            get { return _disableClientProblemNotifications; }
            set { _disableClientProblemNotifications = value; }
        }

        [System.Runtime.Serialization.OptionalField] private int _multicastReceiveBufferSizeInBytes;

        public int MulticastReceiveBufferSizeInBytes
        {
            get { return _multicastReceiveBufferSizeInBytes; }
            set { _multicastReceiveBufferSizeInBytes = value; }
        } 
        
        [System.Runtime.Serialization.OptionalField] private bool _isUseAlternativeDecoderEditable;

        /// <summary>
        /// False both in new instances and when the field is absent from deserialized data.
        /// </summary>
        public bool IsUseAlternativeDecoderEditable
        {
            get { return _isUseAlternativeDecoderEditable; }
            set { _isUseAlternativeDecoderEditable = value; }
        }
    }
}
