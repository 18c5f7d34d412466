/*
 * Stores one client's local settings: the channels visible to the current user, alarm-monitor,
 * rendering, buffering, proxy, messenger, sound and signature options, mostly as get/set
 * properties over private fields. Initialize takes a CommonConfig and, only when its revision
 * differs from the stored one, copies the system identity and rebuilds the channel lists from the
 * channel set and the current user group's rights. ConstructLocalChannelsConfig then uses the
 * allowedChannels list that Initialize fills to filter a ChannelsConfig, apply the connection
 * policy and drop emptied objects, so Initialize must run first for the filter to reflect current
 * channels. The class is formatter-serialized; fields marked OptionalField may be absent in older
 * data, and OnDeserializedMethod replaces nulls and unset nullables with working values after
 * loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Gardalor.Joystick;
using Gardalor.Security;

namespace Gardalor.Config
{
    /// <summary>
    /// Serializable makes the runtime formatter write every instance field, private and Obsolete
    /// ones included. Under BinaryFormatter, a field added without OptionalField makes older data
    /// missing it fail to load.
    /// </summary>
    [GardalorSerializable]
    [Serializable]
	public class LocalConfig
	{
        public const int MinChannelCountToOpenInWindow = 300;
        private Guid systemId = Guid.Empty;
        /// <summary>
        /// Revision of the CommonConfig last applied by Initialize. It starts as Guid.Empty, so the
        /// first Initialize call refreshes unless the incoming RevId is also Guid.Empty.
        /// </summary>
        private Guid revId = Guid.Empty;
        private string systemName;
        /// <summary>
        /// Ids of enabled channels the current user group may view live or in the archive.
        /// Initialize keeps this list in step with the system config, and AllChannels exposes it
        /// read-only.
        /// </summary>
        private List<Guid> allChannels = new List<Guid>();
        /// <summary>
        /// Though marked Obsolete, this list is still filled and pruned by Initialize together with
        /// allChannels, and ConstructLocalChannelsConfig filters channels against it.
        /// </summary>
        [Obsolete]
        private List<Guid> allowedChannels = new List<Guid>();

        [OptionalField]
        private List<Guid> _userAlarmAllowedChannels = new List<Guid>();

        [Obsolete]
        private List<Guid> alarmAllowedChannels = new List<Guid>();
        private bool isUseGuardShedulerEnadle = true;
        /// <summary>
        /// Keyed by channel id. The setter may replace it with null, so both ValidateAndRepair and
        /// OnDeserializedMethod put back an empty dictionary.
        /// </summary>
        private Dictionary<Guid, WeekIntervals> guardSheduledChannels = new Dictionary<Guid, WeekIntervals>();

        /// <summary>
        /// Схема разрешенных в данной конфигурации видов сеток
        /// </summary>
        [Obsolete("устарело с версии 2.4, настройка перенесена в конфигуратор в права пользователей")]
        private List<GridTypes> gridTypesAllowed;

        /// <summary>
        /// Sets the length of monitorUsageArr in the constructor.
        /// </summary>
        public const int MaxMonitorCount = 32;

        /// <summary>
        /// The constructor sets all 32 entries to true. Formatter deserialization skips
        /// constructors, so a loaded object keeps the stored array as it was.
        /// </summary>
        bool[] monitorUsageArr;
        List<int> usedMonitors = new List<int>();

        bool isAlarmMonitorEnabled;
        /// <summary>
        /// Defaults to monitor 1 on a new object.
        /// </summary>
        int alarmMonitorMonitorNum = 1;
        [OptionalField]
        private int? _limitAlertPeriodOnAlarmMonitorSecs;
        [OptionalField]
        private bool _isAutoAcceptAlarmEnabled;
        [OptionalField]
        private int _autoAcceptAlarmPeriod;
        [OptionalField]
        private bool _showAlertsOnlyOnAlarmMonitor;
        [OptionalField]
        [Obsolete("Устарело с 20.12.2019, используй AlarmMonitorGridType")]
        private bool _isAlarmMonitorOptimalGridEnabled;
        [OptionalField]
        private GridTypes _alarmMonitorGridType;
        [OptionalField]
        private bool _isEnabledAlarmMonitorChannelFullScreen;
        string alarmSoundFilePath = string.Empty;
        string noConnectionSoundFilePath = string.Empty;
        [OptionalField]
        private int _overviewMonitorNumber = -1;
        [OptionalField]
        private Dictionary<int, Guid> _startingViewsForMonitors = new Dictionary<int, Guid>();

        [OptionalField]
        private SelectChannelForCellMode _selectChannelForCellMode;

        /// <summary>
        /// A new object starts in Uniform mode.
        /// </summary>
        private ChannelDisplayModes channelDisplayMode = ChannelDisplayModes.Uniform;
        
        private bool isTopMost;
        private bool isWindowMode;
        private bool isMaximumFpsActivated;
        /// <summary>
        /// FPS cap used when IsMaximumFpsActivated is set. Defaults to 5.
        /// </summary>
        private int maximumFps = 5;
        private bool isForbideOpenInBrowser;

        [OptionalField]
        private bool _isMonitoringAlarmCellEnabled;

        private bool isVisualizeHighQuality;
        [OptionalField]
        private bool isUseSmoothRender;
        [Obsolete]
        bool isUseD3D = true;

        [OptionalField]
        private Nullable<bool> isRenderAlarm = false;

        [OptionalField]
        private bool _isEnabledLocalChannelAlarm;
        [OptionalField]
        private Nullable<bool> isChannelDescriptionVisible = true;
        
        [Obsolete]
        bool lastUseOfD3DFailed;
        bool isGridDisabled;

        [OptionalField]
        [Obsolete("Нужно было для функции: Если пользователь первый раз запускает 1.12+, то проверяем - если установлен режим выбора потоков Авто - выставляем ему назло Оптиму")]
        bool _preferableStreamTypeWasChecked;
        PreferableStreamTypes preferableStreamTypes;
        [OptionalField]
        [Obsolete("Устарело", false)]
        private JoystickConfig joystickConfig;
        [OptionalField]
        [Obsolete("Устарело от 12.03.2014", false)]
        private JoystickConfigEx joystickConfigEx;

        [OptionalField]
        private SerializeableField _inputsController = new SerializeableField(typeof(InputsController));

        [Obsolete("не используется c 27.06.2016, сетки всегда теперь переключаются плавно")]
        bool useSmoothTemplates;
        /// <summary>
        /// Nullable so that loaded data without a value can be told apart. OnDeserializedMethod
        /// then sets it to true.
        /// </summary>
        Nullable<bool> isUseDXVA = true;
        [OptionalField]
        private Nullable<bool> _isHardwareAccelerationDisabled = false;
        [OptionalField]
        private bool _useBackgroundDecodingInFullscreen = true;
        [OptionalField]
        bool isCanChangeInCLientVideoProportions;
        [OptionalField]
        private bool isProxyServers;
        [OptionalField]
        private bool _isShouldEnableProxyByDefault = true;
        [OptionalField]
        private bool isPlaySoundOnlyForActiveRt;
        [OptionalField]
        private SoundConfig soundConfig = new SoundConfig();

        [Obsolete]
        [OptionalField]
        private bool? isBufferingVisualization = false;
        /// <summary>
        /// On by default only on a 64-bit operating system. OnDeserializedMethod applies the same
        /// expression when loaded data has no value.
        /// </summary>
        [OptionalField]
        private bool? _useVideoBuffering = Environment.Is64BitOperatingSystem;

        [Obsolete]
        [OptionalField]
        private bool _useLongTimeMaxReceiveBuffering;

        [OptionalField]
        private Nullable<bool> isShowVideoInfo = false;
        [OptionalField]
        private Nullable<bool> isShowDebugVideoInfo = false;
        [OptionalField]
        private bool blockBlinkWhenNewAlarm;
        [OptionalField]
        private bool _isAlarmOnPlanEnabled;
        [OptionalField]
        private bool _acceptDoorphonesCalls;
        [OptionalField]
        private bool _notifyMissedDoorphonesCalls;
        [OptionalField]
        ConnectionPolicy _channelsConnectionPolicy;
        [OptionalField]
        private bool _isNetworkIdActivated;
        private int _networkId;
        [OptionalField]
        private bool _messengerIsEnabled = true;
        [OptionalField]
        private bool _messengerLogIsEnabled = true;
        /// <summary>
        /// Default of 60, in whatever unit the messenger applies.
        /// </summary>
        [OptionalField]
        private int _messengerTimeOut = 60;
        /// <summary>
        /// An empty value means the default folder. The MessengerLogPath getter substitutes that
        /// folder on first read.
        /// </summary>
        [OptionalField]
        private string _messengerLogPath = string.Empty;
        [OptionalField]
        private int _messengerHistoryStorageTime;
        [OptionalField]
        private bool _messengerHistoryStorageTimeIsEnabled;

        [OptionalField]
        private CaptionParameters _videoViewerCaptionParameters = new CaptionParameters();

        [OptionalField]
        private bool? _showSelfDiagnosticsNotifications = true;

        [OptionalField]
        private bool? _openGridType2X2InArchive = false;
        [OptionalField]
        private bool? _isMotionInTimeLineAvailable = true;
        [OptionalField]
        private bool _isDigitalSignatureEnabled;
        [OptionalField]
        String _digitalSignatureCertificateThumbprint = String.Empty;
        [OptionalField]
        private bool _alwaysUseClientTimeZone;

        public Guid SystemId
        {
            get { return systemId; }
            set { systemId = value; }
        }

        public Guid RevId
        {
            get { return revId; }
            set { revId = value; }
        }

        public string SystemName
        {
            get { return systemName; }
            set { systemName = value; }
        }

        /// <summary>
        /// Все каналы, доступные этому пользователю
        /// </summary>
        public ReadOnlyCollection<Guid> AllChannels
        {
            get
            {
                // Wraps the live list instead of copying it. Later changes made by Initialize show
                // through, but callers cannot add or remove ids via this view.
                return new ReadOnlyCollection<Guid>(allChannels);
            }
        }

        public List<Guid> UserAlarmAllowedChannels
        {
            get
            {
                // Returns the stored list itself, so a caller adding to it changes this config
                // directly.
                return _userAlarmAllowedChannels;
            }
            set
            {
                _userAlarmAllowedChannels = value;
            }
        }

        public bool IsUseGuardShedulerEnadle 
        { 
            get { return isUseGuardShedulerEnadle; }
            set { isUseGuardShedulerEnadle = value; }
        }

        public Dictionary<Guid, WeekIntervals> GuardSheduledChannels 
        { 
            get { return guardSheduledChannels; } 
            set { guardSheduledChannels = value; }
        }

        [Obsolete("Не используйте")]
        public bool[] MonitorUsageArr
        {
            get { return monitorUsageArr; }
            set { monitorUsageArr = value; }
        }

        public List <Int32> UsedMonitors
        {
            get { return usedMonitors; }
            set { usedMonitors = value; }
        }

        public bool IsAlarmMonitorEnabled
        {
            get { return isAlarmMonitorEnabled; }
            set { isAlarmMonitorEnabled = value; }
        }

        public int AlarmMonitorMonitorNum
        {
            get { return alarmMonitorMonitorNum; }
            set { alarmMonitorMonitorNum = value; }
        }

        public int? LimitAlertPeriodOnAlarmMonitorSecs
        {
            get
            {
                return _limitAlertPeriodOnAlarmMonitorSecs;
            }
            set
            {
                // Values below 10 are clamped, and null passes through unchanged. For example, 3
                // is stored as 10, 15 as 15, and null as null.
                _limitAlertPeriodOnAlarmMonitorSecs = (value < 10 && value.HasValue) ? 10 : value;
            }
        }

        public bool IsAutoAcceptAlarmEnabled
        {
            get
            {
                return _isAutoAcceptAlarmEnabled;
            }
            set
            {
                _isAutoAcceptAlarmEnabled = value;
            }
        }

        public int AutoAcceptAlarmPeriod
        {
            get
            {
                return _autoAcceptAlarmPeriod;
            }
            set
            {
                _autoAcceptAlarmPeriod = value;
            }
        }

        public bool ShowAlertsOnlyOnAlarmMonitor
        {
            get
            {
                return _showAlertsOnlyOnAlarmMonitor;
            }
            set
            {
                _showAlertsOnlyOnAlarmMonitor = value;
            }
        }

        public GridTypes AlarmMonitorGridType
        {
            get { return _alarmMonitorGridType; }
            set { _alarmMonitorGridType = value; }
        }

        public bool IsEnabledAlarmMonitorChannelFullScreen
        {
            get { return _isEnabledAlarmMonitorChannelFullScreen; }
            set { _isEnabledAlarmMonitorChannelFullScreen = value; }
        }

        public string AlarmSoundFilePath
        {
            get { return alarmSoundFilePath; }
            set { alarmSoundFilePath = value; }
        }

        public string NoConnectionSoundFilePath
        {
            get { return noConnectionSoundFilePath; }
            set { noConnectionSoundFilePath = value; }
        }

        public int OverviewMonitorNumber
        {
            get { return _overviewMonitorNumber; }
            set { _overviewMonitorNumber = value; }
        }

        public Dictionary<int, Guid> StartingViewsForMonitors
        {
            get { return _startingViewsForMonitors; }
            set { _startingViewsForMonitors = value; }
        }

        public SelectChannelForCellMode SelectChannelForCellMode
        {
            get { return _selectChannelForCellMode; }
            set { _selectChannelForCellMode = value; }
        }

        public ChannelDisplayModes ChannelDisplayMode
        {
            get { return channelDisplayMode; }
            set { channelDisplayMode = value; }
        }

        public bool IsTopMost
        {
            get { return isTopMost; }
            set { isTopMost = value; }
        }

        public bool IsWindowMode
        {
            get { return isWindowMode; }
            set { isWindowMode = value; }
        }

        public bool IsMaximumFpsActivated
        {
            get { return isMaximumFpsActivated; }
            set { isMaximumFpsActivated = value; }
        }

        public int MaximumFps
        {
            get { return maximumFps; }
            set { maximumFps = value; }
        }


        public bool IsForbideOpenInBrowser
        {
            get { return isForbideOpenInBrowser; }
            set { isForbideOpenInBrowser = value; }
        }

        public bool IsMonitoringAlarmCellEnabled
        {
            get { return _isMonitoringAlarmCellEnabled; }
            set { _isMonitoringAlarmCellEnabled = value; }
        }

        public bool IsVisualizeHighQuality
        {
            get { return isVisualizeHighQuality; }
            set { isVisualizeHighQuality = value; }
        }

        public bool IsUseSmoothRender
        {
            get
            {
                return isUseSmoothRender;
            }
            set
            {
                isUseSmoothRender = value;
            }
        }

        public Nullable<bool> IsRenderAlarm
        {
            get
            {
                return isRenderAlarm;
            }
            set
            {
                isRenderAlarm = value;   
            }
        }

        public bool IsEnabledLocalChannelAlarm
        {
            get { return _isEnabledLocalChannelAlarm; }
            set { _isEnabledLocalChannelAlarm = value; }
        }

        public Nullable<bool> IsChannelDescriptionVisible
        {
            get
            {
                return isChannelDescriptionVisible;
            }
            set
            {
                isChannelDescriptionVisible = value;
            }
        }

        /// <summary>
        /// Устарело с версии 1.12
        /// </summary>
        [Obsolete]
        public bool LastUseOfD3DFailed
        {
            get { return lastUseOfD3DFailed; }
            set { lastUseOfD3DFailed = value; }
        }

        public bool IsGridDisabled
        {
            get
            {
                return isGridDisabled;
            }
            set
            {
                isGridDisabled = value;
            }
        }

        public PreferableStreamTypes PreferableStreamType
        {
            get
            {
                return preferableStreamTypes;
            }
            set
            {
                preferableStreamTypes = value;
            }
        }

        public InputsController InputsController
        {
            // Casts the wrapper's Value back to InputsController. OnDeserializedMethod recreates
            // the wrapper when loaded data lacks it, so the wrapper is present after loading.
            get { return (InputsController)_inputsController.Value; }
            set { _inputsController.Value = value; }
        }

        /// <summary>
        /// Использовать покадровое ускорение DXVA
        /// Nullable для совместимости со старыми версиями 
        /// </summary>
        public Nullable<bool> IsUseDXVA
        {
            get
            {
                return isUseDXVA;
            }
            set
            {
                isUseDXVA = value;
            }
        }

        public Nullable<bool> IsHardwareAccelerationDisabled
        {
            get { return _isHardwareAccelerationDisabled; }
            set { _isHardwareAccelerationDisabled = value; }
        }

        public bool UseBackgroundDecodingInFullscreen
        {
            get { return _useBackgroundDecodingInFullscreen; }
            set { _useBackgroundDecodingInFullscreen = value; }
        }

        public bool IsCanChangeInCLientVideoProportions
        {
            get
            {
                return isCanChangeInCLientVideoProportions;
            }
            set
            {
                isCanChangeInCLientVideoProportions = value;
            }
        }

        public bool IsProxyServers
        {
            get
            {
                return isProxyServers;
            }
            set
            {
                isProxyServers = value;
            }
        }

        public bool IsShouldEnableProxyByDefault
        {
            get
            {
                return _isShouldEnableProxyByDefault;
            }
            set
            {
                _isShouldEnableProxyByDefault = value;
            }
        }

        [Obsolete("Устарело от 16.11.2012", false)]
        public bool IsPlaySoundOnlyForActiveRt
        {
            get
            {
                return isPlaySoundOnlyForActiveRt;
            }
            set
            {
                isPlaySoundOnlyForActiveRt = value;
            }
        }

        public SoundConfig SoundConfig
        {
            get
            {
                return soundConfig;
            }
            set
            {
                soundConfig = value;
            }
        }
        /// <summary>
        /// Устарело с версии 1.12
        /// </summary>
        [Obsolete]
        public Nullable<bool> IsBufferingVisualization
        {
            get
            {
                return isBufferingVisualization;
            }
            set
            {
                isBufferingVisualization = value;
            }
        }

        public bool UseVideoBuffering
        {
            // A null stored value reads as false. The setter always stores a concrete true or
            // false.
            get { return _useVideoBuffering == true; } 
            set { _useVideoBuffering = value; }
        }

        public Nullable<bool> IsShowVideoInfo
        {
            get
            {
                return isShowVideoInfo;
            }
            set
            {
                isShowVideoInfo = value;
            }
        }

        public Nullable<bool> IsShowDebugVideoInfo
        {
            get
            {
                return isShowDebugVideoInfo;
            }
            set
            {
                isShowDebugVideoInfo = value;
            }
        }

        public bool BlockBlinkWhenNewAlarm
        {
            get { return blockBlinkWhenNewAlarm; }
            set { blockBlinkWhenNewAlarm = value; }
        }

        public bool IsAlarmOnPlanEnabled
        {
            get { return _isAlarmOnPlanEnabled; }
            set { _isAlarmOnPlanEnabled = value; }
        }
        public bool AcceptDoorphonesCalls
        {
            get { return _acceptDoorphonesCalls; }
            set { _acceptDoorphonesCalls = value; }
        }
        public bool NotifyMissedDoorphonesCalls
        {
            get { return _notifyMissedDoorphonesCalls; }
            set { _notifyMissedDoorphonesCalls = value; }
        }
        public ConnectionPolicy ChannelsConnectionPolicy
        {
            get
            {
                return _channelsConnectionPolicy;
            }
            set
            {
                _channelsConnectionPolicy = value;
            }
        }

        public bool IsNetworkIdActivated
        {
            get { return _isNetworkIdActivated; }
            set { _isNetworkIdActivated = value; }
        }

        public int NetworkId
        {
            get { return _networkId; }
            set { _networkId = value; }
        }

        public bool MessengerIsEnabled
        {
            get { return _messengerIsEnabled; }
            set { _messengerIsEnabled = value; }
        }

        public bool MessengerLogIsEnabled
        {
            get { return _messengerLogIsEnabled; }
            set { _messengerLogIsEnabled = value; }
        }

        public int MessengerTimeOut
        {
            get { return _messengerTimeOut; }
            set { _messengerTimeOut = value; }
        }
        public string MessengerLogPath
        {
            get
            {
                // The getter fills in the default on read. Setting null or an empty string
                // therefore makes the next read return the Messenger folder under the application
                // data path and store it.
                if (String.IsNullOrEmpty(_messengerLogPath))
                {
                    _messengerLogPath = 
                        Path.Combine(MacroscopPaths.MacroscopAppDataPath, "Messenger");
                }
                return _messengerLogPath;
            }
            set { _messengerLogPath = value; }
        }
        public int MessengerHistoryStorageTime
        {
            get { return _messengerHistoryStorageTime; }
            set { _messengerHistoryStorageTime = value; }
        }

        public bool MessengerHistoryStorageTimeIsEnabled
        {
            get { return _messengerHistoryStorageTimeIsEnabled; }
            set { _messengerHistoryStorageTimeIsEnabled = value; }
        }

        public CaptionParameters VideoViewerCaptionParameters
        {
            // No setter: callers change the returned object in place, and OnDeserializedMethod
            // guarantees it is not null after loading.
            get { return _videoViewerCaptionParameters; }
        }

        public bool ShowSelfDiagnosticsNotifications
        {
            // GetValueOrDefault turns a missing value into false.
            get { return _showSelfDiagnosticsNotifications.GetValueOrDefault(); }
            set { _showSelfDiagnosticsNotifications = value; }
        }

        public bool OpenGridType2X2InArchive
        {
            // Null reads as false.
            get { return _openGridType2X2InArchive.GetValueOrDefault(); }
            set { _openGridType2X2InArchive = value; }
        }

        public bool IsMotionInTimeLineAvailable
        {
            // Null reads as false. A new object starts with true.
            get { return _isMotionInTimeLineAvailable.GetValueOrDefault(); }
            set { _isMotionInTimeLineAvailable = value; }
        }

        public bool IsDigitalSignatureEnabled
        {
            get { return _isDigitalSignatureEnabled; }
            set { _isDigitalSignatureEnabled = value; }
        }

        public String DigitalSignatureCertificateThumbprint
        {
            get { return _digitalSignatureCertificateThumbprint; }
            set { _digitalSignatureCertificateThumbprint = value; }
        }

        public bool AlwaysUseClientTimeZone
        {
            get { return _alwaysUseClientTimeZone; }
            set { _alwaysUseClientTimeZone = value; }
        }

        public bool CanCurrentUserChangeGuardianMode
        {
            get 
            {
                // Evaluated from the static current user on every read and never stored. It needs
                // a signed-in user with a group.
                return UserCredentialsController.CurrentUser.Group.CanChangeChannelMode;
            }
        }

        public LocalConfig()
        {
            // Every monitor slot starts as usable. Formatter deserialization does not call this
            // constructor.
            monitorUsageArr = new bool[MaxMonitorCount];
            for (int i = 0; i < monitorUsageArr.Length; i++)
            {
                monitorUsageArr[i] = true;
            }
        }

        public void Initialize(CommonConfig commonConfig)
        {
            CommonConfig config = commonConfig;
            // Nothing changes when the stored revision matches. Calling Initialize again with the
            // same config costs one comparison.
            if (revId != config.RevId)
            {
                systemId = config.Id;
                systemName = config.Name;
                revId = config.RevId;

                // Needs a current user. Its group decides which new channels are added below.
                UserGroup userGroup = UserCredentialsController.CurrentUser.Group;

                // Ids to drop are collected first because removing from allChannels inside its own
                // foreach would throw InvalidOperationException.
                List<Guid> toRemove = new List<Guid>();
                foreach (Guid allowedChannel in allChannels)
                {
                    // A channel is dropped when the new config no longer has it or has it
                    // disabled. Pruning looks only at these two conditions, not at the group's
                    // rights.
                    SecChannel secChannel = config.ChannelsConfig.GetChannel(allowedChannel);
                    if (secChannel == null || secChannel.IsDisabled)
                    {
                        toRemove.Add(allowedChannel);
                    }
                }
                foreach (Guid guid in toRemove)
                {
                    allChannels.Remove(guid);
                    // allowedChannels is pruned in step so that ConstructLocalChannelsConfig stops
                    // passing the removed channel.
                    allowedChannels.Remove(guid);
                }

                foreach (SecChannel secChannel in config.ChannelsConfig.SecChannels)
                {
                    // Only enabled channels not yet listed are considered, which keeps both lists
                    // free of duplicates.
                    if (!allChannels.Contains(secChannel.Id) && !secChannel.IsDisabled)
                    {
                        // Either right is enough. For example, a channel forbidden live but
                        // allowed in the archive is still added to both lists.
                        if (IsRtChannelAllowedForUserGroup(commonConfig, secChannel, userGroup)
                            || IsArchiveChannelAllowedForUserGroup(commonConfig, secChannel, userGroup))
                        {
                            allChannels.Add(secChannel.Id);
                            allowedChannels.Add(secChannel.Id);
                        }
                    }
                }

            }
        }

        private bool IsRtChannelAllowedForUserGroup(CommonConfig commonConfig, SecChannel secChannel, UserGroup userGroup)
        {
            // Missing input counts as not allowed rather than throwing.
            if (commonConfig == null || secChannel == null)
            {
                return false;
            }
            // Looks up the channel's bindings by id. A null result is treated as forbidden.
            ChannelBindings cb = commonConfig.ChannelsBindings[secChannel.Id];
            if (cb == null)
            {
                return false;
            }
            // Allowed unless the bindings forbid real-time viewing for this group.
            return !cb.IsRealTimeForbidden(userGroup);
        }

        private bool IsArchiveChannelAllowedForUserGroup(CommonConfig commonConfig, SecChannel secChannel, UserGroup userGroup)
        {
            if (commonConfig == null || secChannel == null)
            {
                return false;
            }
            ChannelBindings cb = commonConfig.ChannelsBindings[secChannel.Id];
            if (cb == null)
            {
                return false;
            }
            // Same as the real-time check, but asks about archive access.
            return !cb.IsArchiveForbidden(userGroup);
        }

        /// <summary>
        /// На CommonConfig запрашиваются только SecObjects и SecChannels,
        /// остальное игнорируется - название системы, карты и т.п. не должны
        /// получаться из отфильтрованных конфигов, в любом случае в отфильтрованном конфиге, с пустыми оставшимися разделами неправильным
        /// </summary>
        public ChannelsConfig ConstructLocalChannelsConfig(
            ChannelsConfig commonChannelsConfig, 
            bool removeForbiddenChannels = true, 
            bool makeChannelsConfigCopy = true)
        {
            // Without a copy, the channel flags and removals below change the caller's config
            // itself.
            ChannelsConfig localChannelsConfig = commonChannelsConfig;
            if (makeChannelsConfigCopy)
            {
                localChannelsConfig = commonChannelsConfig.GetDeepCopy();
            }
            
            List<Guid> toRemove = new List<Guid>();
            foreach (SecChannel secChannel in localChannelsConfig.SecChannels)
            {
                // Disabled channels are always removed. Channels missing from allowedChannels are
                // removed only when removeForbiddenChannels is true.
                if ((removeForbiddenChannels && !allowedChannels.Contains(secChannel.Id)) || secChannel.IsDisabled)
                {
                    toRemove.Add(secChannel.Id);
                    continue;
                }

                // MulticastOnly enables multicast and suppresses unicast, and UnicastOnly clears
                // both flags. Any other policy value leaves the channel as configured.
                switch (ChannelsConnectionPolicy)
                {
                    case ConnectionPolicy.MulticastOnly:
                        secChannel.MulticastEnabled = true;
                        secChannel.UnicastSuppressed = true;
                        break;
                    case ConnectionPolicy.UnicastOnly:
                        secChannel.MulticastEnabled = false;
                        secChannel.UnicastSuppressed = false;
                        break;
                    case ConnectionPolicy.MulticastPreffered:
                        // MulticastPreffered only lifts unicast suppression and keeps the
                        // channel's own MulticastEnabled setting.
                        secChannel.UnicastSuppressed = false;
                        break;
                }
            }

            // Removal happens after the loop so that SecChannels is not changed while it is being
            // enumerated.
            foreach (Guid guid in toRemove)
            {
                localChannelsConfig.RemoveSecChannel(guid);
            }

            List<Guid> secObjToRemove = new List<Guid>();
            // Runs after channel removal, so objects that were emptied by the filtering above are
            // dropped as well.
            foreach (SecObject secObject in localChannelsConfig.SecObjects)
            {
                if (secObject.ChannelsCount == 0)
                {
                    secObjToRemove.Add(secObject.Id);
                }
            }
            foreach (Guid guid in secObjToRemove)
            {
                // Checks that the object is still present before removing it. If an id was listed
                // twice, the second pass finds nothing and skips it.
                if (localChannelsConfig.GetSecObject(guid) != null)
                {
                    localChannelsConfig.RemoveSecObject(guid);
                }
            }
            
            return localChannelsConfig;
        }

        public void ValidateAndRepair()
        {
            // Covers a null dictionary set through the GuardSheduledChannels setter. Unlike
            // OnDeserializedMethod, it leaves the scheduler flag as it is.
            if (guardSheduledChannels == null)
            {
                guardSheduledChannels = new Dictionary<Guid, WeekIntervals>();
            }
        }

        [OnDeserialized()]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // Older data without this field loads it as null. A fresh wrapper keeps the
            // InputsController property from failing on a null wrapper.
            if (_inputsController == null)
            {
                _inputsController = new SerializeableField(typeof(InputsController));
            }

            if (guardSheduledChannels == null)
            {
                // A missing schedule map also turns the scheduler flag back on, matching a new
                // object's defaults.
                isUseGuardShedulerEnadle = true;
                guardSheduledChannels = new Dictionary<Guid, WeekIntervals>();
            }

            if (_startingViewsForMonitors == null)
            {
                _startingViewsForMonitors = new Dictionary<int, Guid>();
                // Both fields are reset together, since loading without the map leaves the
                // overview monitor at 0 instead of -1.
                _overviewMonitorNumber = -1;
            }

            if (!isUseDXVA.HasValue)
            {
                isUseDXVA = true;
            }

            if (usedMonitors == null)
            {
                usedMonitors = new List<int>();
            }

            if (!isRenderAlarm.HasValue)
            {
                // Data without a value gets true here, while a new object starts with false.
                isRenderAlarm = true;
            }

            if (!isChannelDescriptionVisible.HasValue)
            {
                // Data without a value gets false here, while a new object starts with true.
                isChannelDescriptionVisible = false;
            }

            if (!isShowVideoInfo.HasValue)
            {
                isShowVideoInfo = false;
            }

            if (!isShowDebugVideoInfo.HasValue)
            {
                isShowDebugVideoInfo = false;
            }

            if (soundConfig == null)
            {
                soundConfig = new SoundConfig();
                // Carries the older standalone flag into the new SoundConfig, so a config saved
                // before SoundConfig existed keeps its setting.
                soundConfig.PlaySoundOnlyForActiveChannel = isPlaySoundOnlyForActiveRt;
            }

            if (_userAlarmAllowedChannels == null)
            {
                _userAlarmAllowedChannels = new List<Guid>();
            }

            if (_videoViewerCaptionParameters == null)
            {
                _videoViewerCaptionParameters = new CaptionParameters();
            }

            if (!_useVideoBuffering.HasValue)
            {
                // Same rule as the field initializer: buffering defaults to on only for a 64-bit
                // operating system.
                _useVideoBuffering = Environment.Is64BitOperatingSystem;
            }

            if (!_showSelfDiagnosticsNotifications.HasValue)
            {
                // Set to false when absent, whereas a new object starts with true.
                _showSelfDiagnosticsNotifications = false;
            }
        }
	}
}
