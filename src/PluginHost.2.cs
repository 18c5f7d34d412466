/*
 * Keeps the host's registry of plugin extension types: device types and their stream components,
 * events, event initiators, actions, analysts, processors, providers and input-controller
 * services, most of them described by reading custom attributes through reflection. Each Register
 * method checks its input, usually logs and returns on a problem (a few throw), and files a
 * descriptor in a public dictionary or list, mostly keyed by a GUID. The constructor registers the
 * built-in events, initiators and actions. Factory methods such as ConstructCameraService and
 * CreateInputControllerService later read these tables. RegisterDevType must run before
 * RegisterMediaStreamInfo for the same device type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gardalor;
using Gardalor.Action_;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Config;
using Gardalor.Events.Dto;
using Gardalor.ExternalSystemSync;
using Gardalor.InputControllers;
using Gardalor.InputControllers.Actions;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.IpDevices.Util;
using Gardalor.PluginsLicensing;
using Gardalor.RealTimeFrameProviding;

using Localization;

/// <summary>
/// The registration tables are public mutable fields, so any holder of this object can read or
/// change them, and none of the methods here synchronise access to them.
/// </summary>
public class PluginHost : IService
    , IPluginHost
{
    #region Конструкторы, декструкторы, методы инициализации

    /// <summary>
    /// Receives every resolver passed to RegisterRestResourcesResolverInstance, unchanged.
    /// </summary>
    private readonly IRestResourceRegistry _restResourceRegistry;
    /// <summary>
    /// Target of RegisterLicenseController; this class keeps no license state of its own.
    /// </summary>
    private readonly IPluginLicenseRegistry _licenseRegistry;
    /// <summary>
    /// Receives external system names, face provider factories and settings control factories, each
    /// keyed by the system id.
    /// </summary>
    private readonly IExternalSystemService _externalSystemService;
    /// <summary>
    /// Handed back as is by GetExternalBinaryFramesProvider.
    /// </summary>
    private readonly Gardalor.CloudProviding.IExternalBinaryFramesProvider _externalBinaryFramesProvider;
    /// <summary>
    /// Set by RegisterMotionDetector when the type derives from AnalysedMotionDetector; each such
    /// call overwrites the previous value.
    /// </summary>
    public Type AnalysedMotionDetectorType;

    /// <summary>
    /// Set by RegisterMotionDetector for a MotionDetector subclass that is not an
    /// AnalysedMotionDetector subclass; null means none registered, which
    /// IsAnalysisMotionDetectorMissing reports.
    /// </summary>
    public Type AnalysisMotionDetectorType;
    /// <summary>
    /// Set by RegisterIndex; CreateMotionObjectIndex instantiates it through its parameterless
    /// constructor.
    /// </summary>
    public Type MotionObjectIndexType;
    /// <summary>
    /// One converter per event type; RegisterEventToDtoConverter logs and drops any later converter
    /// for a type already present.
    /// </summary>
    public readonly Dictionary<Type, IEventToDtoConverter> EventToDtoConverters = new Dictionary<Type, IEventToDtoConverter>();
    /// <summary>
    /// Used only for the info-level note RegisterExternalEvent writes when an event type has no
    /// EventSourceAttribute.
    /// </summary>
    private readonly IMcLogger _eventRegistrationLogger = ErrorLogger.GetLogger("EventRegistration");

    //регистрация forward mapping'a  - относящегося к id камер
    public readonly Dictionary<Guid, Guid[]> AlternativeDeviceGuids = new Dictionary<Guid, Guid[]>();

    //Зарегистрированные типы устройств
    public Dictionary<Guid, DevType_RegInfo> DevTypeRegistrations = new Dictionary<Guid, DevType_RegInfo>();

    //регистрация обратного mapping'a  - получение инфы о зарегистрированных rtfr-component'ах
    public Dictionary<Guid, Dictionary<VideoStreamFormats, MediaStream_RegInfo>> RtfrReferences = new Dictionary<Guid, Dictionary<VideoStreamFormats, MediaStream_RegInfo>>();

    //Словарь для быстрого получения списка камер по названию производителя
    public Dictionary<string, List<Guid>> DevTypeIdsByBrand = new Dictionary<string, List<Guid>>();

    //Прямой словарь для быстрого получения типа камеры по GUID'у прямо
    public Dictionary<Guid, string> DevTypeModelNames = new Dictionary<Guid, string>();

    //Словарь для быстрого получения информации о доступных для данного идентификатора типа камеры разрешениях.
    public Dictionary<Guid, List<Resolution>> AvailableResolutionsByDevType = new Dictionary<Guid, List<Resolution>>();

    /// <summary>
    /// Keyed by the main device type GUID and also by each alternative GUID, all pointing at the
    /// same array; the first registration for a key wins.
    /// </summary>
    public Dictionary<Guid, PanoramicMode[]> PanoramicModes = new Dictionary<Guid, PanoramicMode[]>();

    #endregion Конструкторы, декструкторы, методы инициализации

    #region Словарь с плагиновскими компонентами RTFR

    /// <summary>
    /// Analyst types keyed by Type.GUID; RegisterAnalyst stores only types that implement
    /// IVideoAnalyst and carry a GUI name attribute.
    /// </summary>
    public Dictionary<Guid, ObjectDescriptor> AnalystRegistrations = new Dictionary<Guid, ObjectDescriptor>();
    /// <summary>
    /// Analyst client types keyed by Type.GUID; as with analysts, a type without a GUI name is not
    /// stored.
    /// </summary>
    public Dictionary<Guid, ObjectDescriptor> AnalystClientRegistrations = new Dictionary<Guid, ObjectDescriptor>();
    /// <summary>
    /// Event processor descriptors keyed by Type.GUID; processors without a GUI name attribute are
    /// left out.
    /// </summary>
    public Dictionary<Guid, ObjectDescriptor> EventProcessorRegistrations = new Dictionary<Guid, ObjectDescriptor>();
    /// <summary>
    /// Keyed by the processor GUID given to RegisterEventProcessorConfigurator, not by the
    /// configurator's own type GUID.
    /// </summary>
    public Dictionary<Guid, ObjectDescriptor> EventProcessorConfiguratorMap = new Dictionary<Guid, ObjectDescriptor>();

    //словарь с описанием событий
    public Dictionary<Guid, EventDescription> EventDescriptions = new Dictionary<Guid, EventDescription>();

    //словарь с описанием инициаторов событий
    public Dictionary<Guid, EventInitiatorDescription> EventInitiatorDescriptions = new Dictionary<Guid, EventInitiatorDescription>();

    //словарь с типами инициаторов событий
    public Dictionary<EventInitiatorTypes, Type> EventInitiatorTypesMap = new Dictionary<EventInitiatorTypes, Type>();

    /// <summary>
    /// Actions keyed by the GUID parsed from GuidAttribute; RegisterAction files here every action
    /// whose ActionTargetHost is absent or not ActionTarget.Client.
    /// </summary>
    public Dictionary<Guid, ActionDescription> ServerActionTypes = new Dictionary<Guid, ActionDescription>();
    /// <summary>
    /// Actions whose ActionTargetHost target is ActionTarget.Client.
    /// </summary>
    public Dictionary<Guid, ActionDescription> ClientActionTypes = new Dictionary<Guid, ActionDescription>();

    /// <summary>
    /// Filled once in the constructor with concrete ActionTypeBase subclasses, in ascending
    /// ActionGUIPriority order.
    /// </summary>
    public List<Type> ActionTypes = new List<Type>();

    /// <summary>
    /// Keyed by required plugin id rather than by provider type; see RegisterSearchProvider.
    /// </summary>
    public readonly Dictionary<Guid, ObjectDescriptor> SearchProviderRegistrations = new Dictionary<Guid, ObjectDescriptor>();
    /// <summary>
    /// Field-of-view picture providers keyed by the provider type's GUID; the first registration
    /// for a GUID wins.
    /// </summary>
    public readonly Dictionary<Guid, ObjectDescriptor> CameraFovProviderRegistrations = new Dictionary<Guid, ObjectDescriptor>();
    /// <summary>
    /// Menu item types keyed by Type.GUID together with the plugin ids each one needs.
    /// </summary>
    public Dictionary<Guid, MenuItemRegistration> MenuItemRegistrations = new Dictionary<Guid, MenuItemRegistration>();

    /// <summary>
    /// Only types carrying a GuidAttribute get here; both Create methods instantiate them with
    /// Activator, so each needs a parameterless constructor.
    /// </summary>
    private readonly List<Type> _inputControllerServiceTypes = new List<Type>();

    /// <summary>
    /// Kept in call order with no duplicate filtering, so registering the same visualizer twice
    /// lists it twice.
    /// </summary>
    public List<RtVisualizerRegistration> RtVisualizers = new List<RtVisualizerRegistration>();

    #endregion Словарь с плагиновскими компонентами RTFR

    #region Словари с дескрипторами

    /// <summary>
    /// A single instance for the host's lifetime; GetLocalizationManager returns this same object
    /// on every call.
    /// </summary>
    private readonly LocalizationManagerAdapter _localizationManager = new LocalizationManagerAdapter();

    #endregion Словари с дескрипторами

    /// <summary>
    /// Stores the injected services, then registers the built-in events, initiators and actions
    /// through the same validating methods plugins use, so a built-in type missing its
    /// GuidAttribute or Serializable is only logged and skipped. For events the first type
    /// registered with an id keeps it and later ones are logged; for actions a repeated GUID makes
    /// Dictionary.Add throw, which would abort construction.
    /// </summary>
    public PluginHost(IRestResourceRegistry restResourceRegistry, IPluginLicenseRegistry licenseRegistry,
                      IExternalSystemService externalSystemService,
                      Gardalor.CloudProviding.IExternalBinaryFramesProvider externalBinaryFramesProvider)
    {
        _restResourceRegistry = restResourceRegistry;
        _licenseRegistry = licenseRegistry;
        _externalSystemService = externalSystemService;
        _externalBinaryFramesProvider = externalBinaryFramesProvider;

        // RegisterEvent needs a parseable GuidAttribute and SerializableAttribute on each of these
        // types, or it logs and skips the type.
        RegisterEvent(typeof(CmnConfigChangedEvent));
        RegisterEvent(typeof(ChannelsAndCredentialsChangedEvent));
        RegisterEvent(typeof(ChannelsDeletedOrAddedEvent));
        RegisterEvent(typeof(UnifiedExternalCommandEvent));
        RegisterEvent(typeof(ServerUcmMessageEvent));
        RegisterEvent(typeof(ServerFcmMessageEvent));
        RegisterEvent(typeof(MotionDetectionEvent));
        RegisterEvent(typeof(MotionDetectedEvent));
        RegisterEvent(typeof(NoMotionDetectionEvent));
        RegisterEvent(typeof(VideoAnalyticsServerConnectedEvent));
        RegisterEvent(typeof(VideoAnalyticsServerDisconnectedEvent));
        RegisterEvent(typeof(SoundDetectorAlertEvent));

        RegisterEvent(typeof(DeviceNoDataConnectionEvent));
        RegisterEvent(typeof(DeviceEstablishedDataConnectionEvent));
        RegisterEvent(typeof(FacesDetectedResultsEvent));
        RegisterEvent(typeof(DeviceInputSignalLevelChangedEvent));
        RegisterEvent(typeof(DeviceContiniousNoConnectionEvent));
        RegisterEvent(typeof(UnifiedLogEvent));

        RegisterEvent(typeof(DeviceAnalogCameraDisconnectingEvent));
        RegisterEvent(typeof(DeviceAnalogCameraEstablishedEvent));

        #region Initiators

        // Each call first overwrites EventInitiatorTypesMap for its EventInitiatorTypes value, so
        // the map holds these types even if a later check in RegisterEventInitiator fails.
        RegisterEventInitiator(typeof(ExternalEventInitiator), EventInitiatorTypes.External);
        RegisterEventInitiator(typeof(ScenarioEventInitiator), EventInitiatorTypes.Scenario);
        RegisterEventInitiator(typeof(Gardalor.RealTimeFrameProviding.EventInitiators.UserScenarioEventInitiator), EventInitiatorTypes.UserScenario);
        RegisterEventInitiator(typeof(SchedulerEventInitiator), EventInitiatorTypes.Scheduler);
        RegisterEventInitiator(typeof(SystemEventInitiator), EventInitiatorTypes.System);
        RegisterEventInitiator(typeof(Gardalor.RealTimeFrameProviding.UserInitiator), EventInitiatorTypes.User);

        #endregion Initiators

        #region system events

        RegisterEvent(typeof(DetectedProblemsWithFunctioningHddsEvent));
        RegisterEvent(typeof(ArchiveMarkEvent));
        RegisterEvent(typeof(ArchiveExportEvent));
        RegisterEvent(typeof(FrameSavedFromCellEvent));
        RegisterEvent(typeof(ArchiveWriteSpeedEvent));
        RegisterEvent(typeof(EnterExpertModeEvent));
        RegisterEvent(typeof(EnterMultipictureModeEvent));
        RegisterEvent(typeof(InteractiveSearchEvent));
        RegisterEvent(typeof(ServerStartedEvent));
        RegisterEvent(typeof(ServerStoppingEvent));
        RegisterEvent(typeof(SslCertificateWasResetEvent));
        RegisterEvent(typeof(SslCertificateChangedEvent));
        RegisterEvent(typeof(SslCertificateExpiredEvent));
        RegisterEvent(typeof(ServerConfigApplyEvent));
        RegisterEvent(typeof(CommonConfigApplyEvent));
        RegisterEvent(typeof(UserGroupChangedRightsEvent));
        RegisterEvent(typeof(ReservingStartedEvent));
        RegisterEvent(typeof(ReservingStoppedEvent));
        RegisterEvent(typeof(AuthorizationEvent));
        RegisterEvent(typeof(EnterClientGridEvent));
        RegisterEvent(typeof(EnterClientMapEvent));
        RegisterEvent(typeof(EnterRealtimeEvent));
        RegisterEvent(typeof(EnterArchiveEvent));
        RegisterEvent(typeof(EnterPlanWindowEvent));
        RegisterEvent(typeof(EnterUnifiedLogEvent));
        RegisterEvent(typeof(EnterVideowallConfigureEvent));
        RegisterEvent(typeof(LeaveVideowallConfigureEvent));
        RegisterEvent(typeof(EnterVideowallControlEvent));
        RegisterEvent(typeof(LeaveVideowallControlEvent));
        RegisterEvent(typeof(OldArchiveLinksEvent));
        RegisterEvent(typeof(OldArchiveFragmentsEvent));
        RegisterEvent(typeof(FaceDetectedEvent));
        RegisterEvent(typeof(UserAlarmEvent));
        RegisterEvent(typeof(Gardalor.RealTimeFrameProviding.SaveableEvents.UserActions.UserScenariosEvent));
        RegisterEvent(typeof(ExternalAlarmStartEvent));
        RegisterEvent(typeof(ExternalAlarmEndEvent));
        RegisterEvent(typeof(ShowInAlarmMonitorEvent));
        RegisterEvent(typeof(DeviceDoorphoneCallEvent));
        RegisterEvent(typeof(ExternalEvent));
        RegisterEvent(typeof(OtherChannelAlarmEvent));

        RegisterEvent(typeof(Gardalor.Archiving.EnableRecordEvent));
        RegisterEvent(typeof(Gardalor.Archiving.DisableRecordEvent));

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
        RegisterEvent(typeof(AcceptedSslCertificateEvent));
        RegisterEvent(typeof(CloseClientEvent));
        RegisterEvent(typeof(ChangeUserPasswordFromClientEvent));
        RegisterEvent(typeof(LostAlarmEvent));
        RegisterEvent(typeof(NewAlarmEvent));
        RegisterEvent(typeof(ReLoginEvent));

        RegisterEvent(typeof(MotionObjectClustersEvent));
        RegisterEvent(typeof(Gardalor.ClientServer.KeepAliveEvent));
        RegisterEvent(typeof(MotionStartEvent));
        RegisterEvent(typeof(MotionEndEvent));

        RegisterEvent(typeof(Gardalor.Archiving.HttpRequestEvent));

        RegisterEvent(typeof(PluginTrialLicenseExpiringEvent));

        #endregion system events

        #region Actions

        // Each action type needs a GUI name attribute and Serializable; its GuidAttribute value
        // becomes the key in ServerActionTypes or ClientActionTypes.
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
        RegisterAction(typeof(HttpRequestAction));
        #endregion Actions

        #region события из доп.лицензии

        RegisterEvent(typeof(Gardalor.ClientServer.Watchdog.WatchdogNotRespondEvent));
        RegisterEvent(typeof(Gardalor.ClientServer.Watchdog.WatchdogResetInvokedEvent));

        #endregion


        RegisterAction(typeof(AddToEventsLogAction));

        // The host's own converter for ArchiveRecChangedEvent; plugins add further converters
        // through the public RegisterEventToDtoConverter.
        var archiveRecChangedConverter = new ArchiveRecChangedEventConverter();
        RegisterEventToDtoConverter(typeof(ArchiveRecChangedEvent), archiveRecChangedConverter);
        // Scans the assembly that holds ActionTypeBase for exported concrete subclasses. First()
        // throws InvalidOperationException for a type without ActionGUIPriority, which would abort
        // the constructor. OrderBy is stable, so types with equal priority keep the order
        // GetExportedTypes returned.
        foreach (var actionType in (from x in typeof(Gardalor.InputControllers.Actions.ActionTypeBase).Assembly.GetExportedTypes()
                                    where !x.IsAbstract && x.IsSubclassOf(typeof(Gardalor.InputControllers.Actions.ActionTypeBase))
                                    orderby ((ActionGUIPriority)x.GetCustomAttributes(true).First(y => y is ActionGUIPriority)).Priority
                                    select x))
        {
            ActionTypes.Add(actionType);
        }
    }

    /// <summary>
    /// Looks only at AnalysisMotionDetectorType; an AnalysedMotionDetector registration doesn't
    /// change the result.
    /// </summary>
    public bool IsAnalysisMotionDetectorMissing
    { get { return AnalysisMotionDetectorType == null ? true : false; } }

    #region IPluginHost Members

    /// <summary>
    /// Returns a new ArgumentDeserializer on each call, so callers share no converter state.
    /// </summary>
    public IJsonConverter GetJsonConverter()
    { return new ArgumentDeserializer(); }

    /// <summary>
    /// Creates a fresh log manager for the "DevCon" log on every call.
    /// </summary>
    public IMcLogMgr GetCamerasLogManager()
    { return new McLogManager("DevCon"); }

    public ILocalizationManager GetLocalizationManager()
    { return _localizationManager; }

    public Gardalor.CloudProviding.IExternalBinaryFramesProvider GetExternalBinaryFramesProvider()
    { return _externalBinaryFramesProvider; }

    /// <summary>
    /// Created once with the host; CreatePluginHostFabric returns this same instance each time.
    /// </summary>
    internal PluginHostFactory HostFactory { get; } = new PluginHostFactory();

    /// <summary>
    /// One instance for the host's lifetime, created at construction.
    /// </summary>
    public IChannelIdProvider HostServices { get; } = new PluginHostServicesImpl();

    public IPluginHostFactory CreatePluginHostFabric()
    { return HostFactory; }

    /// <summary>
    /// Like GetCamerasLogManager, but for the "Plugin" log.
    /// </summary>
    public IMcLogMgr GetLogManager()
    { return new McLogManager("Plugin"); }

    /// <summary>
    /// Forwards the resolver to the REST registry without keeping a reference here.
    /// </summary>
    public void RegisterRestResourcesResolverInstance<TRestResourcesFactory>(TRestResourcesFactory restResourcesFactory) where TRestResourcesFactory : Gardalor.Rest.IRestResourcesResolver
    { _restResourceRegistry.RegisterResource(restResourcesFactory); }

    //Метод регистрации типа устройства
    public void RegisterDevType(DevType_RegInfo regInfo)
    {
        // Every table below is guarded by a ContainsKey check, so repeating a device type GUID
        // keeps the first registration and quietly ignores the new data.
        if (!DevTypeRegistrations.ContainsKey(regInfo.DeviceTypeGuid))
        {
            DevTypeRegistrations.Add(regInfo.DeviceTypeGuid, regInfo);
        }

        // A null alternatives array skips the mapping; an empty array is stored as is.
        if (regInfo.DeviceAlternativeGuids != null &&
            !AlternativeDeviceGuids.ContainsKey(regInfo.DeviceTypeGuid))
        {
            AlternativeDeviceGuids.Add(regInfo.DeviceTypeGuid, regInfo.DeviceAlternativeGuids);
        }


        //Регистрация панорамных режимов
        if (regInfo.PanoramicModes != null)
        {
            // All modes are checked before any is stored, so one mode without [Serializable]
            // throws and leaves PanoramicModes untouched, though DevTypeRegistrations and
            // AlternativeDeviceGuids were already updated above.
            foreach (var panoramicMode in regInfo.PanoramicModes)
            {
                // Checks the runtime type of each mode instance, so each concrete mode class needs
                // the attribute itself.
                if (!panoramicMode.GetType().GetCustomAttributes(true).Any(x => x is SerializableAttribute))
                {
                    throw new Exception("Нельзя зарегистрировать панорамный режим без атрибута SerializableAttribute");
                }
            }

            if (!PanoramicModes.ContainsKey(regInfo.DeviceTypeGuid))
            {
                PanoramicModes.Add(regInfo.DeviceTypeGuid, regInfo.PanoramicModes);
            }

            // Each alternative GUID receives the same array reference, so lookups by either id
            // yield the same modes.
            if (regInfo.DeviceAlternativeGuids != null)
            {
                foreach (var alternativeGuid in regInfo.DeviceAlternativeGuids)
                {
                    if (!PanoramicModes.ContainsKey(alternativeGuid))
                    {
                        PanoramicModes.Add(alternativeGuid, regInfo.PanoramicModes);
                    }
                }
            }
        }

        // RtfrReferences acts as the "already indexed" marker for the brand, model and resolution
        // tables. Example: brand "X" with GUID A, then brand "X" with GUID B, gives
        // DevTypeIdsByBrand["X"] = [A, B]; registering A again adds nothing. DevTypeBrandName is
        // used as a dictionary key, so it must not be null.
        if (!RtfrReferences.ContainsKey(regInfo.DeviceTypeGuid))
        {
            // Creates the empty per-format table that RegisterMediaStreamInfo fills later.
            RtfrReferences.Add(regInfo.DeviceTypeGuid, new Dictionary<VideoStreamFormats, MediaStream_RegInfo>());
            List<Guid> brandDevTypes;

            if (!DevTypeIdsByBrand.ContainsKey(regInfo.DevTypeBrandName))
            {
                brandDevTypes = new List<Guid>();
                DevTypeIdsByBrand.Add(regInfo.DevTypeBrandName, brandDevTypes);
            }
            else
            {
                brandDevTypes = DevTypeIdsByBrand[regInfo.DevTypeBrandName];
            }

            brandDevTypes.Add(regInfo.DeviceTypeGuid);

            // Can't meet a duplicate key here, because this runs only for a GUID that was new to
            // RtfrReferences.
            DevTypeModelNames.Add(regInfo.DeviceTypeGuid, regInfo.DevTypeModelName);

            // A null or empty resolution list leaves no entry at all rather than an empty one.
            if (regInfo.AvailableResolutions != null && regInfo.AvailableResolutions.Count > 0)
            {
                AvailableResolutionsByDevType.Add(regInfo.DeviceTypeGuid, regInfo.AvailableResolutions);
            }
        }
    }

    //Метод регистрации компонента RTFR.
    public void RegisterMediaStreamInfo(MediaStream_RegInfo regInfo)
    {
        // Stream components are accepted only after RegisterDevType has created the per-format
        // table; otherwise the call is logged and ignored.
        if (!RtfrReferences.ContainsKey(regInfo.DeviceTypeGuid))
        { ErrorLogger.LogError("Ошибка. Попытка регистрации RTFR для незарегистрированного типа устройства. uihge8s475y"); return; }

        // One component per stream format per device type; a second one for the same format is
        // logged and the first kept. ConstructCameraService later requires an entry for every
        // enabled stream's format.
        if (!RtfrReferences[regInfo.DeviceTypeGuid].ContainsKey(regInfo.StreamFormat))
        { RtfrReferences[regInfo.DeviceTypeGuid].Add(regInfo.StreamFormat, regInfo); }
        else ErrorLogger.LogError($"Ошибка при регистрации компонента RTFR устройства: дублирование устройств, {regInfo.DeviceTypeGuid}");
    }

    /// <summary>
    /// Метод регистрации алгоритома движения.
    /// </summary>
    public void RegisterMotionDetector(Type mdType)
    {
        // The more specific base is tested first; a type deriving from neither is ignored without
        // a log, and each call overwrites the earlier type of its kind.
        if (mdType.IsSubclassOf(typeof(AnalysedMotionDetector)))
        {
            AnalysedMotionDetectorType = mdType;
        }
        else if (mdType.IsSubclassOf(typeof(MotionDetector)))
        {
            AnalysisMotionDetectorType = mdType;
        }
    }

    public void RegisterRTVisualizer(Type visualiserType, List<Guid> requiredPluginIDs)
    {
        // Appends without checking for an earlier registration of the same type.
        RtVisualizers.Add(new RtVisualizerRegistration { RequiredPluginIds = requiredPluginIDs, VisualiserType = visualiserType });
    }

    public void RegisterIndex(Type indexType)
    {
        // Types not derived from MotionObjectIndex are ignored without a log; the last valid call
        // wins.
        if (indexType.IsSubclassOf(typeof(MotionObjectIndex)))
        {
            MotionObjectIndexType = indexType;
        }
    }

    public void RegisterAnalyst(Type analystType)
    {
        // Keyed by Type.GUID, which the runtime supplies even when the type has no GuidAttribute;
        // a type already present is skipped without a log.
        if (typeof(IVideoAnalyst).IsAssignableFrom(analystType) &&
            !AnalystRegistrations.ContainsKey(analystType.GUID))
        {
            var dd = CreateDescriptor(analystType);
            // CreateDescriptor leaves Name null when neither GUI name attribute is present, and
            // such a type is dropped without a log.
            if (dd.Name == null)
            {
                return;
            }

            AnalystRegistrations.Add(analystType.GUID, dd);
        }
    }

    public void RegisterAnalystClient(Type analystClient)
    {
        // GetInterfaces includes interfaces inherited from base classes, so a subclass of a client
        // class also qualifies.
        if (analystClient.GetInterfaces().Contains(typeof(IVideoAnalystClient)) &&
            !AnalystClientRegistrations.ContainsKey(analystClient.GUID))
        {
            var dd = CreateDescriptor(analystClient);
            if (dd.Name == null)
            {
                return;
            }

            AnalystClientRegistrations.Add(analystClient.GUID, dd);
        }
    }

    public void RegisterLicenseController(Guid pluginId, IPluginLicenseController pluginLicenseController)
    {
        // Forwarded unchanged to the license registry.
        _licenseRegistry.RegisterController(pluginId, pluginLicenseController);
    }

    #region Регистрация в медиаконверторе

    public void RegisterEventToDtoConverter(Type eventType, IEventToDtoConverter converter)
    {
        // The first converter for an event type wins; later ones are logged as errors and dropped.
        if (EventToDtoConverters.ContainsKey(eventType))
        {
            ErrorLogger.LogError(string.Format("For event '{0}' JsonDtoConverter already registered ", eventType.FullName));
            return;
        }

        EventToDtoConverters.Add(eventType, converter);
    }

    #endregion Регистрация в медиаконверторе

    #region Регистрация sitemsСистема в SDK

    public void RegisterExternalSystem(Guid systemId, string systemName)
    {
        // Forwarded to the external system service; this host keeps no copy of the name.
        _externalSystemService.SetExternalSystemName(systemId, systemName);
    }

    public void RegisterExternalFaceProviderFactory(Guid systemId, IExternalFaceProviderFactory providerFactory)
    {
        // Forwarded to the external system service under the given system id.
        _externalSystemService.RegisterFaceProviderFactory(systemId, providerFactory);
    }

    public void RegisterExternalSystemSettingsControlFactory(Guid systemId, IExternalSystemSettingsControlFactory settingsControlFactory)
    {
        // Forwarded to the external system service under the given system id.
        _externalSystemService.RegisterSettingsControl(systemId, settingsControlFactory);
    }

    #endregion Регистрация в медиаконверторе

    #endregion IPluginHost Members

    /// <summary>
    /// Returns a new app info object on each call.
    /// </summary>
    public IPluginAppInfo GetAppInfo()
    { return new MacroscopPluginAppInfo(); }

    /// <summary>
    /// Reads attributes including inherited ones. Name stays null unless a localized or plain GUI
    /// name attribute is present; if both are, whichever GetCustomAttributes yields last wins, and
    /// that order isn't specified. PluginHasSettingsAttribute sets IsEnabled and
    /// PluginHasRequiredSettingsAttribute sets HasRequiredSettings.
    /// </summary>
    private static ObjectDescriptor CreateDescriptor(Type objectType)
    {
        object[] attributes = objectType.GetCustomAttributes(true);

        // Starts unnamed and with both flags false, so a missing attribute leaves these defaults.
        var descriptor = new ObjectDescriptor
        {
            Name = null,
            IsEnabled = false,
            HasRequiredSettings = false
        };

        foreach (object attr in attributes)
        {
            if (attr is PluginGUILocalizedNameAttribute)
            {
                descriptor.Name = LocalizationManager.Instance.Translate(((PluginGUILocalizedNameAttribute)attr).GUINameKey);
            }
            else if (attr is PluginGUINameAttribute)
            {
                descriptor.Name = ((PluginGUINameAttribute)attr).GUIName;
            }
            else if (attr is PluginHasSettingsAttribute)
            {
                descriptor.IsEnabled = true;
            }
            else if (attr is PluginHasRequiredSettingsAttribute)
            {
                descriptor.HasRequiredSettings = true;
            }
        }
        descriptor.ObjectType = objectType;
        return descriptor;
    }

    #region Методы регистрации событий и обработчиков событий

    /// <summary>
    /// Adds two checks before RegisterEvent: a type not derived from RawEvent is logged and
    /// skipped, while a missing EventSourceAttribute only produces an info note, and RegisterEvent
    /// then stores an empty source id.
    /// </summary>
    public void RegisterExternalEvent(Type eventType)
    {
        if (!eventType.IsSubclassOf(typeof(RawEvent)))
        {
            ErrorLogger.LogError("Тип события " + eventType.Name + " не унаследован от класса ChEv_External.");
            return;
        }

        if (!TypeExtensions.HasCustomAttribute(eventType, typeof(EventSourceAttribute)))
        {
            _eventRegistrationLogger.LogInfo($"{eventType.Name}: event source is not specified, permission management are unavailable for this event type.");
        }

        RegisterEvent(eventType);
    }

    /// <summary>
    /// Validation runs in order: a parseable GuidAttribute, an id not already in EventDescriptions,
    /// a database name of at most 30 characters with no space, and SerializableAttribute. Any
    /// failure logs and returns without storing anything. The event's own fields are then numbered
    /// after eight common columns.
    /// </summary>
    public void RegisterEvent(Type eventType)
    {
        string errorPrefix = $"Fail try register event: {eventType.Name}. ";

        object[] attributes = eventType.GetCustomAttributes(true);

        var eventId = Guid.Empty;
        string guiName = null;
        string databaseName = null;
        var isSerializable = false;

        // Defaults for missing attributes: empty tree path, nothing saved, very small generation
        // frequency.
        string[] treePath = new string[0];
        var saveMode = EventSaveMode.SaveNothing;
        var generationFrequency = EventGenerationFrequency.VerySmall;
        bool notUseInScenarios = false;

        // The source id stays empty unless EventSourceAttribute is present.
        bool isLocalOnly = false;
        var sourceId = Guid.Empty;

        EventSaveable saveable;

        foreach (object attr in attributes)
        {
            if (attr is System.Runtime.InteropServices.GuidAttribute)
            {
                // A malformed GUID string aborts the whole registration rather than falling back
                // to the type's GUID.
                if (!Guid.TryParse(((System.Runtime.InteropServices.GuidAttribute)attr).Value, out eventId))
                {
                    ErrorLogger.LogError(errorPrefix + "В атрибуте GuidAttribute задан неверный GUID.");
                    return;
                }
                continue;
            }

            // One EventSaveable attribute supplies save mode, optional table name and frequency
            // together.
            if (attr is EventSaveable)
            {
                saveable = (EventSaveable)attr;
                saveMode = saveable.SaveMode;
                databaseName = saveable.DatabaseUniqueName;
                generationFrequency = saveable.GenerationFrequency;
                continue;
            }

            if (attr is EventLocalizedName)
            {
                guiName = LocalizationManager.Instance.Translate(((EventLocalizedName)attr).Value);
                continue;
            }

            if (attr is SerializableAttribute)
            {
                isSerializable = true;
                continue;
            }

            if (attr is EventNotUseInScenarios)
            {
                notUseInScenarios = true;
                continue;
            }

            if (attr is EventTreePath)
            {
                treePath = ((EventTreePath)attr).SubClassNames;
                continue;
            }

            if (attr is EventLocalOnly)
            {
                isLocalOnly = true;
                continue;
            }

            if (attr is EventSourceAttribute)
            {
                sourceId = ((EventSourceAttribute)attr).SourceId;
                continue;
            }
        }

        // Without a GuidAttribute eventId keeps its initial value, so this test catches the
        // missing attribute.
        if (eventId == Guid.Empty)
        {
            ErrorLogger.LogError(errorPrefix + $"Событие {eventType.Name} не имеет атрибута GuidAttribute.");
            return;
        }

        // The check uses eventId while the final store uses eventType.GUID; the runtime reports
        // the GuidAttribute value as Type.GUID, so both are the same key.
        if (EventDescriptions.ContainsKey(eventId))
        {
            ErrorLogger.LogWarning(
                $"{errorPrefix} Событие {eventType.Name} конфликтует с другим событием, события имеют одинаковый GuidAttribute = {eventId}");
            return;
        }

        // Example: a table name of "motion_events" passes, "motion events" fails for its space,
        // and any name longer than 30 characters fails.
        if (databaseName != null)
        {
            if (databaseName.Length > 30 || databaseName.IndexOf(' ') != -1)
            {
                ErrorLogger.LogError(errorPrefix + "Неверное название таблицы в атрибуте EventDatabaseName.");
                return;
            }
        }

        if (!isSerializable)
        {
            ErrorLogger.LogError(errorPrefix + "Событие не имеет атрибута Serializable.");
            return;
        }

        // Of all the type's attributes, only the EventActionByDefault ones are passed to the
        // description.
        var description = new EventDescription(eventId, eventType,
            saveMode, guiName, databaseName, generationFrequency,
            attributes.Where(x => x is EventActionByDefault),
            notUseInScenarios,
            treePath, isLocalOnly, sourceId);

        #region additional actions after register new event type

        // Slots 0 to 7 are the common columns every event gets, and num ends at 8, the offset for
        // the event's own fields. The first four go to both the unified log and the event's own
        // table, the last four only to the unified log.
        int num = 0;
        description.FieldsDescription.Add(num++, new EventFieldDescription { Name = "timestmp", GUIName = Strings.Common.SDK.EventTimeColumn, Type = ArchiveDbDataType.DateTime, IsIndexable = true, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable | EventSaveOptions.SaveToSpecialTable });
        description.FieldsDescription.Add(num++, new EventFieldDescription { Name = "srcid", GUIName = Strings.Common.SDK.ChannelColumn, Type = ArchiveDbDataType.Guid, IsIndexable = true, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable | EventSaveOptions.SaveToSpecialTable });
        description.FieldsDescription.Add(num++, new EventFieldDescription { Name = "comment", GUIName = Strings.Common.SDK.CommentColumn, Type = ArchiveDbDataType.String, IsIndexable = false, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable | EventSaveOptions.SaveToSpecialTable });
        description.FieldsDescription.Add(num++, new EventFieldDescription { Name = "alarm", GUIName = Strings.Common.SDK.AlarmColumn, Type = ArchiveDbDataType.Int32, IsIndexable = false, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable | EventSaveOptions.SaveToSpecialTable });
        description.FieldsDescription.Add(num++, new EventFieldDescription { Name = "initiatortype", Type = ArchiveDbDataType.Int32, IsIndexable = true, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable });
        description.FieldsDescription.Add(num++, new EventFieldDescription { Name = "initiatorid", Type = ArchiveDbDataType.Guid, IsIndexable = true, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable });
        description.FieldsDescription.Add(num++, new EventFieldDescription { Name = "eventargs", Type = ArchiveDbDataType.Blob, IsIndexable = false, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable });
        description.FieldsDescription.Add(num++, new EventFieldDescription { Name = "eventtype", Type = ArchiveDbDataType.Guid, IsIndexable = true, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable });

        #endregion

        // Reads instance fields of every visibility; for base classes GetFields returns public,
        // protected and internal fields but not private ones.
        foreach (var fieldInfo in eventType.GetFields(System.Reflection.BindingFlags.Instance |
                                                     System.Reflection.BindingFlags.Public |
                                                     System.Reflection.BindingFlags.NonPublic))
        {
            #region reading attributes

            object[] fieldAttributes = fieldInfo.GetCustomAttributes(true);

            // Stays -1 unless EventFieldSaveableOrScenariesUsable sets it, and CheckFieldInfoName
            // rejects a negative order.
            int order = -1;

            var isSaveable = false;
            var isIndexable = false;
            string fieldGuiName = null;
            var onlyExactEquality = false;
            object defaultValue = null;
            Type enumType = null;

            var isUnifiedLogField = false;
            var isBitMaskEnum = false;
            var analystId = Guid.Empty;
            var isOptionalForReading = false;

            foreach (object attr in fieldAttributes)
            {
                // Only fields with this attribute get a description; it also supplies the order,
                // indexability and unified-log flag.
                if (attr is EventFieldSaveableOrScenariesUsable)
                {
                    isSaveable = true;
                    isIndexable = ((EventFieldSaveableOrScenariesUsable)attr).IsIndexable;
                    order = ((EventFieldSaveableOrScenariesUsable)attr).Order;
                    isUnifiedLogField = ((EventFieldSaveableOrScenariesUsable)attr).IsUnifiedLogField;
                }
                if (attr is EventFieldLocalizedName)
                {
                    fieldGuiName = LocalizationManager.Instance.Translate(((EventFieldLocalizedName)attr).Value);
                }
                else if (attr is EventFieldOptions)
                {
                    onlyExactEquality = ((EventFieldOptions)attr).OnlyExactEqualityComparer;
                    defaultValue = ((EventFieldOptions)attr).DefaultValue;
                }
                else if (attr is EventEnumDescriptionForIntField)
                {
                    enumType = ((EventEnumDescriptionForIntField)attr).EnumType;
                    // An enum marked [Flags] is recorded as a bit mask.
                    isBitMaskEnum = enumType.GetCustomAttributes(false).Any(x => x is FlagsAttribute);
                }
                else if (attr is EventGuidDescriptionForVideoAnalystZones)
                {
                    analystId = ((EventGuidDescriptionForVideoAnalystZones)attr).AnalystId;
                }
                else if (attr is EventFieldIsOptionalForReading)
                {
                    isOptionalForReading = true;
                }
            }
            #endregion reading attributes

            #region adding fieldDescriptions

            // Fields without the saveable attribute produce no description at all.
            if (isSaveable)
            {
                var field = fieldInfo;

                // One bad field aborts the whole event registration, not just that field, so the
                // event ends up absent from EventDescriptions.
                if (!CheckFieldInfoName(field, order, num, description, errorPrefix))
                {
                    return;
                }

                ArchiveDbDataType dataType;
                // Likewise, an unsupported field type returns out of RegisterEvent before the
                // event is stored.
                if (!TryGetFieldDataType(eventType, field, errorPrefix, enumType,
                                         isIndexable, fieldGuiName,
                                         analystId, out dataType))
                {
                    return;
                }

                // The column name is the field name lowered with the invariant culture, e.g. field
                // ObjectCount becomes objectcount.
                var fieldDescription = new EventFieldDescription
                {
                    Name = field.Name.ToLowerInvariant(),
                    FieldInfo = field,
                    GUIName = fieldGuiName,
                    Type = dataType,
                    IsIndexable = isIndexable,
                    SaveToUnifiedLog = isUnifiedLogField,
                    DefaultValue = defaultValue,
                    OnlyExactEqualityComparer = onlyExactEquality,
                    EnumDescription = enumType,
                    IsBitMaskEnum = isBitMaskEnum,
                    GuidDescriptionForVideoAnalystGuid = analystId,
                    IsOptionalForReading = isOptionalForReading
                };
                // The key is the declared order shifted past the common columns: order 0 lands at
                // 8, order 3 at 11.
                description.FieldsDescription.Add(order + num, fieldDescription);
            }

            #endregion adding fieldDescriptions
        }
        // Reached only when every saveable field passed its checks.
        EventDescriptions.Add(eventType.GUID, description);
    }

    /// <summary>
    /// Maps a field's CLR type to its archive column type and logs and returns false for anything
    /// not listed. An enum description is allowed only on int fields, strings and byte arrays can't
    /// be indexable, and a Guid field with a GUI name must also name an analyst. char[] maps to
    /// VarChar64, and List&lt;int&gt; maps to Int32 like a plain int.
    /// </summary>
    private bool TryGetFieldDataType(Type eventType, System.Reflection.FieldInfo field, string errorPrefix, Type enumType,
                                     bool isIndexable, string guiName, Guid analystId, out ArchiveDbDataType dataType)
    {
        // The out parameter has to be assigned before any early return.
        dataType = default(ArchiveDbDataType);
        if (field.FieldType != typeof(int) && enumType != null)
        {
            ErrorLogger.LogException(new Exception("EnumTypeIsNotInteger"), "Тип enum'a не соответствует!");
            return false;
        }
        if (field.FieldType == typeof(int))
        { dataType = ArchiveDbDataType.Int32; }
        else if (field.FieldType == typeof(bool))
        { dataType = ArchiveDbDataType.Bool; }
        else if (field.FieldType == typeof(long))
        { dataType = ArchiveDbDataType.Int64; }
        else if (field.FieldType == typeof(double))
        { dataType = ArchiveDbDataType.Double; }
        else if (field.FieldType == typeof(DateTime))
        { dataType = ArchiveDbDataType.DateTime; }
        else if (field.FieldType == typeof(string))
        {
            if (isIndexable) { ErrorLogger.LogError(errorPrefix + "Данный тип поля " + field.FieldType.Name + " не может индексироваться."); return false; }
            dataType = ArchiveDbDataType.String;
        }
        else if (field.FieldType == typeof(Guid))
        {
            dataType = ArchiveDbDataType.Guid;
            // Example: a Guid field with EventFieldLocalizedName but no
            // EventGuidDescriptionForVideoAnalystZones fails; with both, or with no GUI name, it
            // passes.
            if (!string.IsNullOrEmpty(guiName) && analystId == Guid.Empty)
            {
                ErrorLogger.LogError($"{errorPrefix}Данный тип поля {field.FieldType.Name} события {eventType} не может иметь аттрибут EventFieldLocalizedNameGUI и не иметь аттрибута EventGuidDescriptionForVideoAnalystZones.");
                return false;
            }
        }
        else if (field.FieldType == typeof(byte[]))
        {
            if (isIndexable) { ErrorLogger.LogError(errorPrefix + "Данный тип поля " + field.FieldType.Name + " не может индексироваться."); return false; }
            dataType = ArchiveDbDataType.Blob;
        }
        else if (field.FieldType == typeof(char[]))
        { dataType = ArchiveDbDataType.VarChar64; }
        else if (field.FieldType == typeof(List<int>))
        { dataType = ArchiveDbDataType.Int32; }
        else { ErrorLogger.LogError(errorPrefix + "Неподдерживаемый тип " + field.FieldType.Name + " поля " + field.Name + " класса."); return false; }
        return true;
    }

    /// <summary>
    /// Rejects a field name containing an underscore, a negative order, or a slot already taken at
    /// orderNum + shift. Example: with shift 8, two fields both declaring order 2 collide at key 10
    /// and the second fails; the logged number is the unshifted 2.
    /// </summary>
    private bool CheckFieldInfoName(System.Reflection.FieldInfo fieldInfo, int orderNum, int shift, EventDescription eventDiscription, string errorStr)
    {
        if (fieldInfo.Name.Contains('_'))
        {
            ErrorLogger.LogError($"{errorStr}Запрещается использовать нижнее подчеркивание в полях. Поле {fieldInfo.Name}.");
            return false;
        }
        if (orderNum < 0)
        {
            ErrorLogger.LogError($"{errorStr}Неверный порядковый номер поля {fieldInfo.Name}.");
            return false;
        }
        if (eventDiscription.FieldsDescription.ContainsKey(orderNum + shift))
        {
            ErrorLogger.LogError($"{errorStr}Порядковый номер поля ({orderNum}) {fieldInfo.Name} уже используется другим полем.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Builds an EventInitiatorDescription from the type's GuidAttribute, Serializable marker and
    /// fields. The type map is updated first and unconditionally, so it changes even when a later
    /// check fails. The id is compared with the ids in EventDescriptions, so an initiator can't
    /// share an id with a registered event. A second initiator type with the same Type.GUID makes
    /// the final Add throw.
    /// </summary>
    public void RegisterEventInitiator(Type eventInitiatorType, EventInitiatorTypes initiatorType)
    {
        EventInitiatorTypesMap[initiatorType] = eventInitiatorType;

        object[] attributes = eventInitiatorType.GetCustomAttributes(true);

        var initiatorId = Guid.Empty;
        var isSerializable = false;

        foreach (object attr in attributes)
        {
            if (attr is System.Runtime.InteropServices.GuidAttribute)
            {
                if (!Guid.TryParse(((System.Runtime.InteropServices.GuidAttribute)attr).Value, out initiatorId))
                {
                    ErrorLogger.LogError("Fail register event initiator. В атрибуте GuidAttribute задан неверный GUID.");
                    return;
                }
                continue;
            }

            if (attr is SerializableAttribute)
            {
                isSerializable = true;
                continue;
            }
        }

        if (initiatorId == Guid.Empty)
        {
            ErrorLogger.LogError("Fail register event initiator. " + $"Событие {eventInitiatorType.Name} не имеет атрибута GuidAttribute.");
            return;
        }

        if (EventDescriptions.ContainsKey(initiatorId))
        {
            ErrorLogger.LogWarning(
                $"{"Fail register event initiator. "} Событие {eventInitiatorType.Name} конфликтует с другим событием, события имеют одинаковый GuidAttribute = {initiatorId}");
            return;
        }

        if (!isSerializable)
        {
            ErrorLogger.LogError("Fail register event initiator. Событие не имеет атрибута Serializable.");
            return;
        }

        System.Reflection.FieldInfo[] fields = eventInitiatorType.GetFields(System.Reflection.BindingFlags.Instance |
                                             System.Reflection.BindingFlags.Public |
                                             System.Reflection.BindingFlags.NonPublic);

        // SortedDictionary enumerates by ascending order number, so unified-log columns come out
        // in declared order whatever the field declaration order.
        var fieldDescriptions = new SortedDictionary<int, EventInitiatorFieldDescription>();

        EventInitiatorFieldDescription initiatorTypeField = null;
        EventInitiatorFieldDescription initiatorIdField = null;

        for (int i = 0; i < fields.Length; i++)
        {
            object[] fieldAttributes = fields[i].GetCustomAttributes(true);

            var isUnifiedLogField = false;
            int order = -1;

            foreach (object attr in fieldAttributes)
            {
                if (attr is EventFieldSaveableOrScenariesUsable)
                {
                    order = (attr as EventFieldSaveableOrScenariesUsable).Order;
                    isUnifiedLogField = (attr as EventFieldSaveableOrScenariesUsable).IsUnifiedLogField;
                }
            }
            // Unified-log fields must declare an order; a field whose attribute doesn't set the
            // unified-log flag isn't checked here.
            if (isUnifiedLogField && order < 0)
            {
                ErrorLogger.LogError("Fail register event initiator.  в описании поля инициатора не указан порядковый номер поля");
                return;
            }

            var field = fields[i];

            if (isUnifiedLogField)
            {
                ArchiveDbDataType dataType;

                // Same type mapping as TryGetFieldDataType, without its enum, indexing and analyst
                // checks.
                if (field.FieldType == typeof(int))
                { dataType = ArchiveDbDataType.Int32; }
                else if (field.FieldType == typeof(bool))
                { dataType = ArchiveDbDataType.Bool; }
                else if (field.FieldType == typeof(long))
                { dataType = ArchiveDbDataType.Int64; }
                else if (field.FieldType == typeof(double))
                { dataType = ArchiveDbDataType.Double; }
                else if (field.FieldType == typeof(DateTime))
                { dataType = ArchiveDbDataType.DateTime; }
                else if (field.FieldType == typeof(string))
                { dataType = ArchiveDbDataType.String; }
                else if (field.FieldType == typeof(Guid))
                { dataType = ArchiveDbDataType.Guid; }
                else if (field.FieldType == typeof(byte[]))
                { dataType = ArchiveDbDataType.Blob; }
                else if (field.FieldType == typeof(char[]))
                { dataType = ArchiveDbDataType.VarChar64; }
                else if (field.FieldType == typeof(List<int>))
                { dataType = ArchiveDbDataType.Int32; }
                else { ErrorLogger.LogError("Fail register event initiator. Неподдерживаемый тип " + field.FieldType.Name + " поля " + field.Name + " класса."); return; }
                // ToLower here uses the current culture.
                var fieldDescription = new EventInitiatorFieldDescription(field.Name.ToLower(), dataType, field);

                // Two unified-log fields with the same order abort the whole initiator
                // registration.
                if (fieldDescriptions.ContainsKey(order))
                {
                    ErrorLogger.LogError("Fail register event initiator. Порядковый номер поля уже существует.");
                    return;
                }
                fieldDescriptions.Add(order, fieldDescription);
            }
            else
            {
                // Other fields are matched by exact name; these two are described as Int32 and
                // Guid columns and stay null in the description when the type lacks them.
                if (field.Name == "EventInitiatorType")
                {
                    initiatorTypeField = new EventInitiatorFieldDescription(field.Name, ArchiveDbDataType.Int32, field);
                }
                else if (field.Name == "EventInitiatorId")
                {
                    initiatorIdField = new EventInitiatorFieldDescription(field.Name, ArchiveDbDataType.Guid, field);
                }
            }
        }

        var description = new EventInitiatorDescription(initiatorId, eventInitiatorType, fieldDescriptions, initiatorTypeField,
            initiatorIdField);
        // Keyed by Type.GUID, which equals the GuidAttribute value checked above.
        EventInitiatorDescriptions.Add(eventInitiatorType.GUID, description);
    }

    /// <summary>
    /// Reads attributes as CreateDescriptor does but ignores PluginHasRequiredSettingsAttribute, so
    /// HasRequiredSettings stays false. Only EventProcessor subclasses not yet registered by
    /// Type.GUID are considered, and one without a GUI name is dropped silently.
    /// </summary>
    public void RegisterEventProcessor(Type eventProcessorType)
    {
        ObjectDescriptor descriptor;

        if (eventProcessorType.IsSubclassOf(typeof(EventProcessor)) &&
            !EventProcessorRegistrations.ContainsKey(eventProcessorType.GUID))
        {
            object[] attributes = eventProcessorType.GetCustomAttributes(true);
            descriptor = new ObjectDescriptor
            {
                Name = null,
                IsEnabled = false,
                HasRequiredSettings = false
            };
            foreach (object attr in attributes)
            {
                if (attr is PluginGUILocalizedNameAttribute)
                {
                    descriptor.Name = LocalizationManager.Instance.Translate(((PluginGUILocalizedNameAttribute)attr).GUINameKey);
                }
                else if (attr is PluginGUINameAttribute)
                {
                    descriptor.Name = ((PluginGUINameAttribute)attr).GUIName;
                }
                else if (attr is PluginHasSettingsAttribute)
                {
                    descriptor.IsEnabled = true;
                }
            }
            if (descriptor.Name == null)
                return;
            descriptor.ObjectType = eventProcessorType;
            EventProcessorRegistrations.Add(eventProcessorType.GUID, descriptor);
        }
    }

    /// <summary>
    /// Unlike most registration methods this throws InvalidOperationException on a type that
    /// doesn't implement IEventProcessorConfigurator or on a processor GUID already mapped; a
    /// missing GUI name still returns silently. The key is the processor GUID passed in, so the
    /// configurator is looked up by its processor.
    /// </summary>
    public void RegisterEventProcessorConfigurator(Guid eventProcessorGuid, Type eventProcessorConfiguratorType)
    {
        if (!typeof(IEventProcessorConfigurator).IsAssignableFrom(eventProcessorConfiguratorType))
            throw new InvalidOperationException(string.Format("RegisterEventProcessorConfigurator. Registering type {0} does not implement {1}", eventProcessorConfiguratorType, typeof(IEventProcessorConfigurator)));
        if (EventProcessorConfiguratorMap.ContainsKey(eventProcessorGuid))
            throw new InvalidOperationException(string.Format("RegisterEventProcessorConfigurator. Already registered {0} with id {1}", eventProcessorConfiguratorType, eventProcessorGuid));
        object[] attributes = eventProcessorConfiguratorType.GetCustomAttributes(true);
        var descriptor = new ObjectDescriptor
        {
            Name = null,
            IsEnabled = false,
            HasRequiredSettings = false
        };
        foreach (object attr in attributes)
        {
            if (attr is PluginGUILocalizedNameAttribute)
            {
                descriptor.Name = LocalizationManager.Instance.Translate(((PluginGUILocalizedNameAttribute)attr).GUINameKey);
            }
            else if (attr is PluginGUINameAttribute)
            {
                descriptor.Name = ((PluginGUINameAttribute)attr).GUIName;
            }
            else if (attr is PluginHasSettingsAttribute)
            {
                descriptor.IsEnabled = true;
            }
        }
        if (descriptor.Name == null)
            return;
        descriptor.ObjectType = eventProcessorConfiguratorType;
        EventProcessorConfiguratorMap.Add(eventProcessorGuid, descriptor);
    }

    #endregion Методы регистрации событий и обработчиков событий

    #region Методы регистрации компонентов закладки действия.

    public void RegisterExternalAction(Type actionType)
    {
        // Types not derived from ExternalAction are ignored silently; the check uses Type.GUID,
        // which matches the GuidAttribute key RegisterAction files server actions under.
        if (actionType.IsSubclassOf(typeof(ExternalAction)) &&
            !ServerActionTypes.ContainsKey(actionType.GUID))
        {
            RegisterAction(actionType);
        }
    }

    public void RegisterMenuItem(Type menuItemType, List<Guid> requiredPluginIDs)
    {
        // The first registration per Type.GUID wins; later ones, even with different plugin lists,
        // are ignored.
        if (!MenuItemRegistrations.ContainsKey(menuItemType.GUID))
        {
            MenuItemRegistrations.Add(menuItemType.GUID,
                new MenuItemRegistration { RequiredPluginIds = requiredPluginIDs, MenuItemType = menuItemType });
        }
    }

    public void RegisterInputControllerService(Type serviceType)
    {
        // CreateInputControllerService finds services by Type.GUID, hence the GuidAttribute
        // requirement. Repeats aren't filtered, so a type registered twice is created twice by
        // CreateAllInputControllerServices.
        if (!serviceType.GetCustomAttributes(true).Any(x => x is System.Runtime.InteropServices.GuidAttribute))
        {
            ErrorLogger.LogError("Невозможно зарегистрировать сервис, т.к. у него остуствует GUID");
            return;
        }

        _inputControllerServiceTypes.Add(serviceType);
    }

    /// <summary>
    /// Reads the action's attributes and files an ActionDescription under the parsed GuidAttribute
    /// in the server or client table. A GUI name and Serializable are required, and a malformed
    /// GUID aborts; each failure is logged. A GUID already in the chosen table makes Dictionary.Add
    /// throw ArgumentException.
    /// </summary>
    public void RegisterAction(Type actionType)
    {
        string guiName = null;

        object[] attributes = actionType.GetCustomAttributes(true);

        var isSerializable = false;
        var actionId = Guid.Empty;
        var needsEventArgument = false;
        var isClientAction = false;
        // Actions are usable in scenarios unless ActionNotUsedInScenarios is present.
        var usedInScenarios = true;

        foreach (object attr in attributes)
        {
            if (attr is ActionGUILocalizedName)
            {
                guiName = LocalizationManager.Instance.Translate(((ActionGUILocalizedName)attr).Value);
            }
            else if (attr is ActionGUIName)
            {
                guiName = ((ActionGUIName)attr).Value;
            }
            else if (attr is SerializableAttribute)
            {
                isSerializable = true;
            }
            else if (attr is System.Runtime.InteropServices.GuidAttribute)
            {
                if (!Guid.TryParse(((System.Runtime.InteropServices.GuidAttribute)attr).Value, out actionId))
                {
                    ErrorLogger.LogError("Fail register action.В атрибуте GuidAttribute задан неверный GUID.");
                    return;
                }
            }
            else if (attr is ActionNeedsEventArgument)
            {
                needsEventArgument = true;
            }
            else if (attr is ActionTargetHost)
            {
                // Any other target, or no ActionTargetHost at all, leaves the action on the server
                // side.
                isClientAction = ((ActionTargetHost)attr).Target == ActionTarget.Client;
            }
            else if (attr is ActionNotUsedInScenarios)
            {
                usedInScenarios = false;
            }
        }

        // Either ActionGUILocalizedName or ActionGUIName satisfies this check.
        if (guiName == null)
        {
            ErrorLogger.LogError("Fail register action.Действие не имеет атрибута ActionGUIName.");
            return;
        }

        if (!isSerializable)
        {
            ErrorLogger.LogError("Fail register action.Действие не имеет атрибута Serializable.");
            return;
        }

        var description = new ActionDescription(actionType, guiName, needsEventArgument, usedInScenarios);

        if (!isClientAction)
        {
            ServerActionTypes.Add(actionId, description);
        }
        else
        {
            ClientActionTypes.Add(actionId, description);
        }
    }

    public void RegisterSearchProvider(Type searchProviderType, List<Guid> reqPlugins)
    {
        if (!SearchProviderRegistrations.ContainsKey(searchProviderType.GUID))
        {
            // One descriptor instance is shared by every plugin id it is filed under, and only
            // ObjectType is set on it.
            var descriptor = new ObjectDescriptor { ObjectType = searchProviderType };

            // The provider is keyed by each required plugin id, not by its own GUID. A plugin id
            // that is already registered keeps its first provider. An empty list registers
            // nothing.
            foreach (Guid req in reqPlugins)
            {
                if (!SearchProviderRegistrations.ContainsKey(req))
                {
                    SearchProviderRegistrations.Add(req, descriptor);
                }
            }
        }
    }

    public void RegisterCameraFieldOfViewPictureProvider(Type cameraFovPictureProviderType)
    {
        // Only the type is recorded; name and flags keep their defaults.
        var descriptor = new ObjectDescriptor
        {
            ObjectType = cameraFovPictureProviderType
        };

        if (!CameraFovProviderRegistrations.ContainsKey(cameraFovPictureProviderType.GUID))
        {
            CameraFovProviderRegistrations.Add(cameraFovPictureProviderType.GUID, descriptor);
        }
    }
    #endregion Методы регистрации компонентов закладки действия.

    #region Создание сервисов и компонентов RTFR

    /// <summary>
    /// Returns a service only when the channel is non-null and configured, its device type is
    /// known, and every enabled stream's format has a registered component; otherwise, or when the
    /// factory throws (logged), it returns null.
    /// </summary>
    public ICameraServiceProvider ConstructCameraService(SecChannel chDef)
    {
        if (chDef != null && chDef.IsConfigured && RtfrReferences.ContainsKey(chDef.DevTypeId))
        {
            var rtfrRefs = RtfrReferences[chDef.DevTypeId];

            // Example: enabled streams in formats F1 and F2 need both in rtfrRefs; disabled
            // streams aren't checked, and a channel with no enabled stream passes because All is
            // true on an empty sequence.
            if (chDef.StreamsSettings.Where(x => x.Value.IsEnabled).All(x => rtfrRefs.ContainsKey(chDef.StreamsSettings[x.Key].Parameters.StreamFormat)))
            {
                try
                {
                    // RtfrReferences only gets a key in RegisterDevType, which also makes sure
                    // DevTypeRegistrations has it, so this lookup finds the entry.
                    return DevTypeRegistrations[chDef.DevTypeId].GetCameraService(chDef.ExtractConnectionParameters(),
                                                                                  chDef.ExtractSubStreamParameters());
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogException(ex, "Ошибка при создании компонента RTFR устройства.");
                }
            }
        }

        return null;
    }

    #endregion Создание сервисов и компонентов RTFR

    #region Сервисы обработки входных воздействий

    public IEnumerable<IInputControllerService> CreateAllInputControllerServices()
    {
        // Creates a new instance of every registered type on each call; ToList runs the
        // constructors now, so a failing constructor throws from this call rather than during
        // later enumeration.
        return _inputControllerServiceTypes.Select(serviceType => (IInputControllerService)Activator.CreateInstance(serviceType)).ToList();
    }

    public IInputControllerService CreateInputControllerService(Guid serviceId)
    {
        // Matches by Type.GUID and takes the first match; an unknown id yields null.
        var serviceType = _inputControllerServiceTypes.FirstOrDefault(type => type.GUID == serviceId);
        return serviceType != null ? (IInputControllerService)Activator.CreateInstance(serviceType) : null;
    }

    #endregion Сервисы обработки входных воздействий

    private MotionObjectIndex CreateMotionObjectIndex()
    {
        if (MotionObjectIndexType != null)
        {
            // Passing null arguments selects the parameterless constructor.
            return Activator.CreateInstance(MotionObjectIndexType, null) as MotionObjectIndex;
        }
        return null;
    }

    /// <summary>
    /// Returns null both when no index type is registered and when Deserialize reports failure, so
    /// a caller can't tell the two apart.
    /// </summary>
    public MotionObjectIndex DeserializeMotionObjectIndex(byte[] data)
    {
        var index = CreateMotionObjectIndex();
        if (index != null && index.Deserialize(data))
        {
            return index;
        }
        return null;
    }

    #region descriptions

    /// <summary>
    /// A value type, so each copy read from MenuItemRegistrations is separate, though copies share
    /// the same RequiredPluginIds list.
    /// </summary>
    public struct MenuItemRegistration
    {
        public List<Guid> RequiredPluginIds;
        public Type MenuItemType;
    }

    /// <summary>
    /// A value type like MenuItemRegistration; copies in RtVisualizers share their
    /// RequiredPluginIds list with the caller's argument.
    /// </summary>
    public struct RtVisualizerRegistration
    {
        public List<Guid> RequiredPluginIds;
        public Type VisualiserType;
    }

    #endregion descriptions
}
