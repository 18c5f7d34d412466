/*
 * Takes a read-only snapshot of a client's LocalConfig for telemetry. The constructor copies
 * scalar and flag settings one to one, sometimes under a different property name. For collections
 * it records only their Count, so channel and monitor lists are reduced to numbers. Every property
 * is get-only, so the values are fixed when the object is built and don't follow later changes to
 * LocalConfig.
 */
using System;
using Gardalor.Config;
using Gardalor.Core;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class LocalConfigInfo
    {
        /// <summary>
        /// Holds the count of localConfig.AllChannels, not only channels filtered by some
        /// permission; the list itself is not kept.
        /// </summary>
        public int AllowedChannelsCount { get; }
        public int UserAlarmAllowedChannelsCount { get; }
        public bool UseGuardSheduler { get; }
        public int UsedMonitorsCount { get; }
        public bool IsAlarmMonitorEnabled { get; }
        public int AlarmMonitorNum { get; }
        public int OverviewMonitorNum { get; }
        public bool IsAutoAcceptAlarmEnabled { get; }
        public int AutoAcceptAlarmPeriod { get; }
        public bool ShowAlertsOnlyOnAlarmMonitor { get; }
        [Obsolete("Устарело с 20.12.2019, используй AlarmMonitorGridType")]
        public bool IsAlarmMonitorOptimalGridEnabled { get; }
        public GridTypes AlarmMonitorGridType { get; }
        public bool IsEnabledAlarmMonitorChannelFullScreen { get; }
        public SelectChannelForCellMode SelectChannelForCellMode { get; }
        public ChannelDisplayModes ChannelDisplayMode { get; }
        public bool IsMaximumFpsActivated { get; }
        public int MaximumFps { get; }
        public bool ForbidOpenInBrowser { get; }
        public bool IsMonitoringAlarmCellEnabled { get; }
        public bool IsVisualizeHighQuality { get; }
        /// <summary>
        /// Nullable flags keep a three-way value; null passes through from LocalConfig unchanged
        /// and is not turned into false.
        /// </summary>
        public bool? ShowAlarmButton { get; }
        public bool ShowAlarmOnCameraButton { get; }
        public bool? IsChannelDescriptionVisible { get; }
        public bool IsGridDisabled { get; }
        public PreferableStreamTypes PreferableStreamType { get; }
        public bool? UseDxva { get; }
        public bool CanChangeInClientVideoProportions { get; }
        public bool IsProxyServers { get; }
        /// <summary>
        /// Stores the same SoundConfig value LocalConfig returns.
        /// </summary>
        public SoundConfig SoundConfig { get; }
        public bool UseVideoBuffering { get; }
        public bool? ShowVideoInfo { get; }
        public bool BlockBlinkWhenNewAlarm { get; }
        public bool IsAlarmOnPlanEnabled { get; }
        public bool AcceptDoorphonesCalls { get; }
        public bool NotifyMissedDoorphonesCalls { get; }
        public ConnectionPolicy ChannelsConnectionPolicy { get; }
        public bool MessengerIsEnabled { get; }
        public bool MessengerLogIsEnabled { get; }
        public int MessengerTimeOut { get; }
        public int MessengerHistoryStorageTime { get; }
        public bool MessengerHistoryStorageTimeIsEnabled { get; }
        public CaptionParameters VideoViewerCaptionParameters { get; }
        public bool ShowSelfDiagnosticsNotifications { get; }
        public int GuardScheduledChannelsCount { get; }

        /// <summary>
        /// Reads every value from localConfig with no null checks, so a null config, or a null
        /// collection among AllChannels, UserAlarmAllowedChannels, UsedMonitors or
        /// GuardSheduledChannels, throws NullReferenceException here.
        /// </summary>
        public LocalConfigInfo(LocalConfig localConfig)
        {
            // Four collection-derived numbers (this one, UserAlarmAllowedChannelsCount,
            // UsedMonitorsCount and GuardScheduledChannelsCount) take Count at construction time.
            AllowedChannelsCount = localConfig.AllChannels.Count;
            UserAlarmAllowedChannelsCount = localConfig.UserAlarmAllowedChannels.Count;
            // The misspelled source member IsUseGuardShedulerEnadle is read here as it stands.
            UseGuardSheduler = localConfig.IsUseGuardShedulerEnadle;
            UsedMonitorsCount = localConfig.UsedMonitors.Count;
            IsAlarmMonitorEnabled = localConfig.IsAlarmMonitorEnabled;
            // AlarmMonitorMonitorNum and OverviewMonitorNumber feed the shorter telemetry names
            // AlarmMonitorNum and OverviewMonitorNum.
            AlarmMonitorNum = localConfig.AlarmMonitorMonitorNum;
            OverviewMonitorNum = localConfig.OverviewMonitorNumber;
            IsAutoAcceptAlarmEnabled = localConfig.IsAutoAcceptAlarmEnabled;
            AutoAcceptAlarmPeriod = localConfig.AutoAcceptAlarmPeriod;
            ShowAlertsOnlyOnAlarmMonitor = localConfig.ShowAlertsOnlyOnAlarmMonitor;
            AlarmMonitorGridType = localConfig.AlarmMonitorGridType;
            IsEnabledAlarmMonitorChannelFullScreen = localConfig.IsEnabledAlarmMonitorChannelFullScreen;
            SelectChannelForCellMode = localConfig.SelectChannelForCellMode;
            ChannelDisplayMode = localConfig.ChannelDisplayMode;
            IsMaximumFpsActivated = localConfig.IsMaximumFpsActivated;
            // Renamed on the way: IsRenderAlarm becomes ShowAlarmButton, and
            // IsEnabledLocalChannelAlarm becomes ShowAlarmOnCameraButton.
            ShowAlarmButton = localConfig.IsRenderAlarm;
            ShowAlarmOnCameraButton = localConfig.IsEnabledLocalChannelAlarm;
            IsChannelDescriptionVisible = localConfig.IsChannelDescriptionVisible;
            IsGridDisabled = localConfig.IsGridDisabled;
            PreferableStreamType = localConfig.PreferableStreamType;
            // IsUseDXVA becomes UseDxva, and the nullable value is kept.
            UseDxva = localConfig.IsUseDXVA;
            CanChangeInClientVideoProportions = localConfig.IsCanChangeInCLientVideoProportions;
            IsProxyServers = localConfig.IsProxyServers;
            SoundConfig = localConfig.SoundConfig;
            UseVideoBuffering = localConfig.UseVideoBuffering;
            ShowVideoInfo = localConfig.IsShowVideoInfo;
            BlockBlinkWhenNewAlarm = localConfig.BlockBlinkWhenNewAlarm;
            IsAlarmOnPlanEnabled = localConfig.IsAlarmOnPlanEnabled;
            AcceptDoorphonesCalls = localConfig.AcceptDoorphonesCalls;
            NotifyMissedDoorphonesCalls = localConfig.NotifyMissedDoorphonesCalls;
            ChannelsConnectionPolicy = localConfig.ChannelsConnectionPolicy;
            MessengerIsEnabled = localConfig.MessengerIsEnabled;
            MessengerLogIsEnabled = localConfig.MessengerLogIsEnabled;
            MessengerTimeOut = localConfig.MessengerTimeOut;
            MessengerHistoryStorageTime = localConfig.MessengerHistoryStorageTime;
            MessengerHistoryStorageTimeIsEnabled = localConfig.MessengerHistoryStorageTimeIsEnabled;
            VideoViewerCaptionParameters = localConfig.VideoViewerCaptionParameters;
            ShowSelfDiagnosticsNotifications = localConfig.ShowSelfDiagnosticsNotifications;
            // Assigned after the messenger settings; the order doesn't matter, because each
            // assignment reads only localConfig.
            MaximumFps = localConfig.MaximumFps;
            // IsForbideOpenInBrowser in LocalConfig maps to ForbidOpenInBrowser.
            ForbidOpenInBrowser = localConfig.IsForbideOpenInBrowser;
            IsMonitoringAlarmCellEnabled = localConfig.IsMonitoringAlarmCellEnabled;
            IsVisualizeHighQuality = localConfig.IsVisualizeHighQuality;
            GuardScheduledChannelsCount = localConfig.GuardSheduledChannels.Count;
        }
    }
}
