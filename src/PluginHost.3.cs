/*
 * Collects plugin registrations into in-memory tables keyed mostly by GUID, then builds instances
 * from those tables on request. Each Register method inspects a type or registration record
 * through reflection and attributes, checks it, and adds it to the matching dictionary or list.
 * Most failed checks log and return, but an unserializable panoramic mode throws. Factory methods
 * such as ConstructCameraService, CreateMotionDetector and CreateInputControllerServices read only
 * what registration stored. Call order matters: RegisterDevType must come before
 * RegisterMediaStreamInfo for the same device type, and the constructor registers the built-in
 * events, initiators and actions before any plugin can.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Action_;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Watchdog;
using Gardalor.Config;
using Gardalor.InputControllers;
using Gardalor.InputControllers.Actions;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.RealTimeFrameProviding;
using Localization;

/// <summary>
/// Every table is a public mutable field, so other code can read it directly once registration has
/// filled it.
/// </summary>
public class PluginHost : IService, IPluginHost
{
    /// <summary>
    /// Set by RegisterMotionDetector for MotionDetectorBase subclasses; CreateMotionDetector falls
    /// back to it only while MotionDetectorType is null.
    /// </summary>
    public Type LegacyMotionDetectorType;

    /// <summary>
    /// Set for MotionDetector subclasses. A later registration replaces an earlier one.
    /// </summary>
    public Type MotionDetectorType;

    /// <summary>
    /// This field and the next two each hold only the most recently accepted type of their kind.
    /// Each stays null until a matching Register call succeeds, and until then its Create method
    /// returns null.
    /// </summary>
    public Type IndexatorType;

    public Type IndexType;

    public Type TrackerType;

    /// <summary>
    /// Created once in the constructor and handed out unchanged by HostFactory and
    /// CreatePluginHostFabric.
    /// </summary>
    private readonly PluginHostFactory _pluginHostFactory;

    private readonly IMcLogger _eventRegistrationLogger =
        LogHost.GetLogger2("EventRegistration");

    /// <summary>
    /// Maps a device type GUID to the alternative GUIDs listed by its first accepted registration.
    /// </summary>
    public readonly Dictionary<Guid, Guid[]> AlternativeDeviceGuids =
        new Dictionary<Guid, Guid[]>();

    /// <summary>
    /// ConstructCameraService indexes this directly. It relies on RegisterDevType adding the same
    /// key here and in RtfrReferences in one call.
    /// </summary>
    public Dictionary<Guid, DevType_RegInfo> DevTypeRegistrations =
        new Dictionary<Guid, DevType_RegInfo>();

    /// <summary>
    /// For each device type, the media stream registration per stream format. RegisterDevType
    /// creates the empty inner dictionary and RegisterMediaStreamInfo fills it.
    /// </summary>
    public Dictionary<Guid, Dictionary<VideoStreamFormats, MediaStream_RegInfo>> RtfrReferences =
        new Dictionary<Guid, Dictionary<VideoStreamFormats, MediaStream_RegInfo>>();

    /// <summary>
    /// Brand name to device type GUIDs, in registration order. A GUID is appended only when its
    /// RtfrReferences entry is first created, so it appears at most once.
    /// </summary>
    public Dictionary<string, List<Guid>> DevicesByBrand =
        new Dictionary<string, List<Guid>>();

    public Dictionary<Guid, string> DeviceModelNames =
        new Dictionary<Guid, string>();

    /// <summary>
    /// Only device types that registered a non-empty resolution list get an entry.
    /// </summary>
    public Dictionary<Guid, List<Gardalor.IpDevices.Util.Resolution>> DeviceResolutions =
        new Dictionary<Guid, List<Gardalor.IpDevices.Util.Resolution>>();

    /// <summary>
    /// Keyed by the device type GUID and by each of its alternative GUIDs; all of these keys share
    /// the same array.
    /// </summary>
    public Dictionary<Guid, PanoramicMode[]> PanoramicModes =
        new Dictionary<Guid, PanoramicMode[]>();

    /// <summary>
    /// The analyst, analyst client and event processor tables are keyed by Type.GUID. Each holds
    /// the display metadata built from the type's attributes.
    /// </summary>
    public Dictionary<Guid, FieldBinding> VideoAnalystInfos =
        new Dictionary<Guid, FieldBinding>();

    public Dictionary<Guid, FieldBinding> VideoAnalystClientInfos =
        new Dictionary<Guid, FieldBinding>();

    public Dictionary<Guid, FieldBinding> EventProcessorInfos =
        new Dictionary<Guid, FieldBinding>();

    /// <summary>
    /// Keyed by the event's Type.GUID. Each description holds eight fixed columns followed by the
    /// event's own saveable fields.
    /// </summary>
    public Dictionary<Guid, EventDescription> EventDescriptions =
        new Dictionary<Guid, EventDescription>();

    public Dictionary<Guid, EventInitiatorDescription> EventInitiatorDescriptions =
        new Dictionary<Guid, EventInitiatorDescription>();

    /// <summary>
    /// One type per initiator kind. RegisterEventInitiator writes here before validating, so the
    /// last call wins even if its registration is then rejected.
    /// </summary>
    public Dictionary<EventInitiatorTypes, Type> EventInitiatorTypesMap =
        new Dictionary<EventInitiatorTypes, Type>();

    /// <summary>
    /// Actions are split by ActionTargetHost: client-targeted ones go to ClientActionTypes and
    /// every other action comes here. Both tables are keyed by the GUID parsed from GuidAttribute.
    /// </summary>
    public Dictionary<Guid, ActionDescription> ServerActionTypes =
        new Dictionary<Guid, ActionDescription>();

    public Dictionary<Guid, ActionDescription> ClientActionTypes =
        new Dictionary<Guid, ActionDescription>();


    /// <summary>
    /// Filled once in the constructor with every concrete ActionTypeBase subclass, ordered by
    /// ActionGUIPriority.Priority.
    /// </summary>
    public List<Type> SortedActionTypes = new List<Type>();

    /// <summary>
    /// Keyed by required plugin GUID rather than by provider type; RegisterSearchProvider explains
    /// how entries are added.
    /// </summary>
    public readonly
        Dictionary<Guid, FieldBinding>
        SearchProviderInfos
            = new Dictionary<Guid, FieldBinding>();

    /// <summary>
    /// Keyed by provider Type.GUID; the first provider registered for a GUID is kept.
    /// </summary>
    public readonly
        Dictionary<Guid, FieldBinding>
        CameraFovProviderInfos
            = new Dictionary<Guid, FieldBinding>();

    public Dictionary<Guid, MenuItemInfo> MenuItemInfos =
        new Dictionary<Guid, MenuItemInfo>();

    /// <summary>
    /// Types that the CreateInputControllerService methods instantiate. Each carries a
    /// GuidAttribute, which is checked at registration.
    /// </summary>
    private readonly List<Type> _inputControllerServiceTypes = new List<Type>();

    /// <summary>
    /// RegisterRTVisualizer appends on every call, so duplicates are kept.
    /// </summary>
    public List<VisualiserInfo> RtVisualizers =
        new List<VisualiserInfo>();

    /// <summary>
    /// One shared adapter, returned by every GetLocalizationManager call.
    /// </summary>
    private readonly LocalizationManagerAdapter _localizationManager =
        new LocalizationManagerAdapter();

    /// <summary>
    /// Registers the built-in events, initiators and actions, then builds SortedActionTypes.
    /// RegisterEvent drops any later event whose GUID is already present, so these built-ins take
    /// precedence over plugin events registered afterwards with the same GUID.
    /// </summary>
    public PluginHost(ILicenseFeatureFlags licenseFlags)
    {
        _pluginHostFactory = new PluginHostFactory();
        RegisterEvent(typeof(CmnConfigChangedEvent));
        RegisterEvent(typeof(ChannelsAndCredentialsChangedEvent));
        RegisterEvent(typeof(ChannelsDeletedOrAddedEvent));
        RegisterEvent(typeof(UnifiedExternalCommandEvent));
        RegisterEvent(typeof(ServerUcmMessageEvent));
        RegisterEvent(typeof(ServerFcmMessageEvent));
        RegisterEvent(typeof(MotionDetectionEvent));
        RegisterEvent(typeof(SoundDetectorAlertEvent));
        RegisterEvent(typeof(DeviceNoDataConnectionEvent));
        RegisterEvent(typeof(DeviceEstablishedDataConnectionEvent));
        RegisterEvent(typeof(FacesDetectedResultsEvent));
        RegisterEvent(typeof(DeviceInputSignalLevelChangedEvent));
        RegisterEvent(typeof(DeviceContiniousNoConnectionEvent));
        RegisterEvent(typeof(UnifiedLogEvent));
        RegisterEvent(typeof(DeviceAnalogCameraDisconnectingEvent));
        RegisterEvent(typeof(DeviceAnalogCameraEstablishedEvent));
        RegisterEventInitiator(typeof(ExternalEventInitiator),
            EventInitiatorTypes.ExternalEvent);
        RegisterEventInitiator(typeof(ScenarioEventInitiator),
            EventInitiatorTypes.Scenario);
        RegisterEventInitiator(typeof(SchedulerEventInitiator),
            EventInitiatorTypes.Scheduler);
        RegisterEventInitiator(typeof(SystemEventInitiator),
            EventInitiatorTypes.System);
        RegisterEventInitiator(typeof(UserInitiator),
            EventInitiatorTypes.User);
        RegisterEvent(
            typeof(DetectedProblemsWithFunctioningHddsEvent));
        RegisterEvent(typeof(ArchiveMarkEvent));
        RegisterEvent(typeof(ArchiveExportEvent));
        RegisterEvent(typeof(ArchiveWriteSpeedEvent));
        RegisterEvent(typeof(EnterExpertModeEvent));
        RegisterEvent(typeof(EnterMultipictureModeEvent));
        RegisterEvent(typeof(InteractiveSearchEvent));
        RegisterEvent(typeof(ServerStartedEvent));
        RegisterEvent(typeof(ServerStoppingEvent));
        RegisterEvent(typeof(ServerConfigApplyEvent));
        RegisterEvent(typeof(CommonConfigApplyEvent));
        RegisterEvent(typeof(UserGroupChangedRightsEvent));
        RegisterEvent(typeof(AuthorizationEvent));
        RegisterEvent(typeof(EnterClientGridEvent));
        RegisterEvent(typeof(EnterClientMapEvent));
        RegisterEvent(typeof(EnterRealtimeEvent));
        RegisterEvent(typeof(EnterArchiveEvent));
        RegisterEvent(typeof(EnterPlanWindowEvent));
        RegisterEvent(typeof(EnterUnifiedLogEvent));

        // The four videowall events are registered only when the licence leaves senior admin
        // enabled. Otherwise they have no EventDescriptions entry at all.
        if (!licenseFlags.IsSeniorAdminDisabled)
        {
            RegisterEvent(typeof(EnterVideowallConfigureEvent));
            RegisterEvent(typeof(LeaveVideowallConfigureEvent));
            RegisterEvent(typeof(EnterVideowallControlEvent));
            RegisterEvent(typeof(LeaveVideowallControlEvent));
        }

        RegisterEvent(typeof(OldArchiveLinksEvent));
        RegisterEvent(typeof(OldArchiveFragmentsEvent));
        RegisterEvent(typeof(MotionObjectEvent));
        RegisterEvent(typeof(MotionObjectIndexesEvent));
        RegisterEvent(typeof(FaceDetectedEvent));
        RegisterEvent(typeof(UserAlarmEvent));
        RegisterEvent(typeof(ExternalAlarmStartEvent));
        RegisterEvent(typeof(ExternalAlarmEndEvent));
        RegisterEvent(typeof(ShowInAlarmMonitorEvent));
        RegisterEvent(typeof(DeviceDoorphoneCallEvent));
        RegisterEvent(typeof(ExternalEvent));
        RegisterEvent(typeof(OtherChannelAlarmEvent));
        RegisterEvent(typeof(EnableRecordEvent));
        RegisterEvent(typeof(DisableRecordEvent));
        RegisterEvent(typeof(SetCameraPresetInternalEvent));
        RegisterEvent(typeof(SendSmsEvent));
        RegisterEvent(typeof(SendEmailEvent));
        RegisterEvent(typeof(SetCameraOutputEvent));
        RegisterEvent(typeof(RunExternalApplicationEvent));
        RegisterEvent(typeof(SaveFrameEvent));
        RegisterEvent(typeof(SetAutoFocusEvent));
        RegisterEvent(typeof(RunWasherEvent));
        RegisterEvent(typeof(GoHomePtzEvent));
        RegisterEvent(typeof(AcceptedAlarmEvent));
        RegisterEvent(typeof(CloseClientEvent));
        RegisterEvent(typeof(ChangeUserPasswordFromClientEvent));
        RegisterEvent(typeof(LostAlarmEvent));
        RegisterEvent(typeof(NewAlarmEvent));
        RegisterEvent(typeof(ReLoginEvent));
        RegisterEvent(typeof(MotionObjectClustersEvent));
        RegisterEvent(typeof(KeepAliveEvent));
        RegisterEvent(typeof(MotionStartEvent));
        RegisterEvent(typeof(MotionEndEvent));
        RegisterAction(typeof(EnableRecAction));
        RegisterAction(typeof(DisableRecAction));
        RegisterAction(typeof(SetCameraPresetInternalAction));
        RegisterAction(typeof(SendSMSAction));
        RegisterAction(typeof(SendEmailAction));
        RegisterAction(typeof(MailSendScheduledReportAction));
        RegisterAction(typeof(SetCameraOutputAction));
        RegisterAction(typeof(RunExternalApplicationAction));
        RegisterAction(typeof(GenerateAlarmAction));
        RegisterAction(typeof(SaveFrameAction));
        RegisterAction(typeof(PauseAction));
        RegisterAction(typeof(SetAutoFocusAction));
        RegisterAction(typeof(RunWasherAction));
        RegisterAction(typeof(DisableLimitArchiveRecordRateAction));
        RegisterAction(typeof(ChangeArchiveStreamToMainAction));
        RegisterAction(typeof(MobilePushServiceAction));
        RegisterAction(typeof(SendToMessengerAction));
        RegisterEvent(typeof(WatchdogNotRespondEvent));
        RegisterEvent(typeof(WatchdogResetInvokedEvent));
        RegisterAction(typeof(AddToEventsLogAction));
        // Scans the assembly that defines ActionTypeBase for exported, non-abstract subclasses.
        // First throws InvalidOperationException if any such type lacks ActionGUIPriority, and
        // that aborts construction. OrderBy is stable, so types with equal priority keep their
        // relative order from GetExportedTypes.
        foreach (Type t in Assembly.GetAssembly(
                typeof(ActionTypeBase)).GetExportedTypes()
            .Where(x => !x.IsAbstract && x.IsSubclassOf(
                typeof(ActionTypeBase)))
            .OrderBy(x => ((ActionGUIPriority)x.GetCustomAttributes(true)
                .First(y => y is ActionGUIPriority)).Priority))
            SortedActionTypes.Add(t);
    }

    /// <summary>
    /// True until a MotionDetector subclass is registered; registering only a legacy detector
    /// leaves it true.
    /// </summary>
    public bool MotionDetectorTypeMissing => MotionDetectorType == null;
    /// <summary>
    /// Returns a new converter on each call.
    /// </summary>
    public IJsonConverter GetJsonConverter()
    {
        return new JsonConverter();
    }

    /// <summary>
    /// Each call creates a new manager with the fixed name shown. GetLogManager does the same with
    /// its own name.
    /// </summary>
    public IMcLogMgr GetCamerasLogManager()
    {
        return new McLogManager("DevCon");
    }

    public ILocalizationManager GetLocalizationManager()
    {
        return _localizationManager;
    }

    internal PluginHostFactory HostFactory => _pluginHostFactory;

    public IPluginHostFactory CreatePluginHostFabric()
    {
        return HostFactory;
    }

    public IMcLogMgr GetLogManager()
    {
        return new McLogManager("Plugin");
    }

    /// <summary>
    /// Accepts a device type only if its GUID is listed in the CamToExclude file beside the
    /// executable, or if its brand name is CALLEVEL; any other input returns with nothing recorded.
    /// Every table below is add-if-absent, so re-registering a GUID keeps the first values. The
    /// panoramic mode check still runs on a re-registration and can throw.
    /// </summary>
    public void RegisterDevType(DevType_RegInfo regInfo)
    {
        var isIncluded = false;
        // Each line must parse as a GUID. A missing file, a read error, or an unparsable line
        // reached before a match throws; the exception is swallowed and isIncluded stays false.
        // Example: lines A then B with regInfo GUID B gives true, but a blank first line throws in
        // Guid.Parse and B is never reached.
        try
        {
            isIncluded = File.ReadAllLines(Path.Combine(
                    AppEnvironment.ExecutableDirectory,
                    "CamToExclude"))
                .Any(x => regInfo.DeviceTypeGuid == Guid.Parse(x));
        }
        catch { }

        if (!isIncluded && regInfo.DevTypeBrandName != "CALLEVEL")
        {
            return;
        }

        if (!DevTypeRegistrations.ContainsKey(regInfo.DeviceTypeGuid))
        {
            DevTypeRegistrations.Add(regInfo.DeviceTypeGuid, regInfo);
        }

        if (regInfo.DeviceAlternativeGuids != null)
        {
            if (!AlternativeDeviceGuids.ContainsKey(regInfo.DeviceTypeGuid))
            {
                AlternativeDeviceGuids.Add(regInfo.DeviceTypeGuid,
                    regInfo.DeviceAlternativeGuids);
            }
        }

        // Each mode's runtime type must carry SerializableAttribute. One failing mode throws and
        // aborts the rest of the registration, while the entries already added above remain.
        if (regInfo.PanoramicModes != null)
        {
            foreach (var m in regInfo.PanoramicModes)
            {
                if (!m.GetType().GetCustomAttributes(true).Any(x => x is SerializableAttribute))
                {
                    throw new Exception(
                        "Нельзя зарегистрировать панорамный режим без атрибута SerializableAttribute");
                }
            }

            if (!PanoramicModes.ContainsKey(regInfo.DeviceTypeGuid))
            {
                PanoramicModes.Add(regInfo.DeviceTypeGuid, regInfo.PanoramicModes);
            }

            // The alternative GUIDs share the same array, so a lookup by any of them finds the
            // same modes. An alternative GUID that is already present keeps its earlier modes.
            if (regInfo.DeviceAlternativeGuids != null)
            {
                foreach (var altGuid in regInfo.DeviceAlternativeGuids)
                {
                    if (!PanoramicModes.ContainsKey(altGuid))
                    {
                        PanoramicModes.Add(altGuid, regInfo.PanoramicModes);
                    }
                }
            }
        }

        // The brand, model and resolution tables are updated only when the RtfrReferences entry is
        // new, which is what keeps DevicesByBrand free of duplicates.
        if (!RtfrReferences.ContainsKey(regInfo.DeviceTypeGuid))
        {
            RtfrReferences.Add(regInfo.DeviceTypeGuid,
                new Dictionary<VideoStreamFormats, MediaStream_RegInfo>());
            List<Guid> devTypeList;
            if (!DevicesByBrand.ContainsKey(regInfo.DevTypeBrandName))
            {
                devTypeList = new List<Guid>();
                DevicesByBrand.Add(regInfo.DevTypeBrandName, devTypeList);
            }
            else
            {
                devTypeList = DevicesByBrand[regInfo.DevTypeBrandName];
            }

            devTypeList.Add(regInfo.DeviceTypeGuid);
            DeviceModelNames.Add(regInfo.DeviceTypeGuid, regInfo.DevTypeModelName);
            if (regInfo.AvailableResolutions != null && regInfo.AvailableResolutions.Count > 0)
            {
                DeviceResolutions.Add(regInfo.DeviceTypeGuid, regInfo.AvailableResolutions);
            }
        }
    }



    /// <summary>
    /// Depends on RegisterDevType having created the RtfrReferences entry first. A stream for an
    /// unknown device type is ignored without logging. A second stream with the same format for one
    /// device type is logged and the first is kept.
    /// </summary>
    public void RegisterMediaStreamInfo(MediaStream_RegInfo regInfo)
    {
        if (RtfrReferences.ContainsKey(regInfo.DeviceTypeGuid))
        {
            if (!RtfrReferences[regInfo.DeviceTypeGuid].ContainsKey(regInfo.StreamFormat))
            {
                RtfrReferences[regInfo.DeviceTypeGuid].Add(regInfo.StreamFormat, regInfo);
            }
            else
            {
                LogHost.LogErrorMessage(
                    string.Format("Ошибка при регистрации компонента RTFR устройства: дублирование устройств, {0}",
                        regInfo.DeviceTypeGuid));
            }
        }
    }

    /// <summary>
    /// Types derived from neither base are ignored. The MotionDetectorBase check runs first, so a
    /// type that passes both checks is stored as legacy.
    /// </summary>
    public void RegisterMotionDetector(Type mdType)
    {
        if (mdType.IsSubclassOf(typeof(MotionDetectorBase)))
        {
            LegacyMotionDetectorType = mdType;
        }
        else if (mdType.IsSubclassOf(typeof(MotionDetector)))
        {
            MotionDetectorType = mdType;
        }
    }

    /// <summary>
    /// Appends without a duplicate check and stores the caller's list reference as it is.
    /// </summary>
    public void RegisterRTVisualizer(Type visualiserType,
        List<Guid> requiredPluginIDs)
    {
        RtVisualizers.Add(
            new VisualiserInfo {
                VisualiserType = visualiserType,
                RequiredPluginIds = requiredPluginIDs
            });
    }

    /// <summary>
    /// Replaces any earlier indexator. Types not derived from MotionAnalyzerBase are silently
    /// ignored, and RegisterIndex and RegisterTracker follow the same pattern for their base types.
    /// </summary>
    public void RegisterIndexator(Type indexatorType)
    {
        if (indexatorType.IsSubclassOf(typeof(MotionAnalyzerBase)))
        {
            IndexatorType = indexatorType;
        }
    }

    public void RegisterIndex(Type indexType)
    {
        if (indexType.IsSubclassOf(
            typeof(ObjectClassifier)))
        {
            IndexType = indexType;
        }
    }

    public void RegisterTracker(Type trackerType)
    {
        if (trackerType.IsSubclassOf(typeof(Tracker)))
        {
            TrackerType = trackerType;
        }
    }

    /// <summary>
    /// Skips types already present by Type.GUID and types whose attributes give no display name. An
    /// analyst without either name attribute is therefore never listed.
    /// </summary>
    public void RegisterAnalyst(Type analystType)
    {
        if (analystType.IsSubclassOf(typeof(VideoAnalyst)) &&
            !VideoAnalystInfos.ContainsKey(analystType.GUID))
        {
            var pluginGUIRegInfo = GetPluginGuiInfo(analystType);
            if (pluginGUIRegInfo.Name == null)
            {
                return;
            }

            VideoAnalystInfos.Add(analystType.GUID, pluginGUIRegInfo);
        }
    }

    /// <summary>
    /// Follows the same rules as RegisterAnalyst, but accepts a type by the interfaces it
    /// implements, inherited ones included, rather than by base class.
    /// </summary>
    public void RegisterAnalystClient(Type analystClient)
    {
        if (analystClient.GetInterfaces().Contains(typeof(IVideoAnalystClient)) &&
            !VideoAnalystClientInfos.ContainsKey(analystClient.GUID))
        {
            var pluginGUIRegInfo = GetPluginGuiInfo(analystClient);
            if (pluginGUIRegInfo.Name == null)
            {
                return;
            }

            VideoAnalystClientInfos.Add(analystClient.GUID, pluginGUIRegInfo);
        }
    }

    /// <summary>
    /// Returns a new AppInfo on each call.
    /// </summary>
    public IPluginAppInfo GetAppInfo()
    {
        return new AppInfo();
    }

    /// <summary>
    /// Builds display metadata from the type's attributes. If both name attributes are present,
    /// whichever GetCustomAttributes yields last wins, and that order is not guaranteed.
    /// PluginHasSettingsAttribute sets IsRequired and PluginHasRequiredSettingsAttribute sets
    /// IsReadOnly. Name stays null when neither name attribute is present, and callers treat that
    /// as rejection.
    /// </summary>
    private static FieldBinding GetPluginGuiInfo(Type pluginType)
    {
        var attributes = pluginType.GetCustomAttributes(true);
        var pluginGUIRegInfo = default(FieldBinding);
        pluginGUIRegInfo.Name = null;
        pluginGUIRegInfo.IsRequired = false;
        pluginGUIRegInfo.IsReadOnly = false;
        foreach (var t in attributes)
        {
            if (t is PluginGUILocalizedNameAttribute)
            {
                // The key is translated once here; the stored string is not translated again
                // later.
                pluginGUIRegInfo.Name =
                    LocalizationManager.Instance.Translate(((PluginGUILocalizedNameAttribute) t).GUINameKey);
            }
            else if (t is PluginGUINameAttribute)
            {
                pluginGUIRegInfo.Name =
                    ((PluginGUINameAttribute) t).GUIName;
            }
            else if (t is PluginHasSettingsAttribute)
            {
                pluginGUIRegInfo.IsRequired = true;
            }
            else if (t is PluginHasRequiredSettingsAttribute)
            {
                pluginGUIRegInfo.IsReadOnly = true;
            }
        }

        pluginGUIRegInfo.ValueType = pluginType;
        return pluginGUIRegInfo;
    }

    /// <summary>
    /// Accepts only RawEvent subclasses. A missing EventSourceAttribute is logged as info but does
    /// not block registration, and the event then goes through the same checks in RegisterEvent as
    /// the built-ins.
    /// </summary>
    public void RegisterExternalEvent(Type eventType)
    {
        if (!eventType.IsSubclassOf(typeof(RawEvent)))
        {
            LogHost.LogErrorMessage(
                "Тип события " + eventType.Name + " не унаследован от класса ChEv_External.");
            return;
        }

        if (
            !TypeExtensions.HasAttribute(eventType,
                typeof(EventSourceAttribute)))
        {
            _eventRegistrationLogger.LogInfo(
                string.Format(
                    "{0}: event source is not specified, permission management are unavailable for this event type.",
                    eventType.Name));
        }

        RegisterEvent(eventType);
    }

    /// <summary>
    /// Reads the class attributes and validates them, then builds an EventDescription with eight
    /// fixed columns at keys 0 to 7 and the type's saveable fields after them. Any failed check
    /// logs and returns before EventDescriptions is touched, so an event is either fully registered
    /// or not registered at all.
    /// </summary>
    public void RegisterEvent(Type eventType)
    {
        var errorPrefix =
            $"Fail try register event: {eventType.Name}. ";
        var attributes = eventType.GetCustomAttributes(true);
        var guid = Guid.Empty;
        string localizedName = null;
        string databaseName = null;
        var isSerializable = false;
        string[] subClassName = new string[0];
        var saveMode = EventSaveMode.None;
        var frequency = EventGenerationFrequency.Occasionally;
        var isNotUsedInScenarios = false;
        var isLocalOnly = false;
        foreach (var t in attributes)
        {
            // An unparsable GUID rejects the event at once. A GUID that parses to empty falls
            // through to the missing-GUID check below.
            if (t is GuidAttribute)
            {
                if (!Guid.TryParse(((GuidAttribute) t).Value, out guid))
                {
                    LogHost.LogErrorMessage(
                        errorPrefix +
                        "В атрибуте GuidAttribute задан неверный GUID.");
                    return;
                }
            }
            else if (t is EventSaveable)
            {
                saveMode = ((EventSaveable) t).SaveMode;
                databaseName = ((EventSaveable) t).DatabaseUniqueName;
                frequency = ((EventSaveable) t).GenerationFrequency;
            }
            else if (t is EventLocalizedName)
            {
                localizedName =
                    LocalizationManager.Instance.Translate(((EventLocalizedName) t).Value);
            }
            else if (t is SerializableAttribute)
            {
                isSerializable = true;
            }
            else if (t is EventNotUseInScenarios)
            {
                isNotUsedInScenarios = true;
            }
            else if (t is EventTreePath)
            {
                subClassName = ((EventTreePath) t).SubClassNames;
            }
            else if (t is EventLocalOnly)
            {
                isLocalOnly = true;
            }
        }

        if (guid == Guid.Empty)
        {
            LogHost.LogErrorMessage(
                errorPrefix +
                $"Событие {eventType.Name} не имеет атрибута GuidAttribute.");
            return;
        }

        // The first event registered with a GUID wins. Later events with the same GUID are logged
        // as a warning and dropped.
        if (EventDescriptions.ContainsKey(guid))
        {
            LogHost.LogWarning(
                $"{errorPrefix} Событие {eventType.Name} конфликтует с другим событием, события имеют одинаковый GuidAttribute = {guid}");
            return;
        }

        // A database name must be at most 30 characters and contain no space. A null name is not
        // checked. Example: a 31-character name, or a 10-character name with a space, is rejected.
        if (databaseName != null && (databaseName.Length > 30
                                     || databaseName.IndexOf(' ') != -1))
        {
            LogHost.LogErrorMessage(
                errorPrefix +
                "Неверное название таблицы в атрибуте EventDatabaseName.");
            return;
        }

        if (!isSerializable)
        {
            LogHost.LogErrorMessage(
                errorPrefix +
                "Событие не имеет атрибута Serializable.");
            return;
        }

        var eventDescription = new EventDescription(guid, eventType, saveMode, localizedName,
            databaseName, frequency, attributes.Where(x => x is EventActionByDefault),
            isNotUsedInScenarios, subClassName, isLocalOnly);
        // fieldShift counts the fixed columns. After the eight adds below it equals 8, and each
        // declared field with Order n is stored at key n + 8.
        var fieldShift = 0;
        var item = new EventFieldDescription
        {
            Name = "timestmp",
            GUIName = Strings.Common.SDK.EventTimeColumn,
            Type = ArchiveDbDataType.DateTime,
            IsIndexable = true,
            EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable |
                              EventSaveOptions.SaveToSpecialTable
        };
        eventDescription.FieldsDescription.Add(fieldShift++, item);
        item = new EventFieldDescription
        {
            Name = "srcid",
            GUIName = Strings.Common.SDK.ChannelColumn,
            Type = ArchiveDbDataType.Guid,
            IsIndexable = true,
            EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable |
                              EventSaveOptions.SaveToSpecialTable
        };
        eventDescription.FieldsDescription.Add(fieldShift++, item);
        item = new EventFieldDescription
        {
            Name = "comment",
            GUIName = Strings.Common.SDK.CommentColumn,
            Type = ArchiveDbDataType.String,
            IsIndexable = false,
            EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable |
                              EventSaveOptions.SaveToSpecialTable
        };
        eventDescription.FieldsDescription.Add(fieldShift++, item);
        item = new EventFieldDescription
        {
            Name = "alarm",
            GUIName = Strings.Common.SDK.AlarmColumn,
            Type = ArchiveDbDataType.Int32,
            IsIndexable = false,
            EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable |
                              EventSaveOptions.SaveToSpecialTable
        };
        eventDescription.FieldsDescription.Add(fieldShift++, item);
        // The initiator, argument and event type columns are saved only to the unified log table,
        // unlike the four columns above, which go to both tables.
        item = new EventFieldDescription
        {
            Name = "initiatortype",
            Type = ArchiveDbDataType.Int32,
            IsIndexable = true,
            EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable
        };
        eventDescription.FieldsDescription.Add(fieldShift++, item);
        item = new EventFieldDescription
        {
            Name = "initiatorid",
            Type = ArchiveDbDataType.Guid,
            IsIndexable = true,
            EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable
        };
        eventDescription.FieldsDescription.Add(fieldShift++, item);
        item = new EventFieldDescription
        {
            Name = "eventargs",
            Type = ArchiveDbDataType.Blob,
            IsIndexable = false,
            EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable
        };
        eventDescription.FieldsDescription.Add(fieldShift++, item);
        item = new EventFieldDescription
        {
            Name = "eventtype",
            Type = ArchiveDbDataType.Guid,
            IsIndexable = true,
            EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable
        };

        eventDescription.FieldsDescription.Add(fieldShift++, item);

        // Public and non-public instance fields are scanned. GetFields gives no guaranteed order,
        // so placement depends on each field's Order value rather than on declaration order.
        var fields = eventType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        for (int k = 0; k < fields.Length; k++)
        {
            var eventAttr = fields[k].GetCustomAttributes(true);
            int order = -1;
            bool isSaveable = false;
            bool isIndexable = false;
            string localizedFieldName = null;
            bool onlyExactEquality = false;
            object defaultValue = null;
            Type typeEnum = null;
            bool isUnifiedLogField = false;
            bool isBitMask = false;
            Guid nGuidAnalyst = Guid.Empty;
            foreach (var t in eventAttr)
            {
                // This test is outside the else-if chain below, so a field can carry it together
                // with one of the other attributes. It marks the field saveable and supplies its
                // Order; fields without it are skipped entirely.
                if (t is EventFieldSaveableOrScenariesUsable)
                {
                    isSaveable = true;
                    isIndexable = ((EventFieldSaveableOrScenariesUsable)t).IsIndexable;
                    order = ((EventFieldSaveableOrScenariesUsable)t).Order;
                    isUnifiedLogField = ((EventFieldSaveableOrScenariesUsable)t).IsUnifiedLogField;
                }
                if (t is EventFieldLocalizedName)
                {
                    localizedFieldName = LocalizationManager.Instance.Translate(((EventFieldLocalizedName)t).Value);
                }
                else if (t is EventFieldOptions)
                {
                    onlyExactEquality = ((EventFieldOptions)t).OnlyExactEqualityComparer;
                    defaultValue = ((EventFieldOptions)t).DefaultValue;
                }
                else if (t is EventEnumDescriptionForIntField)
                {
                    EventEnumDescriptionForIntField eventEnumDescriptionForIntField = (EventEnumDescriptionForIntField)t;
                    typeEnum = eventEnumDescriptionForIntField.EnumType;
                    // FlagsAttribute on the enum marks the field as a bit mask.
                    isBitMask = typeEnum.GetCustomAttributes(false).Any((object x) => x is FlagsAttribute);
                }
                else if (t is EventGuidDescriptionForVideoAnalystZones)
                {
                    EventGuidDescriptionForVideoAnalystZones eventGuidDescriptionForVideoAnalystGuid = (EventGuidDescriptionForVideoAnalystZones)t;
                    nGuidAnalyst = eventGuidDescriptionForVideoAnalystGuid.AnalystId;
                }
            }
            // Example: a field with Order 2 lands at key 10. A second field with Order 2, a
            // negative Order, an underscore in the name or an unsupported type rejects the whole
            // event.
            if (isSaveable)
            {
                FieldInfo fieldInfo = fields[k];
                if (!CheckFieldInfoName(fieldInfo, order, fieldShift, eventDescription, errorPrefix))
                {
                    return;
                }
                ArchiveDbDataType format;
                if (!TryGetFieldDbType(eventType, fieldInfo, errorPrefix, typeEnum, isIndexable, localizedFieldName, nGuidAnalyst, out format))
                {
                    return;
                }
                // The column name is the field name lowercased with the invariant culture.
                var eventFieldDescription = new EventFieldDescription
                {
                    Name = fieldInfo.Name.ToLowerInvariant(),
                    FieldInfo = fieldInfo,
                    GUIName = localizedFieldName,
                    Type = format,
                    IsIndexable = isIndexable,
                    SaveToUnifiedLog = isUnifiedLogField,
                    DefaultValue = defaultValue,
                    OnlyExactEqualityComparer = onlyExactEquality,
                    EnumDescription = typeEnum,
                    IsBitMaskEnum = isBitMask,
                    GuidDescriptionForVideoAnalystGuid = nGuidAnalyst
                };
                eventDescription.FieldsDescription.Add(order + fieldShift, eventFieldDescription);
            }
        }
        // Reached only when every saveable field has passed. The entry is keyed by the event
        // type's Type.GUID.
        EventDescriptions.Add(eventType.GUID, eventDescription);
    }

    /// <summary>
    /// Maps a field's CLR type to a column type. It returns false after logging when the type is
    /// unsupported or an attribute combination is disallowed. An enum description is allowed only
    /// on int fields. List&lt;int&gt; maps to Int32 like int does, and char[] maps to VarChar64.
    /// </summary>
    private bool TryGetFieldDbType(Type eventType, FieldInfo field, string errorPrefix,
        Type enumType, bool isIndexable, string localizedName, Guid analystGuid, out ArchiveDbDataType dbType)
    {
        dbType = 0;
        if (field.FieldType != typeof(int) && enumType != null)
        {
            LogHost.LogException(new Exception("EnumTypeIsNotInteger"), "Тип enum'a не соответствует!");
            return false;
        }
        if (field.FieldType == typeof(int))
        {
            dbType = ArchiveDbDataType.Int32;
        }
        else if (field.FieldType == typeof(bool))
        {
            dbType = ArchiveDbDataType.Bool;
        }
        else if (field.FieldType == typeof(long))
        {
            dbType = ArchiveDbDataType.Int64;
        }
        else if (field.FieldType == typeof(double))
        {
            dbType = ArchiveDbDataType.Double;
        }
        else if (field.FieldType == typeof(DateTime))
        {
            dbType = ArchiveDbDataType.DateTime;
        }
        else if (field.FieldType == typeof(string))
        {
            // String and byte array fields cannot be indexed; marking one IsIndexable rejects the
            // event.
            if (isIndexable)
            {
                LogHost.LogErrorMessage(errorPrefix + "Данный тип поля " + field.FieldType.Name + " не может индексироваться.");
                return false;
            }
            dbType = ArchiveDbDataType.String;
        }
        else if (field.FieldType == typeof(Guid))
        {
            dbType = ArchiveDbDataType.Guid;

            // A Guid field with a localized name must also name an analyst through
            // EventGuidDescriptionForVideoAnalystZones. A Guid field without a localized name is
            // accepted either way.
            if (!string.IsNullOrEmpty(localizedName) && analystGuid == Guid.Empty)
            {
                LogHost.LogErrorMessage(errorPrefix + "Данный тип поля " + field.FieldType.Name + " события " + eventType + " не может иметь аттрибут EventFieldLocalizedNameGUI и не иметь аттрибута EventGuidDescriptionForVideoAnalystZones.");
                return false;
            }
        }
        else if (field.FieldType == typeof(byte[]))
        {
            if (isIndexable)
            {
                LogHost.LogErrorMessage(errorPrefix + "Данный тип поля " + field.FieldType.Name + " не может индексироваться.");
                return false;
            }
            dbType = ArchiveDbDataType.Blob;
        }
        else if (field.FieldType == typeof(char[]))
        {
            dbType = ArchiveDbDataType.VarChar64;
        }
        else if (field.FieldType == typeof(List<int>))
        {
            dbType = ArchiveDbDataType.Int32;
        }
        else
        {
            LogHost.LogErrorMessage(string.Concat(new object[]
            {
                errorPrefix,
                "Неподдерживаемый тип ",
                field.FieldType.Name,
                " поля ",
                field.Name,
                " класса."
            }));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks placement rules for a saveable field: no underscore in its name, an Order of zero or
    /// more, and a free key at Order + shift. Example: with shift 8, Order 3 needs key 11 to be
    /// unused. The fixed columns sit at 0 to 7 and Order is non-negative, so a field cannot collide
    /// with them.
    /// </summary>
    private bool CheckFieldInfoName(FieldInfo fieldInfo, int orderNum, int shift, EventDescription eventDiscription, string errorStr)
    {
        var anyUpscoreSymbol = fieldInfo.Name.Contains('_');
        if (anyUpscoreSymbol)
        {
            LogHost.LogErrorMessage(errorStr + "Запрещается использовать нижнее подчеркивание в полях. " + "Поле " + fieldInfo.Name + ".");
            return false;
        }

        if (orderNum < 0)
        {
            LogHost.LogErrorMessage(errorStr + "Неверный порядковый номер поля " + fieldInfo.Name + ".");
            return false;
        }
        if (eventDiscription.FieldsDescription.ContainsKey(orderNum + shift))
        {
            LogHost.LogErrorMessage(string.Concat(new object[]
            {
                errorStr,
                "Порядковый номер поля (",
                orderNum,
                ") ",
                fieldInfo.Name,
                " уже используется другим полем."
            }));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Validates an initiator type, then records its unified-log fields in Order sequence and picks
    /// up two well-known fields by name. The type map is written first, before any check, so it
    /// holds the type even when the registration below is rejected.
    /// </summary>
    public void RegisterEventInitiator(Type eventInitiatorType,
        EventInitiatorTypes initiatorType)
    {
        EventInitiatorTypesMap[initiatorType] = eventInitiatorType;
        var attributes = eventInitiatorType.GetCustomAttributes(true);
        Guid guid = Guid.Empty;
        var isSerializable = false;
        foreach (var t in attributes)
        {
            if (t is GuidAttribute)
            {
                if (!Guid.TryParse(
                    ((GuidAttribute) t).Value, out guid))
                {
                    LogHost.LogErrorMessage(
                        "Fail register event initiator. " +
                        "В атрибуте GuidAttribute задан неверный GUID.");
                    return;
                }
            }
            else if (t is SerializableAttribute)
                isSerializable = true;
        }

        if (guid == Guid.Empty)
        {
            LogHost.LogErrorMessage(
                "Fail register event initiator. " +
                $"Событие {eventInitiatorType.Name} не имеет атрибута GuidAttribute.");
            return;
        }

        if (EventDescriptions.ContainsKey(guid))
        {
            LogHost.LogWarning(
                $"{"Fail register event initiator. "} Событие {eventInitiatorType.Name} конфликтует с другим событием, события имеют одинаковый GuidAttribute = {guid}");
            return;
        }

        if (!isSerializable)
        {
            LogHost.LogErrorMessage(
                "Fail register event initiator. " +
                "Событие не имеет атрибута Serializable.");
            return;
        }

        var fields =
            eventInitiatorType.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                         BindingFlags.NonPublic);
        var orderedFields = new
            SortedDictionary<int, EventInitiatorFieldDescription>();
        EventInitiatorFieldDescription eventInitiatorTypeId = null;
        EventInitiatorFieldDescription eventInitiatorId = null;
        // A field marked as a unified log field joins orderedFields. Any other field is matched by
        // exact name against EventInitiatorType and EventInitiatorId, and the rest are ignored.
        for (var j = 0; j < fields.Length; j++)
        {
            var fieldAttributes = fields[j].GetCustomAttributes(true);
            var isUnifiedLogField = false;
            var index = -1;
            FieldInfo field;
            foreach (var t in fieldAttributes)
            {
                if (t is EventFieldSaveableOrScenariesUsable)
                {
                    index = ((EventFieldSaveableOrScenariesUsable) t).Order;
                    isUnifiedLogField = ((EventFieldSaveableOrScenariesUsable) t).IsUnifiedLogField;
                }
            }

            // A unified log field needs a non-negative Order. A field marked saveable but not for
            // the unified log may omit it, because that field is not stored here.
            if (isUnifiedLogField && index < 0)
            {
                LogHost.LogErrorMessage(
                    "Fail register event initiator. " +
                    " в описании поля инициатора не указан порядковый номер поля");
                return;
            }

            field = fields[j];
            if (isUnifiedLogField)
            {
                ArchiveDbDataType type;
                // Uses the same type mapping as TryGetFieldDbType, without the indexing and enum
                // restrictions.
                if (field.FieldType == typeof(int))
                {
                    type = ArchiveDbDataType.Int32;
                }
                else if (field.FieldType == typeof(bool))
                {
                    type = ArchiveDbDataType.Bool;
                }
                else if (field.FieldType == typeof(long))
                {
                    type = ArchiveDbDataType.Int64;
                }
                else if (field.FieldType == typeof(double))
                {
                    type = ArchiveDbDataType.Double;
                }
                else if (field.FieldType == typeof(DateTime))
                {
                    type = ArchiveDbDataType.DateTime;
                }
                else if (field.FieldType == typeof(string))
                {
                    type = ArchiveDbDataType.String;
                }
                else if (field.FieldType == typeof(Guid))
                {
                    type = ArchiveDbDataType.Guid;
                }
                else if (field.FieldType == typeof(byte[]))
                {
                    type = ArchiveDbDataType.Blob;
                }
                else if (field.FieldType == typeof(char[]))
                {
                    type = ArchiveDbDataType.VarChar64;
                }
                else if (field.FieldType == typeof(List<int>))
                {
                    type = ArchiveDbDataType.Int32;
                }
                else
                {
                    LogHost.LogErrorMessage(
                        "Fail register event initiator. " +
                        "Неподдерживаемый тип " + field.FieldType.Name + " поля " +
                        field.Name + " класса.");
                    return;
                }

                // Lowercased with ToLower, which uses the current culture.
                var value = new EventInitiatorFieldDescription(field.Name.ToLower(),
                    type, field);
                // Two unified log fields with the same Order reject the whole initiator.
                if (orderedFields.ContainsKey(index))
                {
                    LogHost.LogErrorMessage(
                        "Fail register event initiator. " +
                        "Порядковый номер поля уже существует.");
                    return;
                }
                orderedFields.Add(index, value);
            }
            else if (field.Name == "EventInitiatorType")
            {
                eventInitiatorTypeId =
                    new EventInitiatorFieldDescription(field.Name,
                        ArchiveDbDataType.Int32, field);
            }
            else if (field.Name == "EventInitiatorId")
            {
                eventInitiatorId = new EventInitiatorFieldDescription(field.Name,
                    ArchiveDbDataType.Guid, field);
            }
        }

        // SortedDictionary keeps the unified log fields in ascending Order whatever the
        // declaration order. Either well-known field stays null if the type does not declare it.
        var description = new EventInitiatorDescription(guid, eventInitiatorType, orderedFields,
            eventInitiatorTypeId, eventInitiatorId);
        // Dictionary.Add throws if an initiator with the same Type.GUID is already recorded.
        EventInitiatorDescriptions.Add(eventInitiatorType.GUID, description);
    }

    /// <summary>
    /// Works like GetPluginGuiInfo but ignores PluginHasRequiredSettingsAttribute, so IsReadOnly
    /// stays false here. It skips processors already registered by Type.GUID, types that are not
    /// EventProcessor subclasses, and types without a display name.
    /// </summary>
    public void RegisterEventProcessor(Type eventProcessorType)
    {
        var desc = default(FieldBinding);
        if (eventProcessorType.IsSubclassOf(typeof(EventProcessor)) &&
            !EventProcessorInfos.ContainsKey(eventProcessorType.GUID))
        {
            var attributes = eventProcessorType.GetCustomAttributes(true);
            desc.Name = null;
            desc.IsRequired = false;
            desc.IsReadOnly = false;
            foreach (var k in attributes)
            {
                if (k is PluginGUILocalizedNameAttribute)
                {
                    desc.Name =
                        LocalizationManager.Instance.Translate(((PluginGUILocalizedNameAttribute) k).GUINameKey);
                }
                else if (k is PluginGUINameAttribute)
                {
                    desc.Name =
                        ((PluginGUINameAttribute) k).GUIName;
                }
                else if (k is PluginHasSettingsAttribute)
                {
                    desc.IsRequired = true;
                }
            }

            if (desc.Name == null)
            {
                return;
            }

            desc.ValueType = eventProcessorType;
            EventProcessorInfos.Add(eventProcessorType.GUID, desc);
        }
    }

    /// <summary>
    /// Passes on only ExternalAction subclasses that are not yet in ServerActionTypes by Type.GUID.
    /// RegisterAction still applies its own checks and may put a client-targeted action in
    /// ClientActionTypes instead.
    /// </summary>
    public void RegisterExternalAction(Type actionType)
    {
        if (actionType.IsSubclassOf(typeof(ExternalAction)) &&
            !ServerActionTypes.ContainsKey(actionType.GUID))
        {
            RegisterAction(actionType);
        }
    }

    /// <summary>
    /// The first registration per Type.GUID wins; later ones are ignored, including their plugin ID
    /// list.
    /// </summary>
    public void RegisterMenuItem(Type menuItemType,
        List<Guid> requiredPluginIDs)
    {
        if (!MenuItemInfos.ContainsKey(menuItemType.GUID))
        {
            MenuItemInfos.Add(
                menuItemType.GUID,
                new MenuItemInfo {
                    MenuItemType = menuItemType,
                    RequiredPluginIds = requiredPluginIDs
                });
        }
    }

    /// <summary>
    /// Checks only that a GuidAttribute is present. The same type can be added more than once, and
    /// CreateInputControllerService then finds the first copy.
    /// </summary>
    public void RegisterInputControllerService(Type serviceType)
    {
        if (!serviceType.GetCustomAttributes(true).Any(x => x is GuidAttribute))
        {
            LogHost.LogErrorMessage(
                "Невозможно зарегистрировать сервис, т.к. у него остуствует GUID");
            return;
        }
        _inputControllerServiceTypes.Add(serviceType);
    }

    /// <summary>
    /// Reads the name, GUID, argument and target attributes, requires a display name and
    /// Serializable, then adds the action to the server or client table. There is no duplicate
    /// check, so a GUID already in the chosen table makes Dictionary.Add throw.
    /// </summary>
    public void RegisterAction(Type actionType)
    {
        string localizedActionName = null;
        var attributes = actionType.GetCustomAttributes(true);
        var isSerializable = false;
        var guid = Guid.Empty;
        var needsEventArgument = false;
        var isClientAction = false;
        var visible = true;
        foreach (var t in attributes)
        {
            // A localized attribute is read through its ActionGUIName Value and translated; a
            // plain name attribute is used as given.
            if (t is ActionGUILocalizedName)
            {
                localizedActionName =
                    LocalizationManager.Instance.Translate(((ActionGUIName) (ActionGUILocalizedName) t).Value);
            }
            else if (t is ActionGUIName)
            {
                localizedActionName =
                    ((ActionGUIName) t).Value;
            }
            else if (t is SerializableAttribute)
            {
                isSerializable = true;
            }
            else if (t is GuidAttribute)
            {
                if (!Guid.TryParse(((GuidAttribute) t).Value, out guid))
                {
                    LogHost.LogErrorMessage(
                        "Fail register action." + "В атрибуте GuidAttribute задан неверный GUID.");
                    return;
                }
            }
            else if (t is ActionNeedsEventArgument)
            {
                needsEventArgument = true;
            }
            else if (t is ActionTargetHost)
            {
                // Only an explicit Client target routes the action to ClientActionTypes. A missing
                // attribute or any other target means server.
                isClientAction = ((ActionTargetHost) t).Target ==
                        ActionTarget.Client;
            }
            else if (t is ActionNotUsedInScenarios)
            {
                // Hidden actions are still registered; the flag reaches ActionDescription only as
                // visible set to false.
                visible = false;
            }
        }

        if (localizedActionName == null)
        {
            LogHost.LogErrorMessage(
                "Fail register action." +
                "Действие не имеет атрибута ActionGUIName.");
            return;
        }

        if (!isSerializable)
        {
            LogHost.LogErrorMessage(
                "Fail register action." +
                "Действие не имеет атрибута Serializable.");
            return;
        }

        var value = new ActionDescription(actionType, localizedActionName, needsEventArgument, visible);
        if (!isClientAction)
        {
            ServerActionTypes.Add(guid, value);
        }
        else
        {
            ClientActionTypes.Add(guid, value);
        }
    }

    public void RegisterSearchProvider(Type searchProviderType, List<Guid> reqPlugins)
    {
        // The check uses the provider type GUID, but the entries are keyed by each required plugin
        // GUID. An empty list adds nothing, and a plugin GUID already present keeps its first provider.
        if (!SearchProviderInfos.ContainsKey(searchProviderType.GUID))
        {
            var pluginGUIRegInfo = new FieldBinding {
                ValueType = searchProviderType
            };
            foreach (var guid in reqPlugins)
            {
                if (!SearchProviderInfos.ContainsKey(guid))
                {
                    SearchProviderInfos.Add(guid, pluginGUIRegInfo);
                }
            }
        }
    }

    /// <summary>
    /// Keyed by the provider's Type.GUID; a second registration for that GUID is ignored.
    /// </summary>
    public void RegisterCameraFieldOfViewPictureProvider(Type cameraFovPictureProviderType)
    {
        var pluginGUIRegInfo = new FieldBinding {
            ValueType = cameraFovPictureProviderType
        };
        if (!CameraFovProviderInfos.ContainsKey(cameraFovPictureProviderType.GUID))
        {
            CameraFovProviderInfos.Add(cameraFovPictureProviderType.GUID,
                pluginGUIRegInfo);
        }
    }

    /// <summary>
    /// Returns a camera service only for a configured channel whose device type was registered and
    /// whose stream formats all have media stream registrations. Every other case gives null, as
    /// does an exception from the device type. Example: main format registered,
    /// UseAlternativeStream true and the alternative format missing gives null without logging.
    /// </summary>
    public ICameraServiceProvider ConstructCameraService(SecChannel chDef)
    {
        if (chDef != null && chDef.IsConfigured && RtfrReferences.ContainsKey(chDef.DevTypeId))
        {
            var dictionary = RtfrReferences[chDef.DevTypeId];
            bool hasGoodStreamFormat = dictionary.ContainsKey(chDef.MainStreamSettings.StreamFormat);
            if (hasGoodStreamFormat && chDef.UseAlternativeStream)
                hasGoodStreamFormat = dictionary.ContainsKey(chDef.AlternativeStreamSettings.StreamFormat);

            if (hasGoodStreamFormat)
            {
                try
                {
                    // The DevTypeRegistrations entry exists because RegisterDevType adds it in the
                    // same call that creates the RtfrReferences key checked above.
                    return DevTypeRegistrations[chDef.DevTypeId]
                        .GetCameraService(chDef.ExtractConnectionParameters(), chDef.ExtractSubStreamParameters());
                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, "Ошибка при создании компонента RTFR устройства.");
                }
            }
        }

        return null;
    }

    /// <summary>
    /// ToList instantiates every registered type immediately and gives fresh instances on each
    /// call. Activator.CreateInstance needs a public parameterless constructor, and any exception
    /// it throws reaches the caller.
    /// </summary>
    public IEnumerable<IInputControllerService> CreateInputControllerServices()
    {
        return _inputControllerServiceTypes
            .Select(serviceType => (IInputControllerService) Activator.CreateInstance(serviceType)).ToList();
    }

    /// <summary>
    /// Returns a new instance of the first type whose Type.GUID matches, or null if none matches.
    /// </summary>
    public IInputControllerService CreateInputControllerService(Guid serviceGuid)
    {
        var serviceType = _inputControllerServiceTypes.FirstOrDefault(x => x.GUID == serviceGuid);
        if (serviceType != null)
        {
            return (IInputControllerService) Activator.CreateInstance(serviceType);
        }

        return null;
    }

    /// <summary>
    /// Prefers the non-legacy detector. The legacy instance goes through an as-cast to
    /// MotionDetector, so the result is null unless that type is also a MotionDetector.
    /// </summary>
    public MotionDetector CreateMotionDetector()
    {
        if (MotionDetectorType != null)
        {
            return Activator.CreateInstance(MotionDetectorType) as MotionDetector;
        }
        if (LegacyMotionDetectorType != null)
        {
            return Activator.CreateInstance(LegacyMotionDetectorType) as MotionDetector;
        }
        return null;
    }

    /// <summary>
    /// Each call makes a new instance. It returns null when no type is registered or the instance
    /// does not match the cast, and CreateIndex and CreateTracker follow the same pattern.
    /// </summary>
    public MotionAnalyzerBase CreateIndexator()
    {
        if (IndexatorType != null)
        {
            return Activator.CreateInstance(
                IndexatorType) as MotionAnalyzerBase;
        }

        return null;
    }

    public ObjectClassifier CreateIndex()
    {
        if (IndexType != null)
        {
            return Activator.CreateInstance(
                IndexType) as ObjectClassifier;
        }

        return null;
    }

    /// <summary>
    /// Creates a fresh classifier and lets it parse the bytes. Returns null when no index type is
    /// registered or TryLoad reports failure.
    /// </summary>
    public ObjectClassifier LoadIndex(byte[] data)
    {
        var indexable = CreateIndex();
        if (indexable != null && indexable.TryLoad(data))
        {
            return indexable;
        }

        return null;
    }

    public Tracker CreateTracker()
    {
        if (TrackerType != null)
        {
            return Activator.CreateInstance(TrackerType) as Tracker;
        }

        return null;
    }

    /// <summary>
    /// Pairs a visualiser type with the plugin IDs passed at registration.
    /// </summary>
    public struct VisualiserInfo
    {
        public List<Guid> RequiredPluginIds;

        public Type VisualiserType;
    }

    /// <summary>
    /// Pairs a menu item type with the plugin IDs passed at its first registration.
    /// </summary>
    public struct MenuItemInfo
    {
        public List<Guid> RequiredPluginIds;

        public Type MenuItemType;
    }
}
