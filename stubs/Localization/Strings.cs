// Stand-in for the outside localization library's generated string table, class Localization.Strings
// (one nested class per table, one property per string). Each property is a string the program asks for:
// it hands its key, the property's path under Strings (e.g. "Common.MsgNotConfigured"), to
// LocalizationManager, which gives the loaded text or, failing that, the key itself.
namespace Localization
{
    public static class Strings
    {
        public static class BrirarelSDK
        {
            public static string ZoneDefaultName => LocalizationManager.Instance.Translate("BrirarelSDK.ZoneDefaultName");
        }
        public static class ClientLib
        {
            public static string CloudConnectionError => LocalizationManager.Instance.Translate("ClientLib.CloudConnectionError");
            public static string PeerToPeerError => LocalizationManager.Instance.Translate("ClientLib.PeerToPeerError");
            public static string ServerConnectionError => LocalizationManager.Instance.Translate("ClientLib.ServerConnectionError");
            public static string UnknownErrorWhileReadingData => LocalizationManager.Instance.Translate("ClientLib.UnknownErrorWhileReadingData");
        }
        public static class Cloud
        {
            public static class RestRequestServer
            {
                public static class Config
                {
                    public static string SessionLimitExcess => LocalizationManager.Instance.Translate("Cloud.RestRequestServer.Config.SessionLimitExcess");
                    public static string SessionTimePeriodBan => LocalizationManager.Instance.Translate("Cloud.RestRequestServer.Config.SessionTimePeriodBan");
                }
                public static class REST
                {
                    public static string CommonRestError => LocalizationManager.Instance.Translate("Cloud.RestRequestServer.REST.CommonRestError");
                }
            }
        }
        public static class Common
        {
            public static string IpDevicePackVersion => LocalizationManager.Instance.Translate("Common.IpDevicePackVersion");
            public static string MsgAdAuthorizationFailed => LocalizationManager.Instance.Translate("Common.MsgAdAuthorizationFailed");
            public static string MsgArchiveFilesCorrupted => LocalizationManager.Instance.Translate("Common.MsgArchiveFilesCorrupted");
            public static string MsgConfigSyncProblemDetected => LocalizationManager.Instance.Translate("Common.MsgConfigSyncProblemDetected");
            public static string MsgHttpConnectionsDeny => LocalizationManager.Instance.Translate("Common.MsgHttpConnectionsDeny");
            public static string MsgIncorrectConfig => LocalizationManager.Instance.Translate("Common.MsgIncorrectConfig");
            public static string MsgIncorrectLicense => LocalizationManager.Instance.Translate("Common.MsgIncorrectLicense");
            public static string MsgNotAuthorizated => LocalizationManager.Instance.Translate("Common.MsgNotAuthorizated");
            public static string MsgNotConfigured => LocalizationManager.Instance.Translate("Common.MsgNotConfigured");
            public static string MsgPlansCorrupted => LocalizationManager.Instance.Translate("Common.MsgPlansCorrupted");
            public static string MsgPortAlreadyUsed => LocalizationManager.Instance.Translate("Common.MsgPortAlreadyUsed");
            public static string MsgServerUnavailable => LocalizationManager.Instance.Translate("Common.MsgServerUnavailable");
            public static string MsgWrongAuthentificate => LocalizationManager.Instance.Translate("Common.MsgWrongAuthentificate");
            public static class Action
            {
                public static string ChangeArchiveStreamAction => LocalizationManager.Instance.Translate("Common.Action.ChangeArchiveStreamAction");
                public static string ChangeStreamBackIntervalText => LocalizationManager.Instance.Translate("Common.Action.ChangeStreamBackIntervalText");
                public static string DisableArchiveRecordTempParameterLabel => LocalizationManager.Instance.Translate("Common.Action.DisableArchiveRecordTempParameterLabel");
                public static string EmailChannelInfo => LocalizationManager.Instance.Translate("Common.Action.EmailChannelInfo");
                public static string EmailToLabel => LocalizationManager.Instance.Translate("Common.Action.EmailToLabel");
                public static string RecTimeLabel => LocalizationManager.Instance.Translate("Common.Action.RecTimeLabel");
            }
            public static class Analysis
            {
                public static string CamPosBigRoomHorizontal => LocalizationManager.Instance.Translate("Common.Analysis.CamPosBigRoomHorizontal");
                public static string CamPosRoomVertical => LocalizationManager.Instance.Translate("Common.Analysis.CamPosRoomVertical");
                public static string CamPosSmallRoomHorizontal => LocalizationManager.Instance.Translate("Common.Analysis.CamPosSmallRoomHorizontal");
                public static string CamPosStreetHorizontal => LocalizationManager.Instance.Translate("Common.Analysis.CamPosStreetHorizontal");
                public static string CamPosStreetVertical => LocalizationManager.Instance.Translate("Common.Analysis.CamPosStreetVertical");
            }
            public static class Config
            {
                public static class CommonConfig
                {
                    public static string DefaultAdminsGroupName => LocalizationManager.Instance.Translate("Common.Config.CommonConfig.DefaultAdminsGroupName");
                    public static string DefaultName => LocalizationManager.Instance.Translate("Common.Config.CommonConfig.DefaultName");
                }
            }
            public static class JoystickDefinitions
            {
                public static string ArchiveNextFrameJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.ArchiveNextFrameJoystickAction");
                public static string ArchivePrevFrameJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.ArchivePrevFrameJoystickAction");
                public static string AutoFocusJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.AutoFocusJoystickAction");
                public static string ChangeChannelSelectionDownJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.ChangeChannelSelectionDownJoystickAction");
                public static string ChangeChannelSelectionLeftJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.ChangeChannelSelectionLeftJoystickAction");
                public static string ChangeChannelSelectionRightJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.ChangeChannelSelectionRightJoystickAction");
                public static string ChangeChannelSelectionUpJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.ChangeChannelSelectionUpJoystickAction");
                public static string FocusFarJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.FocusFarJoystickAction");
                public static string FocusNearJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.FocusNearJoystickAction");
                public static string FullscreenModeJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.FullscreenModeJoystickAction");
                public static string MoveDownJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.MoveDownJoystickAction");
                public static string MoveLeftJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.MoveLeftJoystickAction");
                public static string MoveRightJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.MoveRightJoystickAction");
                public static string MoveUpJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.MoveUpJoystickAction");
                public static string PlayArchiveBackwardJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.PlayArchiveBackwardJoystickAction");
                public static string PlayArchiveForwardJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.PlayArchiveForwardJoystickAction");
                public static string PresetJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.PresetJoystickAction");
                public static string SecMapSwitcherJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.SecMapSwitcherJoystickAction");
                public static string SetTourJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.SetTourJoystickAction");
                public static string SwitchChannelModeJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.SwitchChannelModeJoystickAction");
                public static string SwitchManualRecordJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.SwitchManualRecordJoystickAction");
                public static string SwitchModeJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.SwitchModeJoystickAction");
                public static string UserAlarmJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.UserAlarmJoystickAction");
                public static string ZoomInJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.ZoomInJoystickAction");
                public static string ZoomOutJoystickAction => LocalizationManager.Instance.Translate("Common.JoystickDefinitions.ZoomOutJoystickAction");
            }
            public static class SDK
            {
                public static string AlarmColumn => LocalizationManager.Instance.Translate("Common.SDK.AlarmColumn");
                public static string ChannelColumn => LocalizationManager.Instance.Translate("Common.SDK.ChannelColumn");
                public static string CommentColumn => LocalizationManager.Instance.Translate("Common.SDK.CommentColumn");
                public static string EventTimeColumn => LocalizationManager.Instance.Translate("Common.SDK.EventTimeColumn");
            }
        }
        public static class ConfigStorage
        {
            public static class Errors
            {
                public static string CommonConfigException => LocalizationManager.Instance.Translate("ConfigStorage.Errors.CommonConfigException");
                public static string ConfigurationSyncronizationError => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ConfigurationSyncronizationError");
                public static string ErrorChangeIp => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorChangeIp");
                public static string ErrorChangePort => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorChangePort");
                public static string ErrorCommonConfigInfoIsNull => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorCommonConfigInfoIsNull");
                public static string ErrorDemoChangedUsers => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorDemoChangedUsers");
                public static string ErrorForceCreateStorage => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorForceCreateStorage");
                public static string ErrorGetCommonConfigInfo => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorGetCommonConfigInfo");
                public static string ErrorGetConfig => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorGetConfig");
                public static string ErrorGetConnectionsInfo => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorGetConnectionsInfo");
                public static string ErrorGetNonExistedPlans => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorGetNonExistedPlans");
                public static string ErrorGetPlan => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorGetPlan");
                public static string ErrorGetStorageId => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorGetStorageId");
                public static string ErrorGetStorageStatus => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorGetStorageStatus");
                public static string ErrorGetStorageUrl => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorGetStorageUrl");
                public static string ErrorGetVideowallConfig => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorGetVideowallConfig");
                public static string ErrorMergeSystems => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorMergeSystems");
                public static string ErrorPlanIsNull => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorPlanIsNull");
                public static string ErrorRemoveServer => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorRemoveServer");
                public static string ErrorSavePlan => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorSavePlan");
                public static string ErrorSaveVideowallConfig => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorSaveVideowallConfig");
                public static string ErrorSetStorage => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorSetStorage");
                public static string ErrorStorageIdIsnull => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorStorageIdIsnull");
                public static string ErrorVideowallConfigIsNull => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorVideowallConfigIsNull");
                public static string ErrorWhileReceivingNetoworkAdapters => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ErrorWhileReceivingNetoworkAdapters");
                public static string GetConfigIsNull => LocalizationManager.Instance.Translate("ConfigStorage.Errors.GetConfigIsNull");
                public static string GetConnectionsInfoIsNull => LocalizationManager.Instance.Translate("ConfigStorage.Errors.GetConnectionsInfoIsNull");
                public static string GetNonExistedPlansIsNull => LocalizationManager.Instance.Translate("ConfigStorage.Errors.GetNonExistedPlansIsNull");
                public static string InsufficientRightsForAddingServer => LocalizationManager.Instance.Translate("ConfigStorage.Errors.InsufficientRightsForAddingServer");
                public static string SaveConfig => LocalizationManager.Instance.Translate("ConfigStorage.Errors.SaveConfig");
                public static string ServerRequestErrorException => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ServerRequestErrorException");
                public static string ServerSessionLimitExcessException => LocalizationManager.Instance.Translate("ConfigStorage.Errors.ServerSessionLimitExcessException");
                public static string StorageStatusIsNull => LocalizationManager.Instance.Translate("ConfigStorage.Errors.StorageStatusIsNull");
                public static string StorageUrlIsNull => LocalizationManager.Instance.Translate("ConfigStorage.Errors.StorageUrlIsNull");
                public static string UserBlocked => LocalizationManager.Instance.Translate("ConfigStorage.Errors.UserBlocked");
                public static string UserLimitExceeded => LocalizationManager.Instance.Translate("ConfigStorage.Errors.UserLimitExceeded");
            }
        }
        public static class Configurator
        {
            public static class ActiveDirectory
            {
                public static class SelectDomainUserWindow
                {
                    public static string FailedToLoadAdUsersServerUnavailable => LocalizationManager.Instance.Translate("Configurator.ActiveDirectory.SelectDomainUserWindow.FailedToLoadAdUsersServerUnavailable");
                    public static string FailedToLoadAdUsersUnknownError => LocalizationManager.Instance.Translate("Configurator.ActiveDirectory.SelectDomainUserWindow.FailedToLoadAdUsersUnknownError");
                    public static string FailedToLoadAdUsersWrongCredentials => LocalizationManager.Instance.Translate("Configurator.ActiveDirectory.SelectDomainUserWindow.FailedToLoadAdUsersWrongCredentials");
                }
            }
            public static class ChannelTab
            {
                public static string FaceDetector => LocalizationManager.Instance.Translate("Configurator.ChannelTab.FaceDetector");
                public static string InteractiveSearch => LocalizationManager.Instance.Translate("Configurator.ChannelTab.InteractiveSearch");
                public static string SoundDetector => LocalizationManager.Instance.Translate("Configurator.ChannelTab.SoundDetector");
            }
            public static class ConfigStorage
            {
                public static string CantFindServer => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.CantFindServer");
                public static string FailUnbind => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.FailUnbind");
                public static string IpDontMatch => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.IpDontMatch");
                public static string VersionsWrongConf => LocalizationManager.Instance.Translate("Configurator.ConfigStorage.VersionsWrongConf");
            }
            public static class ConfiguratorMain
            {
                public static string UserHasNoRights => LocalizationManager.Instance.Translate("Configurator.ConfiguratorMain.UserHasNoRights");
            }
            public static class GeneralEditor
            {
                public static string DifferentLanguagesServersError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.DifferentLanguagesServersError");
                public static string LicenceServerLimitsError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.LicenceServerLimitsError");
                public static string MaxAbandonedObjectChannels => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxAbandonedObjectChannels");
                public static string MaxAutoMarshal => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxAutoMarshal");
                public static string MaxCameraBuiltInAnalystChannelsLicenseError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxCameraBuiltInAnalystChannelsLicenseError");
                public static string MaxCamerasLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxCamerasLicenceError");
                public static string MaxCompleteFaceRecognitionChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxCompleteFaceRecognitionChannelsLicenceError");
                public static string MaxCrowdCountingChannels => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxCrowdCountingChannels");
                public static string MaxFaceDetectorChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxFaceDetectorChannelsLicenceError");
                public static string MaxFireAndSmoke => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxFireAndSmoke");
                public static string MaxFishEye => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxFishEye");
                public static string MaxHardHatDetectionChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxHardHatDetectionChannelsLicenceError");
                public static string MaxHeatMapChannels => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxHeatMapChannels");
                public static string MaxInteractiveSearchChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxInteractiveSearchChannelsLicenceError");
                public static string MaxLightFaceRecognitionChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxLightFaceRecognitionChannelsLicenceError");
                public static string MaxLoudSound => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxLoudSound");
                public static string MaxPTZChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxPTZChannelsLicenceError");
                public static string MaxPeopleCnt3DChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxPeopleCnt3DChannelsLicenceError");
                public static string MaxPeopleCntChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxPeopleCntChannelsLicenceError");
                public static string MaxPersonalControl => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxPersonalControl");
                public static string MaxPlateRecognitionChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxPlateRecognitionChannelsLicenceError");
                public static string MaxPosTerminalChannelsLicenseError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxPosTerminalChannelsLicenseError");
                public static string MaxQueueCounterChannels => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxQueueCounterChannels");
                public static string MaxReservedChannels => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxReservedChannels");
                public static string MaxShelfFullnessChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxShelfFullnessChannelsLicenceError");
                public static string MaxSoundChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxSoundChannelsLicenceError");
                public static string MaxTrackingChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxTrackingChannelsLicenceError");
                public static string MaxVisitorStatisticsFaceRecognitionChannelsLicenceError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.MaxVisitorStatisticsFaceRecognitionChannelsLicenceError");
                public static string RegistratorChannelsError => LocalizationManager.Instance.Translate("Configurator.GeneralEditor.RegistratorChannelsError");
            }
            public static class LicParamsViewer
            {
                public static string LicenceTimeNotLimited => LocalizationManager.Instance.Translate("Configurator.LicParamsViewer.LicenceTimeNotLimited");
            }
            public static class LiveLogVisualizer
            {
                public static string AlternativeStream => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.AlternativeStream");
                public static string Connected => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.Connected");
                public static string ConnectionAborted => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.ConnectionAborted");
                public static string ConnectionAttempt => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.ConnectionAttempt");
                public static string ConnectionError => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.ConnectionError");
                public static string ConnectionLost => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.ConnectionLost");
                public static string Disconnecting => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.Disconnecting");
                public static string IOType => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.IOType");
                public static string MainStream => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.MainStream");
                public static string MotionDetectionType => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.MotionDetectionType");
                public static string NextConnectionAttempt => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.NextConnectionAttempt");
                public static string OutputSoundType => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.OutputSoundType");
                public static string ReceivingError => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.ReceivingError");
                public static string SecondAlternativeStream => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.SecondAlternativeStream");
                public static string SoundType => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.SoundType");
                public static string ThirdAlternativeStream => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.ThirdAlternativeStream");
                public static string UnauthorizedError => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.UnauthorizedError");
                public static string VideoType => LocalizationManager.Instance.Translate("Configurator.LiveLogVisualizer.VideoType");
            }
            public static class PermissionsEditor
            {
                public static string AdminsGroupName => LocalizationManager.Instance.Translate("Configurator.PermissionsEditor.AdminsGroupName");
            }
        }
        public static class GUI
        {
            public static class ArchiveMarkEditor
            {
                public static string AlarmCategory => LocalizationManager.Instance.Translate("GUI.ArchiveMarkEditor.AlarmCategory");
                public static string WithoutCategory => LocalizationManager.Instance.Translate("GUI.ArchiveMarkEditor.WithoutCategory");
            }
            public static class AutoUpdate
            {
                public static string ConfIncorrectProtocolVersion => LocalizationManager.Instance.Translate("GUI.AutoUpdate.ConfIncorrectProtocolVersion");
                public static string DifferentTypesWarningConf => LocalizationManager.Instance.Translate("GUI.AutoUpdate.DifferentTypesWarningConf");
                public static string ProgramInfo => LocalizationManager.Instance.Translate("GUI.AutoUpdate.ProgramInfo");
                public static string ServerDisconnected => LocalizationManager.Instance.Translate("GUI.AutoUpdate.ServerDisconnected");
            }
            public static class PasswordEditor
            {
                public static string NotSupported => LocalizationManager.Instance.Translate("GUI.PasswordEditor.NotSupported");
            }
            public static class SoundDetector
            {
                public static string LoudSoundEventComment => LocalizationManager.Instance.Translate("GUI.SoundDetector.LoudSoundEventComment");
            }
            public static class Tracker
            {
                public static class ZeroTimeSetterPCControl
                {
                    public static string ResetPeriod12Hour => LocalizationManager.Instance.Translate("GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriod12Hour");
                    public static string ResetPeriod1Day => LocalizationManager.Instance.Translate("GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriod1Day");
                    public static string ResetPeriod7Day => LocalizationManager.Instance.Translate("GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriod7Day");
                    public static string ResetPeriodNoReset => LocalizationManager.Instance.Translate("GUI.Tracker.ZeroTimeSetterPCControl.ResetPeriodNoReset");
                }
            }
        }
        public static class GardalorServer
        {
            public static string ArchiveErrorInAllDrivesCorrupted => LocalizationManager.Instance.Translate("GardalorServer.ArchiveErrorInAllDrivesCorrupted");
            public static string ArchiveErrorInDbSaving => LocalizationManager.Instance.Translate("GardalorServer.ArchiveErrorInDbSaving");
            public static string ArchiveErrorInFramesSaving => LocalizationManager.Instance.Translate("GardalorServer.ArchiveErrorInFramesSaving");
            public static string IncorrectConfigArchiveDriveConfFilesBlockedOrCorrupted => LocalizationManager.Instance.Translate("GardalorServer.IncorrectConfigArchiveDriveConfFilesBlockedOrCorrupted");
            public static string IncorrectConfigArchiveDriveConfFilesNotExists => LocalizationManager.Instance.Translate("GardalorServer.IncorrectConfigArchiveDriveConfFilesNotExists");
            public static string IncorrectConfigArchiveDriveConfFilesNotMatch => LocalizationManager.Instance.Translate("GardalorServer.IncorrectConfigArchiveDriveConfFilesNotMatch");
            public static string IncorrectConfigArchiveDriveDublicate => LocalizationManager.Instance.Translate("GardalorServer.IncorrectConfigArchiveDriveDublicate");
            public static string IncorrectConfigArchiveDriveNameDublicate => LocalizationManager.Instance.Translate("GardalorServer.IncorrectConfigArchiveDriveNameDublicate");
            public static string IncorrectConfigArchiveDriveNotExists => LocalizationManager.Instance.Translate("GardalorServer.IncorrectConfigArchiveDriveNotExists");
        }
        public static class GardalorServerG
        {
            public static class StatusWindow
            {
                public static string ArchiveCorrupted => LocalizationManager.Instance.Translate("GardalorServerG.StatusWindow.ArchiveCorrupted");
                public static string ArchiveRecordingDriveTypes => LocalizationManager.Instance.Translate("GardalorServerG.StatusWindow.ArchiveRecordingDriveTypes");
                public static string DuplicateDrives => LocalizationManager.Instance.Translate("GardalorServerG.StatusWindow.DuplicateDrives");
                public static string MainDrives => LocalizationManager.Instance.Translate("GardalorServerG.StatusWindow.MainDrives");
                public static string ReservedDrives => LocalizationManager.Instance.Translate("GardalorServerG.StatusWindow.ReservedDrives");
            }
        }
        public static class GardalorStatusInfo
        {
            public static class MainWindow
            {
                public static string ArchiveDepth => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ArchiveDepth");
                public static string ArchiveSize => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ArchiveSize");
                public static string ArchiveWriteSpeed => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ArchiveWriteSpeed");
                public static string ConfigurationName => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ConfigurationName");
                public static string ConstantReplicationEnabled => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ConstantReplicationEnabled");
                public static string LastTimeConfigurationApplied => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.LastTimeConfigurationApplied");
                public static string LicenseNotInstalled => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.LicenseNotInstalled");
                public static string ReplicationServer => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ReplicationServer");
                public static string ReservedModeActivated => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ReservedModeActivated");
                public static string ServerActive => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ServerActive");
                public static string ServerBlocked => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ServerBlocked");
                public static string ServerInitTime => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ServerInitTime");
                public static string ServerIsStopped => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ServerIsStopped");
                public static string ServerPort => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ServerPort");
                public static string ServerVersion => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.ServerVersion");
                public static string SmartStatusLabelFail => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.SmartStatusLabelFail");
                public static string SmartStatusLabelOneDiskGood => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.SmartStatusLabelOneDiskGood");
                public static string SmartStatusLabelSomeDisksGood => LocalizationManager.Instance.Translate("GardalorStatusInfo.MainWindow.SmartStatusLabelSomeDisksGood");
            }
        }
        public static class Plugins
        {
            public static class AbandonedObjectDetector
            {
                public static string ZoneDefaultName => LocalizationManager.Instance.Translate("Plugins.AbandonedObjectDetector.ZoneDefaultName");
            }
            public static class ActivityMonitoring
            {
                public static string ActiveZoneEventComment => LocalizationManager.Instance.Translate("Plugins.ActivityMonitoring.ActiveZoneEventComment");
                public static string InactiveZoneEventComment => LocalizationManager.Instance.Translate("Plugins.ActivityMonitoring.InactiveZoneEventComment");
            }
            public static class CrowdCounter
            {
                public static string CrowdCountAlertEventNameComment => LocalizationManager.Instance.Translate("Plugins.CrowdCounter.CrowdCountAlertEventNameComment");
                public static string DefaultZoneName => LocalizationManager.Instance.Translate("Plugins.CrowdCounter.DefaultZoneName");
            }
            public static class FaceRecognitionComplete
            {
                public static string PluginName => LocalizationManager.Instance.Translate("Plugins.FaceRecognitionComplete.PluginName");
            }
            public static class QueueCounter
            {
                public static string QueueCountAlertEventNameComment => LocalizationManager.Instance.Translate("Plugins.QueueCounter.QueueCountAlertEventNameComment");
            }
            public static class Tampering
            {
                public static string TamperingDetectedEventComment => LocalizationManager.Instance.Translate("Plugins.Tampering.TamperingDetectedEventComment");
            }
        }
        public static class ServerLib
        {
            public static string UnknowClosingRequest => LocalizationManager.Instance.Translate("ServerLib.UnknowClosingRequest");
            public static class ServerWorker
            {
                public static string ConfiguratorWrongVersion => LocalizationManager.Instance.Translate("ServerLib.ServerWorker.ConfiguratorWrongVersion");
                public static string NewWebClientLink => LocalizationManager.Instance.Translate("ServerLib.ServerWorker.NewWebClientLink");
                public static string WebClientLink => LocalizationManager.Instance.Translate("ServerLib.ServerWorker.WebClientLink");
                public static string WrongType => LocalizationManager.Instance.Translate("ServerLib.ServerWorker.WrongType");
            }
        }
        public static class UnifiedLog
        {
            public static string ExternalEventInitiatorName => LocalizationManager.Instance.Translate("UnifiedLog.ExternalEventInitiatorName");
            public static string ScenaryEventInitiatorName => LocalizationManager.Instance.Translate("UnifiedLog.ScenaryEventInitiatorName");
            public static string SchedulerEventInitiatorName => LocalizationManager.Instance.Translate("UnifiedLog.SchedulerEventInitiatorName");
            public static string SystemEventInitiatorName => LocalizationManager.Instance.Translate("UnifiedLog.SystemEventInitiatorName");
            public static string UnfindedZoneName => LocalizationManager.Instance.Translate("UnifiedLog.UnfindedZoneName");
            public static string UserEventInitiatorName => LocalizationManager.Instance.Translate("UnifiedLog.UserEventInitiatorName");
            public static class EventDescriptions
            {
                public static string ArchiveSubSystemDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.ArchiveSubSystemDescription");
                public static string AuthorizationDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.AuthorizationDescription");
                public static string AutomaticDisableRecordTaskName => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.AutomaticDisableRecordTaskName");
                public static string ChangeUserPasswordFromClient => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.ChangeUserPasswordFromClient");
                public static string CloseClientDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.CloseClientDescription");
                public static string CoreSubSystemDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.CoreSubSystemDescription");
                public static string DeviceDoorphoneCallDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.DeviceDoorphoneCallDescription");
                public static string DeviceEstablishedDataConnectionDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.DeviceEstablishedDataConnectionDescription");
                public static string DeviceNoDataConnectionDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.DeviceNoDataConnectionDescription");
                public static string DisableRecordDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.DisableRecordDescription");
                public static string EnableRecordDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EnableRecordDescription");
                public static string EnableRecordHoursDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EnableRecordHoursDescription");
                public static string EnableRecordMinutesDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EnableRecordMinutesDescription");
                public static string EnableRecordSecondsDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EnableRecordSecondsDescription");
                public static string EnterExpertModeDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EnterExpertModeDescription");
                public static string EnterMultipictureModeDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EnterMultipictureModeDescription");
                public static string EnterPlanWindowDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EnterPlanWindowDescription");
                public static string EnterRealtimeDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EnterRealtimeDescription");
                public static string EnterUnifiedLogDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EnterUnifiedLogDescription");
                public static string EnterVideowallConfigureDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EnterVideowallConfigureDescription");
                public static string EnterVideowallControlDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EnterVideowallControlDescription");
                public static string EpisodeCreated => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EpisodeCreated");
                public static string EpisodeSaved => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.EpisodeSaved");
                public static string ExternalAlarmEndDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.ExternalAlarmEndDescription");
                public static string ExternalAlarmStartDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.ExternalAlarmStartDescription");
                public static string GoHomePtzDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.GoHomePtzDescription");
                public static string HttpRequestDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.HttpRequestDescription");
                public static string InteractiveSearchDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.InteractiveSearchDescription");
                public static string LeaveVideowallConfigureDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.LeaveVideowallConfigureDescription");
                public static string LeaveVideowallControlDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.LeaveVideowallControlDescription");
                public static string ReLoginDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.ReLoginDescription");
                public static string RunExternalApplicationDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.RunExternalApplicationDescription");
                public static string RunWasherDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.RunWasherDescription");
                public static string SaveFrameDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.SaveFrameDescription");
                public static string SendEmailEventDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.SendEmailEventDescription");
                public static string SendSmsDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.SendSmsDescription");
                public static string ServerStartedDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.ServerStartedDescription");
                public static string ServerStoppingDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.ServerStoppingDescription");
                public static string SetAutoFocusDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.SetAutoFocusDescription");
                public static string SetCameraOutputDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.SetCameraOutputDescription");
                public static string SetCameraPresetInternalDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.SetCameraPresetInternalDescription");
                public static string SslCertificateWasResetDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.SslCertificateWasResetDescription");
                public static string UserAlarmDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.UserAlarmDescription");
                public static string WatchdogNotRespondEventDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.WatchdogNotRespondEventDescription");
                public static string WatchdogResetInvokedEventDescription => LocalizationManager.Instance.Translate("UnifiedLog.EventDescriptions.WatchdogResetInvokedEventDescription");
            }
            public static class EventNames
            {
                public static string DisableRecordEventName => LocalizationManager.Instance.Translate("UnifiedLog.EventNames.DisableRecordEventName");
                public static string GoHomePtzEventName => LocalizationManager.Instance.Translate("UnifiedLog.EventNames.GoHomePtzEventName");
            }
            public static class GroupingEvents
            {
                public static string ArchiveEventTreePath => LocalizationManager.Instance.Translate("UnifiedLog.GroupingEvents.ArchiveEventTreePath");
                public static string ControlEventTreePath => LocalizationManager.Instance.Translate("UnifiedLog.GroupingEvents.ControlEventTreePath");
                public static string DeviceEventTreePath => LocalizationManager.Instance.Translate("UnifiedLog.GroupingEvents.DeviceEventTreePath");
                public static string ServerEventTreePath => LocalizationManager.Instance.Translate("UnifiedLog.GroupingEvents.ServerEventTreePath");
            }
        }
    }
}
