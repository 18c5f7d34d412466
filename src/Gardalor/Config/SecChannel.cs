using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.SoundAnalysis;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Scenario;
using Gardalor.Schedule;
using Gardalor.Util;

namespace Gardalor.Config
{
    /// <summary>
    /// Канал (камера) в конфигурации: the device it is taken from, how it is archived and
    /// analysed, its streams and its scenarios. ChannelsConfig keeps the channels in the object
    /// tree; CommonConfig upgrades older channels to the current schema after loading.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SecChannel : IChannelDescription
    {
        /// <summary>
        /// Device type names that schema 1 stored, with the registration Id (as text) each one
        /// became. No names are known to this code, so a schema-1 channel keeps an empty
        /// DevTypeId.
        /// </summary>
        public static readonly Dictionary<string, string> ObsoleteV1DevTypeNames = new Dictionary<string, string>();

        private List<Guid> _attachedAnalysts = new List<Guid>();
        [OptionalField]
        private string _hashString;

        // Identity and device
        private Guid _id = Guid.NewGuid();
        private string _name;
        private string _description;
        private Guid _devTypeId;
        private string _devType;
        private string _devModelName;
        private string _ip;
        private string _addressPoint;
        private bool _isDisabled;
        private bool _isPTZ;
        private bool _isSoundOn;
        private bool _isSoundRecOn;
        private bool _isTransmitSoundOn;
        private bool _isProxyEnabled;
        private bool _isMultiChannelServer;
        private bool _isOnlyRegistratorChannel;
        private bool _isNarrow;
        private bool _isIOProcessingOn;
        private bool _isDoorphone;
        private bool _multicastEnabled;
        private bool _unicastSuppressed;
        private bool _sdVideoCorrectionEnabled;
        private bool _sdVideoStabilizationEnabled;

        // Archive
        private bool _archiveEnabled;
        private ChannelArchiveModes _archiveMode;
        private WeekIntervals _archiveSheduleWeekIntervals;
        private int _arcRecTemp;
        private bool _arcRecTempEnabled;
        private int _arcPreMDRecTime;
        private int _arcPostMDRecTime;
        private bool _isUseDeviceArchive;
        private bool _deviceArchiveSynchronization;
        [OptionalField]
        private DeviceStorageType _deviceStorageType;
        private bool _sDCardEnabled;

        // Streams
        private bool _useAlternativeStream;
        private bool _allowChangeArchiveStream;
        [OptionalField]
        private StreamTypes _archiveStreamType;
        [OptionalField]
        private StreamTypes _analyseStreamType;
        [OptionalField]
        private Dictionary<StreamTypes, CameraStreamSettings> _streamsSettings = new Dictionary<StreamTypes, CameraStreamSettings>();
        [OptionalField]
        private SubStreamParameters _mainStreamSettings;
        [OptionalField]
        private SubStreamParameters _alternativeStreamSettings;
        private RotationModes _mainStreamRotationMode;
        private RotationModes _altStreamRotationMode;
        private bool _useDeinterlacing;
        private bool? _isUseAlternativeDecoder;
        private bool? _isUseDXVA;

        // Stream settings of schema 4 and older, moved into MainStreamSettings by the upgrade to schema 5
        private VideoStreamFormats _streamFormat;
        private VideoResolutions _videoResolution;
        private string _additionalParams;
        private int _compressionLevel;
        private bool _isUsingCamCompressionSetting;
        private bool _isUsingCamFrameRateSetting;
        private bool _isUsingCamResolutionSetting;
        private int _liveFrameRate;

        // Analysis
        private bool _isMotionDetectorEnabled;
        private bool _isCamMDEnabled;
        private MdConfigModes _mdConfigMode;
        private List<MDZoneDef> _zones = new List<MDZoneDef>();
        private float _minObjWidth;
        private float _minObjHeight;
        private bool _motionStartEndEventEnabled;
        private bool _isIndexatorEnabled;
        private bool _isInteractiveSearchEnabled;
        [OptionalField]
        private bool _isLegacyInteractiveSearchEnabled;
        private float _minIxObjWidth;
        private float _minIxObjHeight;
        private float _maxIxObjWidth;
        private float _maxIxObjHeight;
        private bool _mixtureDistributionEnable;
        private bool _perspectiveEnable;
        private PerspectiveInitialiseSettings _perspectiveSettings;
        private bool _isFaceDetectorEnabled;
        private bool _isLegacyFaceDetectorEnabled;
        private FdModes _faceDetectorMode;
        private bool _soundDetectorEnable;
        private SoundDetectorParameters _soundDetectorSettings = new SoundDetectorParameters();
        private bool _isUseAnalyzeTemp;
        private int _analyzeTemp;
        private bool _isUseOprimizedAnalyzeTemp;
        private bool _useOnlyIFrame;
        private bool _useAnalysts;
        [OptionalField]
        private string _cameraBuiltInAnalystSettingsJson;
        private Dictionary<Guid, byte[]> _analystsSettings = new Dictionary<Guid, byte[]>();
        private List<Guid> _attachedEventProcessors = new List<Guid>();
        private Dictionary<Guid, byte[]> _eventProcessorsSettings = new Dictionary<Guid, byte[]>();

        // Scenarios and schedule
        private Dictionary<Guid, List<ScenarioAction>> _eventHandlers = new Dictionary<Guid, List<ScenarioAction>>();
        private List<ScheduledTask> _sheduledTasksList = new List<ScheduledTask>();
        private List<UserScenario> _userScenarios = new List<UserScenario>();

        // Time zone
        private bool _useCustomTimeZone;
        private string _customTimeZoneId;

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Registration Id of the device type (the plug-in that drives the camera).
        /// </summary>
        public Guid DevTypeId
        {
            get { return _devTypeId; }
            set { _devTypeId = value; }
        }

        /// <summary>
        /// The device type's name as schema 1 stored it; the upgrade to schema 2 turns it into DevTypeId.
        /// </summary>
        public string DevType
        {
            get { return _devType; }
            set { _devType = value; }
        }

        public string DevModelName
        {
            get { return _devModelName; }
            set { _devModelName = value; }
        }

        /// <summary>
        /// The camera's address, with the port where it has one.
        /// </summary>
        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }

        /// <summary>
        /// The camera's full address point, which may carry its credentials.
        /// </summary>
        public string AddressPoint
        {
            get { return _addressPoint; }
            set { _addressPoint = value; }
        }

        public bool IsDisabled
        {
            get { return _isDisabled; }
            set { _isDisabled = value; }
        }

        public bool IsPTZ
        {
            get { return _isPTZ; }
            set { _isPTZ = value; }
        }

        public bool IsSoundOn
        {
            get { return _isSoundOn; }
            set { _isSoundOn = value; }
        }

        public bool IsSoundRecOn
        {
            get { return _isSoundRecOn; }
            set { _isSoundRecOn = value; }
        }

        public bool IsTransmitSoundOn
        {
            get { return _isTransmitSoundOn; }
            set { _isTransmitSoundOn = value; }
        }

        public bool IsProxyEnabled
        {
            get { return _isProxyEnabled; }
            set { _isProxyEnabled = value; }
        }

        public bool IsMultiChannelServer
        {
            get { return _isMultiChannelServer; }
            set { _isMultiChannelServer = value; }
        }

        public bool IsOnlyRegistratorChannel
        {
            get { return _isOnlyRegistratorChannel; }
            set { _isOnlyRegistratorChannel = value; }
        }

        public bool IsNarrow
        {
            get { return _isNarrow; }
            set { _isNarrow = value; }
        }

        public bool IsIOProcessingOn
        {
            get { return _isIOProcessingOn; }
            set { _isIOProcessingOn = value; }
        }

        public bool IsDoorphone
        {
            get { return _isDoorphone; }
            set { _isDoorphone = value; }
        }

        public bool MulticastEnabled
        {
            get { return _multicastEnabled; }
            set { _multicastEnabled = value; }
        }

        public bool UnicastSuppressed
        {
            get { return _unicastSuppressed; }
            set { _unicastSuppressed = value; }
        }

        public bool SDVideoCorrectionEnabled
        {
            get { return _sdVideoCorrectionEnabled; }
            set { _sdVideoCorrectionEnabled = value; }
        }

        public bool SDVideoStabilizationEnabled
        {
            get { return _sdVideoStabilizationEnabled; }
            set { _sdVideoStabilizationEnabled = value; }
        }

        public bool ArchiveEnabled
        {
            get { return _archiveEnabled; }
            set { _archiveEnabled = value; }
        }

        public ChannelArchiveModes ArchiveMode
        {
            get { return _archiveMode; }
            set { _archiveMode = value; }
        }

        /// <summary>
        /// The archive schedule used in ChannelArchiveModes.BySchedule; null records only SelectedStatus.Always.
        /// </summary>
        public WeekIntervals ArchiveSheduleWeekIntervals
        {
            get { return _archiveSheduleWeekIntervals; }
            set { _archiveSheduleWeekIntervals = value; }
        }

        /// <summary>
        /// Archive recording rate, frames per second.
        /// </summary>
        public int ArcRecTemp
        {
            get { return _arcRecTemp; }
            set { _arcRecTemp = value; }
        }

        public bool ArcRecTempEnabled
        {
            get { return _arcRecTempEnabled; }
            set { _arcRecTempEnabled = value; }
        }

        /// <summary>
        /// Seconds recorded before motion starts.
        /// </summary>
        public int ArcPreMDRecTime
        {
            get { return _arcPreMDRecTime; }
            set { _arcPreMDRecTime = value; }
        }

        /// <summary>
        /// Seconds recorded after motion ends.
        /// </summary>
        public int ArcPostMDRecTime
        {
            get { return _arcPostMDRecTime; }
            set { _arcPostMDRecTime = value; }
        }

        public bool IsUseDeviceArchive
        {
            get { return _isUseDeviceArchive; }
            set { _isUseDeviceArchive = value; }
        }

        public bool DeviceArchiveSynchronization
        {
            get { return _deviceArchiveSynchronization; }
            set { _deviceArchiveSynchronization = value; }
        }

        public DeviceStorageType DeviceStorageType
        {
            get { return _deviceStorageType; }
            set { _deviceStorageType = value; }
        }

        public bool SDCardEnabled
        {
            get { return _sDCardEnabled; }
            set { _sDCardEnabled = value; }
        }

        public bool UseAlternativeStream
        {
            get { return _useAlternativeStream; }
            set { _useAlternativeStream = value; }
        }

        public bool AllowChangeArchiveStream
        {
            get { return _allowChangeArchiveStream; }
            set { _allowChangeArchiveStream = value; }
        }

        public StreamTypes ArchiveStreamType
        {
            get { return _archiveStreamType; }
            set { _archiveStreamType = value; }
        }

        public StreamTypes AnalyseStreamType
        {
            get { return _analyseStreamType; }
            set { _analyseStreamType = value; }
        }

        public Dictionary<StreamTypes, CameraStreamSettings> StreamsSettings
        {
            get { return _streamsSettings; }
            set { _streamsSettings = value; }
        }

        public SubStreamParameters MainStreamSettings
        {
            get { return _mainStreamSettings; }
            set { _mainStreamSettings = value; }
        }

        public SubStreamParameters AlternativeStreamSettings
        {
            get { return _alternativeStreamSettings; }
            set { _alternativeStreamSettings = value; }
        }

        public RotationModes MainStreamRotationMode
        {
            get { return _mainStreamRotationMode; }
            set { _mainStreamRotationMode = value; }
        }

        public RotationModes AltStreamRotationMode
        {
            get { return _altStreamRotationMode; }
            set { _altStreamRotationMode = value; }
        }

        public bool UseDeinterlacing
        {
            get { return _useDeinterlacing; }
            set { _useDeinterlacing = value; }
        }

        public bool? IsUseAlternativeDecoder
        {
            get { return _isUseAlternativeDecoder; }
            set { _isUseAlternativeDecoder = value; }
        }

        public bool? IsUseDXVA
        {
            get { return _isUseDXVA; }
            set { _isUseDXVA = value; }
        }

        public VideoStreamFormats StreamFormat
        {
            get { return _streamFormat; }
            set { _streamFormat = value; }
        }

        public VideoResolutions VideoResolution
        {
            get { return _videoResolution; }
            set { _videoResolution = value; }
        }

        public string AdditionalParams
        {
            get { return _additionalParams; }
            set { _additionalParams = value; }
        }

        public int CompressionLevel
        {
            get { return _compressionLevel; }
            set { _compressionLevel = value; }
        }

        public bool IsUsingCamCompressionSetting
        {
            get { return _isUsingCamCompressionSetting; }
            set { _isUsingCamCompressionSetting = value; }
        }

        public bool IsUsingCamFrameRateSetting
        {
            get { return _isUsingCamFrameRateSetting; }
            set { _isUsingCamFrameRateSetting = value; }
        }

        public bool IsUsingCamResolutionSetting
        {
            get { return _isUsingCamResolutionSetting; }
            set { _isUsingCamResolutionSetting = value; }
        }

        public int LiveFrameRate
        {
            get { return _liveFrameRate; }
            set { _liveFrameRate = value; }
        }

        public bool IsMotionDetectorEnabled
        {
            get { return _isMotionDetectorEnabled; }
            set { _isMotionDetectorEnabled = value; }
        }

        /// <summary>
        /// Motion is detected by the camera itself rather than by the server.
        /// </summary>
        public bool IsCamMDEnabled
        {
            get { return _isCamMDEnabled; }
            set { _isCamMDEnabled = value; }
        }

        public MdConfigModes MdConfigMode
        {
            get { return _mdConfigMode; }
            set { _mdConfigMode = value; }
        }

        public List<MDZoneDef> Zones
        {
            get { return _zones; }
            set { _zones = value; }
        }

        public float MinObjWidth
        {
            get { return _minObjWidth; }
            set { _minObjWidth = value; }
        }

        public float MinObjHeight
        {
            get { return _minObjHeight; }
            set { _minObjHeight = value; }
        }

        public bool MotionStartEndEventEnabled
        {
            get { return _motionStartEndEventEnabled; }
            set { _motionStartEndEventEnabled = value; }
        }

        public bool IsIndexatorEnabled
        {
            get { return _isIndexatorEnabled; }
            set { _isIndexatorEnabled = value; }
        }

        public bool IsInteractiveSearchEnabled
        {
            get { return _isInteractiveSearchEnabled; }
            set { _isInteractiveSearchEnabled = value; }
        }

        public bool IsLegacyInteractiveSearchEnabled
        {
            get { return _isLegacyInteractiveSearchEnabled; }
            set { _isLegacyInteractiveSearchEnabled = value; }
        }

        public float MinIxObjWidth
        {
            get { return _minIxObjWidth; }
            set { _minIxObjWidth = value; }
        }

        public float MinIxObjHeight
        {
            get { return _minIxObjHeight; }
            set { _minIxObjHeight = value; }
        }

        public float MaxIxObjWidth
        {
            get { return _maxIxObjWidth; }
            set { _maxIxObjWidth = value; }
        }

        public float MaxIxObjHeight
        {
            get { return _maxIxObjHeight; }
            set { _maxIxObjHeight = value; }
        }

        public bool MixtureDistributionEnable
        {
            get { return _mixtureDistributionEnable; }
            set { _mixtureDistributionEnable = value; }
        }

        public bool PerspectiveEnable
        {
            get { return _perspectiveEnable; }
            set { _perspectiveEnable = value; }
        }

        public PerspectiveInitialiseSettings PerspectiveSettings
        {
            get { return _perspectiveSettings; }
            set { _perspectiveSettings = value; }
        }

        public bool IsFaceDetectorEnabled
        {
            get { return _isFaceDetectorEnabled; }
            set { _isFaceDetectorEnabled = value; }
        }

        public bool IsLegacyFaceDetectorEnabled
        {
            get { return _isLegacyFaceDetectorEnabled; }
            set { _isLegacyFaceDetectorEnabled = value; }
        }

        public FdModes FaceDetectorMode
        {
            get { return _faceDetectorMode; }
            set { _faceDetectorMode = value; }
        }

        public bool SoundDetectorEnable
        {
            get { return _soundDetectorEnable; }
            set { _soundDetectorEnable = value; }
        }

        public SoundDetectorParameters SoundDetectorSettings
        {
            get { return _soundDetectorSettings; }
            set { _soundDetectorSettings = value; }
        }

        public bool IsUseAnalyzeTemp
        {
            get { return _isUseAnalyzeTemp; }
            set { _isUseAnalyzeTemp = value; }
        }

        /// <summary>
        /// Analysis rate, frames per second, used when IsUseAnalyzeTemp is set.
        /// </summary>
        public int AnalyzeTemp
        {
            get { return _analyzeTemp; }
            set { _analyzeTemp = value; }
        }

        public bool IsUseOprimizedAnalyzeTemp
        {
            get { return _isUseOprimizedAnalyzeTemp; }
            set { _isUseOprimizedAnalyzeTemp = value; }
        }

        public bool UseOnlyIFrame
        {
            get { return _useOnlyIFrame; }
            set { _useOnlyIFrame = value; }
        }

        public bool UseAnalysts
        {
            get { return _useAnalysts; }
            set { _useAnalysts = value; }
        }

        /// <summary>
        /// The settings of the analysts built into the camera, as JSON that CameraSettingsReader
        /// reads; null or empty when there are none.
        /// </summary>
        public string CameraBuiltInAnalystSettingsJson
        {
            get { return _cameraBuiltInAnalystSettingsJson; }
            set { _cameraBuiltInAnalystSettingsJson = value; }
        }

        /// <summary>
        /// Serialized settings of each attached analyst, by analyst Id.
        /// </summary>
        public Dictionary<Guid, byte[]> AnalystsSettings
        {
            get { return _analystsSettings; }
            set { _analystsSettings = value; }
        }

        public List<Guid> AttachedEventProcessors
        {
            get { return _attachedEventProcessors; }
            set { _attachedEventProcessors = value; }
        }

        public Dictionary<Guid, byte[]> EventProcessorsSettings
        {
            get { return _eventProcessorsSettings; }
            set { _eventProcessorsSettings = value; }
        }

        /// <summary>
        /// The channel's scenario actions, by the Guid of the event type that starts them.
        /// </summary>
        public Dictionary<Guid, List<ScenarioAction>> EventHandlers
        {
            get { return _eventHandlers; }
            set { _eventHandlers = value; }
        }

        public List<ScheduledTask> SheduledTasksList
        {
            get { return _sheduledTasksList; }
            set { _sheduledTasksList = value; }
        }

        public List<UserScenario> UserScenarios
        {
            get { return _userScenarios; }
            set { _userScenarios = value; }
        }

        public bool UseCustomTimeZone
        {
            get { return _useCustomTimeZone; }
            set { _useCustomTimeZone = value; }
        }

        public string CustomTimeZoneId
        {
            get { return _customTimeZoneId; }
            set { _customTimeZoneId = value; }
        }

        /// <summary>
        /// The Ids of the video analysts attached to the channel. The list is the channel's own,
        /// so changes to it change the channel.
        /// </summary>
        public List<Guid> AttachedAnalysts
        {
            get { return _attachedAnalysts; }
        }

        /// <summary>
        /// The same list as AttachedAnalysts, for the code that edits or replaces it.
        /// </summary>
        public List<Guid> AttachedAnalystsForEditing
        {
            get { return _attachedAnalysts; }
            set { _attachedAnalysts = value; }
        }

        /// <summary>
        /// The name other versions of the code give UseAlternativeStream.
        /// </summary>
        public bool UseAlternativeStreams
        {
            get { return _useAlternativeStream; }
            set { _useAlternativeStream = value; }
        }

        /// <summary>
        /// A channel is configured once a device type is chosen for it.
        /// </summary>
        public bool IsConfigured
        {
            get { return _devTypeId != Guid.Empty; }
        }

        /// <summary>
        /// The parameters of the channel's two streams for its camera service: the main stream
        /// first, the alternative stream second.
        /// </summary>
        public SubStreamParameters[] ExtractSubStreamParameters()
        {
            return new[] { _mainStreamSettings, _alternativeStreamSettings };
        }

        /// <summary>
        /// The connection parameters of the channel's camera service, from the settings the channel
        /// holds; it holds no login, password, channel number or port mapping, so those stay empty.
        /// </summary>
        public ConnectionParameters ExtractConnectionParameters()
        {
            return new ConnectionParameters(Id, Ip, 0, DevTypeId, IsMultiChannelServer, IsNarrow, IsSoundOn, IsTransmitSoundOn, null, null,
                IsCamMDEnabled, IsPTZ, IsIOProcessingOn, false, null, null, null, null,
                MulticastEnabled, UnicastSuppressed, null, SDVideoCorrectionEnabled, SDVideoStabilizationEnabled, false, false);
        }

        public bool IsAttachedAnalyst(Guid analystId)
        {
            return _attachedAnalysts.Contains(analystId);
        }

        public bool IsAttachedAnyAnalyst()
        {
            return _attachedAnalysts.Count > 0;
        }

        public bool IsEventProcessorAttached(string eventProcessorId)
        {
            return _attachedEventProcessors.Contains(new Guid(eventProcessorId));
        }

        /// <summary>
        /// The device's model name, or an empty string when the channel has none.
        /// </summary>
        public string GetOptionalDeviceName()
        {
            return _devModelName ?? string.Empty;
        }

        /// <summary>
        /// Stores the string that HashStringGenerator makes of the channel's public properties; it
        /// is saved with the channel.
        /// </summary>
        public void UpdateHashString()
        {
            _hashString = HashStringGenerator.GetHashString(this, new List<string>());
        }

        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            if (_streamsSettings == null)
            {
                _streamsSettings = new Dictionary<StreamTypes, CameraStreamSettings>();
            }
            // Zones saved before zones had an Id come back with an empty one.
            if (_zones != null)
            {
                foreach (MDZoneDef zone in _zones)
                {
                    if (zone.ZoneId == Guid.Empty)
                    {
                        zone.ChangeZoneInOnDeserializedOnly(Guid.NewGuid());
                    }
                }
            }
        }
    }
}
