/*
 * Collects what plugins and the built-in code register (device types, media stream formats,
 * events, event initiators, actions, analysts, event processors, menu items, visualizers, search
 * and picture providers, input controller services) into public dictionaries and lists that other
 * code reads. Most Register methods read attributes from the given type through reflection, check
 * them, and then either store a descriptor or log an error and return; RegisterDevType and
 * RegisterEventProcessorConfigurator throw instead. The constructor registers the built-in events,
 * initiators and actions first, so those entries take their keys before any plugin does. The
 * factory methods build instances only from what earlier Register calls stored. Plugins are
 * created by type or by scanning an assembly, and each one receives this host in its Initialize
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Events;
using Gardalor.Rest;
using Gardalor.Server;
using Gardalor.InputControllers;
using Gardalor.IpDevices.Registration;
using Gardalor.IpDevices.Util;
using Gardalor.ClientServer;
using Gardalor.ClientServer.Watchdog;
using Gardalor.Config;
using Gardalor.Events.Dto;
using System.Xml.Serialization;
using Gardalor.ExternalSystemSync;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.SaveableEvents.UserActions;
using Gardalor.Archiving;
using Gardalor.Action_;
using Gardalor.PluginsLicensing;
using Gardalor.CloudProviding;
using System.Net.Http.Headers;
using Gardalor.IpDevices;
using Localization;
/// <summary>
/// All registration state lives in instance fields of this class. Registrations made through one
/// host instance are therefore visible only through that same instance. No member takes a lock.
/// </summary>
public class PluginHost : IService, IPluginHost
{
    /// <summary>
    /// These four collaborators come from the caller, and the matching Register and Get methods
    /// pass arguments to them or return them unchanged. REST resolvers, license controllers,
    /// external systems and the external frames provider are therefore not stored in this class.
    /// </summary>
    readonly IRestResolverRegistry _restResolverRegistry;
    readonly IPluginLicenseRegistry _licenseRegistry;
    readonly IExternalSystemRegistrar _externalSystemRegistrar;
    readonly IExternalBinaryFramesProvider _externalBinaryFramesProvider;
    
    /// <summary>
    /// RegisterMotionDetector and RegisterIndex set these fields. Each call overwrites the value,
    /// so the last accepted registration wins. They stay null until a matching type arrives, and
    /// IsMotionDetectorMissing and CreateMotionObjectIndex test for that null.
    /// </summary>
    public Type PluginMotionDetectorType, MotionDetectorType, MotionObjectIndexType;
    /// <summary>
    /// Holds the type and the plugin id list exactly as they were passed to RegisterMenuItem. It is
    /// stored in MenuItems under the type's GUID.
    /// </summary>
    public struct MenuItemEntry { public List<Guid> RequiredPluginIds; public Type MenuItemType; }
    /// <summary>
    /// Built by RegisterRTVisualizer and appended to RTVisualizers. No key is involved, so the same
    /// visualizer type can appear more than once.
    /// </summary>
    public struct RTVisualizerEntry { public List<Guid> RequiredPluginIds; public Type VisualizerType; }
    /// <summary>
    /// Created once in the constructor. PluginHostFactory2 and CreatePluginHostFabric both return
    /// this same instance.
    /// </summary>
    readonly PluginHostFactory _pluginHostFactory;
    /// <summary>
    /// Created in the constructor as a ProductGuidCatalog and exposed through the Services
    /// property.
    /// </summary>
    readonly IEntityIdQuery _entityIdQuery;
    /// <summary>
    /// Keyed by event type. RegisterEventToDtoConverter keeps the first converter for a type and
    /// logs any later one. The constructor puts the converter for ArchiveRecChangedEvent here.
    /// </summary>
    public readonly Dictionary<Type, IEventToDtoConverter> EventToDtoConverters = new Dictionary<Type, IEventToDtoConverter>();
    /// <summary>
    /// RegisterExternalEvent is the only member that uses this logger. It writes an info line when
    /// an external event lacks EventSourceAttribute.
    /// </summary>
    private readonly IMcLogger _eventRegistrationLogger = LogHost.GetLogger2("EventRegistration");

    /// <summary>
    /// Maps a device type guid to its alternative guids. RegisterDevType fills it only when
    /// DeviceAlternativeGuids is non-null, and the first registration for a guid is kept.
    /// </summary>
    public readonly Dictionary<Guid, Guid[]> DeviceAlternativeGuids = new Dictionary<Guid, Guid[]>();

    /// <summary>
    /// Keyed by DeviceTypeGuid, with the first registration kept. ConstructCameraService calls
    /// GetCameraService on the entry it finds here.
    /// </summary>
    public Dictionary<Guid, DevType_RegInfo> DevTypes = new Dictionary<Guid, DevType_RegInfo>();
    /// <summary>
    /// For each device type, maps a stream format to its MediaStream_RegInfo. RegisterDevType
    /// creates an empty inner map and RegisterMediaStreamInfo fills it. ConstructCameraService
    /// needs the format of every enabled stream to be present here.
    /// </summary>
    public Dictionary<Guid, Dictionary<VideoStreamFormats, MediaStream_RegInfo>> RtfrReferences = new Dictionary<Guid, Dictionary<VideoStreamFormats, MediaStream_RegInfo>>();
    /// <summary>
    /// Maps a brand name to the device type guids registered under it, in registration order. The
    /// list is created when the first type of that brand is registered.
    /// </summary>
    public Dictionary<string, List<Guid>> DeviceTypesByBrand = new Dictionary<string, List<Guid>>();
    /// <summary>
    /// Model name per device type guid. It is written in the same guarded block as RtfrReferences,
    /// so each guid gets exactly one name.
    /// </summary>
    public Dictionary<Guid, string> DeviceModelNames = new Dictionary<Guid, string>();
    /// <summary>
    /// Only holds device types whose resolution list is non-empty. A device type without
    /// resolutions has no key here, rather than an empty list.
    /// </summary>
    public Dictionary<Guid, List<Resolution>> DeviceResolutions = new Dictionary<Guid, List<Resolution>>();

    /// <summary>
    /// The same PanoramicMode array is stored under the main device type guid and under each
    /// alternative guid. This lets a lookup by any of those guids find it.
    /// </summary>
    public Dictionary<Guid, PanoramicMode[]> PanoramicModes = new Dictionary<Guid, PanoramicMode[]>();

    /// <summary>
    /// Keyed by the analyst type's GUID. A type gets an entry only when CreatePluginDescriptor
    /// finds a GUI name for it.
    /// </summary>
    public Dictionary<Guid, PropertyDescriptorInfo> VideoAnalysts = new Dictionary<Guid, PropertyDescriptorInfo>();

    /// <summary>
    /// Filled in the same way as VideoAnalysts, from RegisterAnalystClient.
    /// </summary>
    public Dictionary<Guid, PropertyDescriptorInfo> VideoAnalystClients = new Dictionary<Guid, PropertyDescriptorInfo>();

    /// <summary>
    /// Keyed by the processor type's GUID. It holds only types that derive from EventProcessor and
    /// carry a GUI name attribute.
    /// </summary>
    public Dictionary<Guid, PropertyDescriptorInfo> EventProcessors = new Dictionary<Guid, PropertyDescriptorInfo>();

    /// <summary>
    /// Keyed by the event processor guid given to RegisterEventProcessorConfigurator, not by the
    /// configurator type's GUID. Each processor can therefore have one configurator.
    /// </summary>
    public Dictionary<Guid, PropertyDescriptorInfo> EventProcessorConfiguratorMap = new Dictionary<Guid, PropertyDescriptorInfo>();
    /// <summary>
    /// Keyed by eventType.GUID. Type.GUID returns the GuidAttribute value when one is present, so
    /// this key equals the guid that RegisterEvent parses and checks for duplicates.
    /// </summary>
    public Dictionary<Guid, EventDescription> EventDescriptions = new Dictionary<Guid, EventDescription>();
    /// <summary>
    /// Filled by RegisterEventInitiator and keyed by the initiator type's GUID.
    /// </summary>
    public Dictionary<Guid, EventInitiatorDescription> EventInitiatorDescriptions = new Dictionary<Guid, EventInitiatorDescription>();
    /// <summary>
    /// Maps an initiator kind to its type. RegisterEventInitiator sets the entry before it checks
    /// any attribute, and overwrites it on each call for the same kind.
    /// </summary>
    public Dictionary<EventInitiatorTypes, Type> EventInitiatorTypesMap = new Dictionary<EventInitiatorTypes, Type>();

    /// <summary>
    /// RegisterAction puts an action here unless it carries ActionTargetHost with Target set to
    /// Client. The key is the action's GuidAttribute value.
    /// </summary>
    public Dictionary<Guid, ActionDescription> ServerActionTypes = new Dictionary<Guid, ActionDescription>();
    /// <summary>
    /// Holds the actions whose ActionTargetHost target is Client. The key is the same GuidAttribute
    /// value as for server actions.
    /// </summary>
    public Dictionary<Guid, ActionDescription> ClientActionTypes = new Dictionary<Guid, ActionDescription>();

    /// <summary>
    /// The constructor fills this list with the non-abstract exported subclasses of ActionTypeBase,
    /// sorted by their ActionGUIPriority.
    /// </summary>
    public List<Type> ActionTypes = new List<Type>();

    /// <summary>
    /// Each value carries only ValueType, the provider type; its name and flags keep their
    /// defaults. Every required plugin id of one call shares the same descriptor object.
    /// </summary>
    public readonly Dictionary<Guid, PropertyDescriptorInfo> SearchProviders = new Dictionary<Guid, PropertyDescriptorInfo>();

    /// <summary>
    /// Keyed by the provider type's GUID, with the first registration kept. Each descriptor holds
    /// only ValueType.
    /// </summary>
    public readonly Dictionary<Guid, PropertyDescriptorInfo> CameraFovPictureProviders = new Dictionary<Guid, PropertyDescriptorInfo>();

    /// <summary>
    /// Keyed by the menu item type's GUID, with the first registration kept.
    /// </summary>
    public Dictionary<Guid, MenuItemEntry> MenuItems = new Dictionary<Guid, MenuItemEntry>();
    /// <summary>
    /// Holds the types accepted by RegisterInputControllerService. Duplicates are allowed. The
    /// types are created with Activator.CreateInstance(Type), which needs a public parameterless
    /// constructor.
    /// </summary>
    private readonly List<Type> _inputControllerServiceTypes = new List<Type>();
    /// <summary>
    /// Kept in registration order without a duplicate check.
    /// </summary>
    public List<RTVisualizerEntry> RTVisualizers = new List<RTVisualizerEntry>();

    /// <summary>
    /// GetLocalizationManager returns this single adapter. The descriptor builders in this class
    /// call LocalizationManager.Instance directly instead.
    /// </summary>
    private readonly LocalizationManagerAdapter _localizationManager = new LocalizationManagerAdapter();


    /// <summary>
    /// Registers the built-in events, initiators and actions before any plugin can register. For
    /// event and initiator types, a duplicate guid or invalid attributes are logged and skipped, so
    /// a faulty built-in type just leaves no entry and does not stop construction.
    /// </summary>
    public PluginHost(IRestResolverRegistry restResolverRegistry, IPluginLicenseRegistry licenseRegistry, IExternalSystemRegistrar externalSystemRegistrar, IExternalBinaryFramesProvider externalBinaryFramesProvider)
    {
        // These two are created here instead of being passed in, so every host instance gets its
        // own factory and catalog.
        _pluginHostFactory = new PluginHostFactory();
        _entityIdQuery = new ProductGuidCatalog();

        _restResolverRegistry = restResolverRegistry;
        _licenseRegistry = licenseRegistry;
        _externalSystemRegistrar = externalSystemRegistrar;
        _externalBinaryFramesProvider = externalBinaryFramesProvider;

        // Each RegisterEvent call reads the type's GuidAttribute, Serializable, save and field
        // attributes. When two types share a guid, the one registered first keeps the entry.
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

        // Each call records the initiator type for its EventInitiatorTypes value and builds its
        // column description.
        RegisterEventInitiator(typeof(ExternalEventInitiator), EventInitiatorTypes.External);
        RegisterEventInitiator(typeof(ScenarioEventInitiator), EventInitiatorTypes.Scenario);
        RegisterEventInitiator(typeof(UserScenarioEventInitiator), EventInitiatorTypes.UserScenario);
        RegisterEventInitiator(typeof(SchedulerEventInitiator), EventInitiatorTypes.Scheduler);
        RegisterEventInitiator(typeof(SystemEventInitiator), EventInitiatorTypes.System);
        RegisterEventInitiator(typeof(UserInitiator), EventInitiatorTypes.User);

        // The order between these groups only matters when two types share a guid, because the
        // earlier call keeps the entry.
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
        RegisterEvent(typeof(EpisodeUploadCompletedEvent));
        RegisterEvent(typeof(EpisodeUploadFailedEvent));
        RegisterEvent(typeof(EpisodeCreatedEvent));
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
        RegisterEvent(typeof(UserScenariosEvent));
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
        RegisterEvent(typeof(AcceptedSslCertificateEvent));
        RegisterEvent(typeof(CloseClientEvent));
        RegisterEvent(typeof(ChangeUserPasswordFromClientEvent));
        RegisterEvent(typeof(LostAlarmEvent));
        RegisterEvent(typeof(NewAlarmEvent));
        RegisterEvent(typeof(ReLoginEvent));
        RegisterEvent(typeof(MotionObjectClustersEvent));
        RegisterEvent(typeof(KeepAliveEvent));
        RegisterEvent(typeof(MotionStartEvent));
        RegisterEvent(typeof(MotionEndEvent));
        RegisterEvent(typeof(HttpRequestEvent));
        RegisterEvent(typeof(PluginTrialLicenseExpiringEvent));

        // RegisterAction files each action under ServerActionTypes or ClientActionTypes by its
        // target. It uses Dictionary.Add, so two actions with the same guid in the same table
        // throw an ArgumentException and stop the constructor.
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
        // These two watchdog events are registered among the actions. That placement affects only
        // which type wins a guid collision.
        RegisterEvent(typeof(WatchdogNotRespondEvent));
        RegisterEvent(typeof(WatchdogResetInvokedEvent));
        RegisterAction(typeof(AddToEventsLogAction));

        // This is the only converter the constructor registers. Plugins add more through
        // RegisterEventToDtoConverter, and a second converter for the same event type is logged
        // and ignored.
        var archiveRecChangedConverter = new ArchiveRecChangedEventConverter();
        RegisterEventToDtoConverter(typeof(ArchiveRecChangedEvent), archiveRecChangedConverter);

        // Enumerable.First throws when a type has no ActionGUIPriority attribute, so every
        // non-abstract exported subclass of ActionTypeBase must carry one or the constructor
        // fails. OrderBy is stable, so types with equal priority keep the order from
        // GetExportedTypes.
        foreach (var actionType in (System.Reflection.Assembly.GetAssembly(typeof(ActionTypeBase)).GetExportedTypes().Where(x => !x.IsAbstract && x.IsSubclassOf(typeof(ActionTypeBase)))).OrderBy(x => ((ActionGUIPriority)x.GetCustomAttributes(true).First(y => y is ActionGUIPriority)).Priority))
        {
            ActionTypes.Add(actionType);
        }
    }

    /// <summary>
    /// Only MotionDetectorType counts here. A registered MotionDetectorAdapter subclass sets
    /// PluginMotionDetectorType and leaves this property true.
    /// </summary>
    public bool IsMotionDetectorMissing { get { return MotionDetectorType == null; } }


    /// <summary>
    /// Returns a new JsonHelper on every call.
    /// </summary>
    public IJsonConverter GetJsonConverter()
    {
        return new JsonHelper();
    }

    /// <summary>
    /// Returns a new log manager named "DevCon" on every call, separate from the "Plugin" manager
    /// that GetLogManager returns.
    /// </summary>
    public IMcLogMgr GetCamerasLogManager()
    {
        return new ProgramLogManager("DevCon");
    }

    /// <summary>
    /// Every call returns the same adapter instance, created with the host.
    /// </summary>
    public ILocalizationManager GetLocalizationManager()
    {
        return _localizationManager;
    }
    
    /// <summary>
    /// Hands back the provider given to the constructor.
    /// </summary>
    public IExternalBinaryFramesProvider GetExternalBinaryFramesProvider()
    {
        return _externalBinaryFramesProvider;
    }

    /// <summary>
    /// The internal accessor for the factory. CreatePluginHostFabric returns it under its public
    /// interface type.
    /// </summary>
    internal PluginHostFactory PluginHostFactory2
    {
        get { return _pluginHostFactory; }
    }

    /// <summary>
    /// Exposes the catalog built in the constructor under its IEntityIdQuery interface.
    /// </summary>
    public IEntityIdQuery Services
    {
        get { return _entityIdQuery; }
    }

    /// <summary>
    /// Returns the same factory instance on every call.
    /// </summary>
    public IPluginHostFactory CreatePluginHostFabric()
    {
        return PluginHostFactory2;
    }

    /// <summary>
    /// Returns a new log manager named "Plugin" on every call.
    /// </summary>
    public IMcLogMgr GetLogManager()
    {
        return new ProgramLogManager("Plugin");
    }

    /// <summary>
    /// The generic constraint only requires IRestResourcesResolver. The instance goes straight to
    /// the injected registry without any check here.
    /// </summary>
    public void RegisterRestResourcesResolverInstance<TRestResourcesFactory>(TRestResourcesFactory restResourcesFactory) where TRestResourcesFactory : IRestResourcesResolver
    {
        _restResolverRegistry.AddResolver(restResourcesFactory);
    }

    /// <summary>
    /// Each store is guarded by ContainsKey, so a second call with the same DeviceTypeGuid keeps
    /// the first values. For example, type A registered with alternatives B and C and modes M gives
    /// PanoramicModes the entries A, B and C, all pointing to M. A later call for A with other
    /// modes changes none of them.
    /// </summary>
    public void RegisterDevType(DevType_RegInfo regInfo)
    {
        if (!DevTypes.ContainsKey(regInfo.DeviceTypeGuid))
        {
            DevTypes.Add(regInfo.DeviceTypeGuid, regInfo);
        }

        // Alternative guids are stored only when the array is non-null, and only for the first
        // registration of the device type.
        if (regInfo.DeviceAlternativeGuids != null)
        {
            if (!DeviceAlternativeGuids.ContainsKey(regInfo.DeviceTypeGuid))
            {
                DeviceAlternativeGuids.Add(regInfo.DeviceTypeGuid, regInfo.DeviceAlternativeGuids);
            }
        }

        // The exception below is thrown after DevTypes and DeviceAlternativeGuids have already
        // been updated. A failing call therefore leaves those two dictionaries changed, while
        // RtfrReferences and the brand, name and resolution maps stay untouched.
        if (regInfo.PanoramicModes != null)
        {
            foreach (var PanoramicMode in regInfo.PanoramicModes)
            {
                if (!PanoramicMode.GetType().GetCustomAttributes(true).Any(x => x is SerializableAttribute))
                {
                    throw new Exception("You can not register panoramic mode without SERIALIZABLEATITRIBUTE attribute");
                }
            }

            // Alternative guids get their own entries with the same array. An alternative guid
            // already present, possibly from another device type, keeps its existing modes.
            if (!PanoramicModes.ContainsKey(regInfo.DeviceTypeGuid))
                PanoramicModes.Add(regInfo.DeviceTypeGuid, regInfo.PanoramicModes);

            if (regInfo.DeviceAlternativeGuids != null)
                foreach (var guid in regInfo.DeviceAlternativeGuids)
                    if (!PanoramicModes.ContainsKey(guid))
                        PanoramicModes.Add(guid, regInfo.PanoramicModes);
        }

        // RtfrReferences doubles as the already-registered marker for the brand, model name and
        // resolution maps. Without this guard, DeviceModelNames.Add would throw on a repeated
        // guid.
        if (!RtfrReferences.ContainsKey(regInfo.DeviceTypeGuid))
        {
            RtfrReferences.Add(regInfo.DeviceTypeGuid, new Dictionary<VideoStreamFormats, MediaStream_RegInfo>());
            // The brand list is fetched or created, so every device type of the same brand ends up
            // in one shared list.
            List<Guid> modelGuids;
            if (!DeviceTypesByBrand.ContainsKey(regInfo.DevTypeBrandName))
            {
                modelGuids = new List<Guid>();
                DeviceTypesByBrand.Add(regInfo.DevTypeBrandName, modelGuids);
            }
            else
                modelGuids = DeviceTypesByBrand[regInfo.DevTypeBrandName];
            modelGuids.Add(regInfo.DeviceTypeGuid);

            DeviceModelNames.Add(regInfo.DeviceTypeGuid, regInfo.DevTypeModelName);
            // Resolutions are skipped when they are null or empty, so
            // DeviceResolutions.ContainsKey means at least one resolution is known.
            if (regInfo.AvailableResolutions != null && regInfo.AvailableResolutions.Count > 0)
                DeviceResolutions.Add(regInfo.DeviceTypeGuid, regInfo.AvailableResolutions);
        }
    }


    /// <summary>
    /// RegisterDevType must run first for the same DeviceTypeGuid. Otherwise the stream info is
    /// logged as an error and dropped. Each device type keeps one MediaStream_RegInfo per stream
    /// format, and a later duplicate is logged and dropped.
    /// </summary>
    public void RegisterMediaStreamInfo(MediaStream_RegInfo regInfo)
    {
        if (!RtfrReferences.ContainsKey(regInfo.DeviceTypeGuid))
        {
            LogHost.LogErrorMessage("Mistake.Attempt to register RTFR for unregistered device type.UIHGE8S475Y.");
            return;
        }

        if (!RtfrReferences[regInfo.DeviceTypeGuid].ContainsKey(regInfo.StreamFormat))
            RtfrReferences[regInfo.DeviceTypeGuid].Add(regInfo.StreamFormat, regInfo);
        else
            LogHost.LogErrorMessage(string.Format("Error when registering the RTFR component of the device: duplication of devices, {0}", regInfo.DeviceTypeGuid));
    }


    /// <summary>
    /// The adapter check comes first, so a type matching both checks is stored only as
    /// PluginMotionDetectorType. A type matching neither is ignored without a log. A later accepted
    /// type replaces the earlier one.
    /// </summary>
    public void RegisterMotionDetector(Type mdType)
    {
        if (mdType.IsSubclassOf(typeof(MotionDetectorAdapter)))
            PluginMotionDetectorType = mdType;
        else if (mdType.IsSubclassOf(typeof(MotionDetector)))
            MotionDetectorType = mdType;
    }


    /// <summary>
    /// The entry is appended without any duplicate or type check.
    /// </summary>
    public void RegisterRTVisualizer(Type visualiserType, List<Guid> requiredPluginIDs)
    {
        RTVisualizerEntry vis = new RTVisualizerEntry() { VisualizerType = visualiserType, RequiredPluginIds = requiredPluginIDs };
        RTVisualizers.Add(vis);
    }


    /// <summary>
    /// Only MotionObjectIndex subclasses are kept, and each one replaces the previous. Any other
    /// type is ignored without a log.
    /// </summary>
    public void RegisterIndex(Type indexType)
    {
        if (indexType.IsSubclassOf(typeof(MotionObjectIndex)))
            MotionObjectIndexType = indexType;
    }

    /// <summary>
    /// IsAssignableFrom also accepts IVideoAnalyst itself, while RegisterAnalystClient tests
    /// GetInterfaces. A type without a GUI name attribute is skipped without a log and without
    /// storing anything, so the same type can be registered again later.
    /// </summary>
    public void RegisterAnalyst(Type analystType)
    {
        if (typeof(IVideoAnalyst).IsAssignableFrom(analystType) && !VideoAnalysts.ContainsKey(analystType.GUID))
        {
            var descriptor = CreatePluginDescriptor(analystType);
            if (descriptor.Name == null)
                return;
            VideoAnalysts.Add(analystType.GUID, descriptor);
        }
    }

    /// <summary>
    /// GetInterfaces includes interfaces inherited through base classes, so indirect implementers
    /// pass. The interface type itself has no entry in its own GetInterfaces list and is rejected.
    /// </summary>
    public void RegisterAnalystClient(Type analystClient)
    {
        if (analystClient.GetInterfaces().Contains(typeof(IVideoAnalystClient)) && !VideoAnalystClients.ContainsKey(analystClient.GUID))
        {
            var descriptor = CreatePluginDescriptor(analystClient);
            if (descriptor.Name == null)
                return;
            VideoAnalystClients.Add(analystClient.GUID, descriptor);
        }
    }

    /// <summary>
    /// Forwards to the injected license registry; nothing is kept in this class.
    /// </summary>
    public void RegisterLicenseController(Guid pluginId, IPluginLicenseController pluginLicenseController)
    {
        _licenseRegistry.RegisterController(pluginId, pluginLicenseController);
    }

    /// <summary>
    /// The first converter per event type wins. A repeat is logged as an error and leaves the
    /// existing converter in place.
    /// </summary>
    public void RegisterEventToDtoConverter(Type eventType, IEventToDtoConverter converter)
    {
        if (EventToDtoConverters.ContainsKey(eventType))
        {
            LogHost.LogErrorMessage("For event '" + eventType.FullName + "' JsonDtoConverter already registered ");
            return;
        }

        EventToDtoConverters.Add(eventType, converter);
    }

    /// <summary>
    /// These three methods forward to the injected registrar keyed by systemId, and keep no state
    /// of their own.
    /// </summary>
    public void RegisterExternalSystem(Guid systemId, string systemName)
    {
        _externalSystemRegistrar.RegisterExternalSystem(systemId, systemName);
    }


    public void RegisterExternalFaceProviderFactory(Guid systemId, IExternalFaceProviderFactory providerFactory)
    {
        _externalSystemRegistrar.RegisterFaceProviderFactory(systemId, providerFactory);
    }

    public void RegisterExternalSystemSettingsControlFactory(Guid systemId, IExternalSystemSettingsControlFactory settingsControlFactory)
    {
        _externalSystemRegistrar.RegisterSettingsControlFactory(systemId, settingsControlFactory);
    }

    /// <summary>
    /// Returns a new PluginAppInfo on every call.
    /// </summary>
    public IPluginAppInfo GetAppInfo()
    {
        return new PluginAppInfo();
    }
    /// <summary>
    /// Attributes are handled in the order GetCustomAttributes returns them. If a type has both a
    /// localized and a plain GUI name, the later one in that array wins. A localized name is
    /// translated once, here. A null Name tells the callers to skip the type.
    /// </summary>
    static PropertyDescriptorInfo CreatePluginDescriptor(Type type)
    {
        // Passing true also returns attributes inherited from base classes, so a plugin can pick
        // up its name or flags from a parent type.
        var attributes = type.GetCustomAttributes(true);
        var descriptor = new PropertyDescriptorInfo { Name = null, IsReadOnly = false, IsRequired = false };

        foreach (var item in attributes)
        {
            if (item is PluginGUILocalizedNameAttribute)
            {
                descriptor.Name = LocalizationManager.Instance.Translate((item as PluginGUILocalizedNameAttribute).GUINameKey);
            }
            else if (item is PluginGUINameAttribute)
            {
                descriptor.Name = (item as PluginGUINameAttribute).GUIName;
            }
            else if (item is PluginHasSettingsAttribute)
            {
                // PluginHasSettingsAttribute is mapped to IsReadOnly and
                // PluginHasRequiredSettingsAttribute to IsRequired. Both flags start out false.
                descriptor.IsReadOnly = true;
            }
            else if (item is PluginHasRequiredSettingsAttribute)
            {
                descriptor.IsRequired = true;
            }
        }
        descriptor.ValueType = type;
        return descriptor;
    }

    /// <summary>
    /// Requires a RawEvent subclass, and anything else is logged and rejected. A missing
    /// EventSourceAttribute is only logged at info level, and the type still goes through the full
    /// RegisterEvent checks.
    /// </summary>
    public void RegisterExternalEvent(Type eventType)
    {
        if (!eventType.IsSubclassOf(typeof(RawEvent)))
        {
            LogHost.LogErrorMessage("Type of event " + eventType.Name + " Not inherited from class Chev_external.");
            return;
        }
        if (!TypeExtensions2.HasCustomAttribute(eventType, typeof(EventSourceAttribute)))
            _eventRegistrationLogger.LogInfo(eventType.Name + ": event source is not specified, permission management are unavailable for this event type.");
        RegisterEvent(eventType);
    }
    /// <summary>
    /// Builds an EventDescription with eight fixed columns at keys 0 to 7, then adds each saveable
    /// field at its Order plus 8. Any failed check logs an error and returns before
    /// EventDescriptions is touched, so a bad field discards the whole event instead of just that
    /// column.
    /// </summary>
    public void RegisterEvent(Type eventType)
    {
        // Every error message for this event starts with this prefix, so a log line names the
        // event type that failed.
        var errorPrefix = "Fail try register event: " + eventType.Name + ". ";
        var attributes = eventType.GetCustomAttributes(true);
        var eventGuid = Guid.Empty;
        string guiName = null;
        string databaseName = null;
        var isSerializable = false;
        var treePath = new string[0];
        // Without an EventSaveable attribute the event keeps NeverSave, Normal frequency and a
        // null database name. That null later skips the table name check.
        var saveMode = EventSaveMode.NeverSave;
        var frequency = EventGenerationFrequency.Normal;
        var notUseInScenarios = false;
        var localOnly = false;
        var sources = new List<Guid>();
        var withoutArchive = false;
        foreach (var attribute in attributes)
        {
            if (attribute is System.Runtime.InteropServices.GuidAttribute)
            {
                // A GuidAttribute whose value does not parse ends registration at once, before any
                // other attribute is looked at.
                if (!Guid.TryParse(((System.Runtime.InteropServices.GuidAttribute)attribute).Value, out eventGuid))
                {
                    LogHost.LogErrorMessage(errorPrefix + "In the guidattribute attribute is the wrong GUID.");
                    return;
                }
            }
            else if (attribute is EventSaveable)
            {
                saveMode = ((EventSaveable)attribute).SaveMode;
                databaseName = ((EventSaveable)attribute).DatabaseUniqueName;
                frequency = ((EventSaveable)attribute).GenerationFrequency;
            }
            else if (attribute is EventLocalizedName)
            {
                // The name is translated once at registration and stored as a plain string.
                guiName = LocalizationManager.Instance.Translate(((EventLocalizedName)attribute).Value);
            }
            else if (attribute is System.SerializableAttribute)
            {
                isSerializable = true;
            }
            else if (attribute is EventNotUseInScenarios)
            {
                notUseInScenarios = true;
            }
            else if (attribute is EventTreePath)
            {
                treePath = ((EventTreePath)attribute).SubClassNames;
            }
            else if (attribute is EventLocalOnly)
            {
                localOnly = true;
            }
            else if (attribute is EventSourceAttribute)
            {
                // An event can carry several EventSourceAttribute instances, and each one adds its
                // SourceId.
                sources.Add(((EventSourceAttribute)attribute).SourceId);
            }
            else if (attribute is EventWithoutArchiveAttribute)
            {
                withoutArchive = true;
            }
        }
        // Guid.Empty here means no GuidAttribute was found, because any parsed value returns early
        // on failure.
        if (eventGuid == Guid.Empty)
        {
            LogHost.LogErrorMessage(errorPrefix + "Event " + eventType.Name + " Doesn't have the guidattribute attribute.");
            return;
        }
        // A second type with an already used guid is logged at debug level, not as an error. The
        // first registration stays.
        if (EventDescriptions.ContainsKey(eventGuid))
        {
            LogHost.LogDebugMessage(string.Format("{0} Event {1} Conflict with another event, events have the same guidattribute = {2}", errorPrefix, eventType.Name, eventGuid));
            return;
        }
        // The table name must be at most 30 characters and contain no space. For example, an
        // 11-character name without spaces passes, a name with a space fails, and a 31-character
        // name fails.
        if (databaseName != null)
        {
            if (!(databaseName.Length <= 30 && databaseName.IndexOf(' ') == -1))
            {
                LogHost.LogErrorMessage(errorPrefix + "Invalid table name in the EventDatabaseName attribute.");
                return;
            }
        }
        // The Serializable check comes after the guid and table name checks, so an event failing
        // several of them logs only the first failure.
        if (!isSerializable)
        {
            LogHost.LogErrorMessage(errorPrefix + "Event has no attribute Serializable.");
            return;
        }
        // Only the EventActionByDefault attributes are passed on. The other attributes have
        // already been turned into the separate arguments.
        var description = new EventDescription(eventGuid, eventType, saveMode, guiName, databaseName, frequency, attributes.Where(x => x is EventActionByDefault), notUseInScenarios, treePath, localOnly, sources, withoutArchive);
        // shift counts the fixed columns and reaches 8 after the block below. User field orders
        // are offset by it so they never collide with keys 0 to 7.
        var shift = 0;
        {
            // The first four fixed columns go to both the unified log table and the event's own
            // table and have GUI names. The last four go only to the unified log and have none.
            EventFieldDescription fieldDescription = new EventFieldDescription() { Name = "timestmp", GUIName = Localization.Strings.Common.SDK.EventTimeColumn, Type = ArchiveDbDataType.DateTime, IsIndexable = true, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable | EventSaveOptions.SaveToSpecialTable };
            description.FieldsDescription.Add(shift++, fieldDescription);

            fieldDescription = new EventFieldDescription() { Name = "srcid", GUIName = Localization.Strings.Common.SDK.ChannelColumn, Type = ArchiveDbDataType.Guid, IsIndexable = true, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable | EventSaveOptions.SaveToSpecialTable };
            description.FieldsDescription.Add(shift++, fieldDescription);

            fieldDescription = new EventFieldDescription() { Name = "comment", GUIName = Localization.Strings.Common.SDK.CommentColumn, Type = ArchiveDbDataType.String, IsIndexable = false, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable | EventSaveOptions.SaveToSpecialTable };
            description.FieldsDescription.Add(shift++, fieldDescription);

            fieldDescription = new EventFieldDescription() { Name = "alarm", GUIName = Localization.Strings.Common.SDK.AlarmColumn, Type = ArchiveDbDataType.Int32, IsIndexable = false, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable | EventSaveOptions.SaveToSpecialTable };
            description.FieldsDescription.Add(shift++, fieldDescription);

            fieldDescription = new EventFieldDescription() { Name = "initiatortype", Type = ArchiveDbDataType.Int32, IsIndexable = true, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable };
            description.FieldsDescription.Add(shift++, fieldDescription);

            fieldDescription = new EventFieldDescription() { Name = "initiatorid", Type = ArchiveDbDataType.Guid, IsIndexable = true, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable };
            description.FieldsDescription.Add(shift++, fieldDescription);

            fieldDescription = new EventFieldDescription() { Name = "eventargs", Type = ArchiveDbDataType.Blob, IsIndexable = false, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable };
            description.FieldsDescription.Add(shift++, fieldDescription);

            fieldDescription = new EventFieldDescription() { Name = "eventtype", Type = ArchiveDbDataType.Guid, IsIndexable = true, EventSaveOption = EventSaveOptions.SaveToUnifiedLogTable };
            description.FieldsDescription.Add(shift++, fieldDescription);

            // Non-public instance fields are included, but GetFields does not return private
            // fields declared on base classes. Those fields cannot become columns.
            var fields = eventType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            for (var fieldIndex = 0; fieldIndex < fields.Length; fieldIndex++)
            {
                var fieldAttributes = fields[fieldIndex].GetCustomAttributes(true);
                var order = -1;
                var isSaveable = false;
                var isIndexable = false;
                string fieldGuiName = null;
                var onlyExactEquality = false;
                object defaultValue = null;
                Type enumType = null;
                var saveToUnifiedLog = false;
                var isBitMask = false;
                var zonesAnalystId = Guid.Empty;
                var isOptional = false;
                var generalZonesAnalystIds = new List<Guid>();
                foreach (var fieldAttribute in fieldAttributes)
                {
                    // This test is a separate if rather than part of the else-if chain below, so
                    // the same attribute object is also checked against the other field attribute
                    // types.
                    if (fieldAttribute is EventFieldSaveableOrScenariesUsable)
                    {
                        isSaveable = true;
                        isIndexable = (fieldAttribute as EventFieldSaveableOrScenariesUsable).IsIndexable;
                        order = (fieldAttribute as EventFieldSaveableOrScenariesUsable).Order;
                        saveToUnifiedLog = (fieldAttribute as EventFieldSaveableOrScenariesUsable).IsUnifiedLogField;
                    }
                    if (fieldAttribute is EventFieldLocalizedName)
                    {
                        fieldGuiName = LocalizationManager.Instance.Translate(((EventFieldLocalizedName)fieldAttribute).Value);
                    }
                    else if (fieldAttribute is EventFieldOptions)
                    {
                        onlyExactEquality = ((EventFieldOptions)fieldAttribute).OnlyExactEqualityComparer;
                        defaultValue = ((EventFieldOptions)fieldAttribute).DefaultValue;
                    }
                    else if (fieldAttribute is EventEnumDescriptionForIntField)
                    {
                        enumType = ((EventEnumDescriptionForIntField)fieldAttribute).EnumType;
                        // The enum counts as a bit mask only when the enum type itself carries
                        // FlagsAttribute.
                        isBitMask = enumType.GetCustomAttributes(false).Any(x => x is FlagsAttribute);
                    }
                    else if (fieldAttribute is EventGuidDescriptionForVideoAnalystZones)
                    {
                        zonesAnalystId = ((EventGuidDescriptionForVideoAnalystZones)fieldAttribute).AnalystId;
                    }
                    else if (fieldAttribute is EventFieldIsOptionalForReading)
                    {
                        isOptional = true;
                    }
                    else if (fieldAttribute is EventVideoAnalystGeneralZonesAttribute)
                    {
                        generalZonesAnalystIds.Add(((EventVideoAnalystGeneralZonesAttribute)fieldAttribute).AnalystId);
                    }
                }
                // Only fields marked EventFieldSaveableOrScenariesUsable become columns. Any other
                // attributes on an unmarked field are read and then ignored.
                if (isSaveable)
                {
                    var fieldInfo = fields[fieldIndex];

                    // A field name with an underscore, a negative order or an order already taken
                    // rejects the whole event, not just this field.
                    if (!CheckFieldInfoName(fieldInfo, order, shift, description, errorPrefix))
                        return;

                    ArchiveDbDataType dbType;
                    // The database type comes from the CLR field type. Enum, indexing and GUI-name
                    // rules are checked there, and a failure also rejects the whole event.
                    if (!TryGetFieldDbType(eventType, fieldInfo, errorPrefix, enumType, isIndexable, fieldGuiName, zonesAnalystId, generalZonesAnalystIds, out dbType)) return;

                    // Column names are the field names in invariant lower case, which matches the
                    // lower-case names of the fixed columns.
                    EventFieldDescription eventField = new EventFieldDescription()
                    {
                        Name = fieldInfo.Name.ToLowerInvariant(),
                        FieldInfo = fieldInfo,
                        GUIName = fieldGuiName,
                        Type = dbType,
                        IsIndexable = isIndexable,
                        SaveToUnifiedLog = saveToUnifiedLog,
                        DefaultValue = defaultValue,
                        OnlyExactEqualityComparer = onlyExactEquality,
                        EnumDescription = enumType,
                        IsBitMaskEnum = isBitMask,
                        GuidDescriptionForVideoAnalystGuid = zonesAnalystId,
                        IsOptionalForReading = isOptional,
                        VideoAnalystIdWithGeneralZones = generalZonesAnalystIds.ToArray(),
                        
                    };

                    // For example, a field with Order 0 is stored at key 8 and one with Order 3 at
                    // key 11.
                    description.FieldsDescription.Add(order + shift, eventField);
                }
            }
            // Reached only when every saveable field passed, so a stored description always has
            // all of its columns.
            EventDescriptions.Add(eventType.GUID, description);
        }
    }

    /// <summary>
    /// Maps a field's CLR type to an ArchiveDbDataType. An enum description is allowed only on int
    /// fields. Strings and byte arrays cannot be indexed. Guid fields with a GUI name need an
    /// analyst zones attribute. Any other type is rejected, and every failure is logged and returns
    /// false.
    /// </summary>
    bool TryGetFieldDbType(Type eventType, System.Reflection.FieldInfo field, String errorPrefix, Type enumType, bool isIndexable, string guiName, Guid zonesAnalystId, List<Guid> generalZonesAnalystIds, out ArchiveDbDataType dbType)
    {
        dbType = default(ArchiveDbDataType);
        // This check runs before the type switch, so an enum description on a non-int field fails
        // even when that type would otherwise map.
        if (field.FieldType != typeof(int) && enumType != null)
        {
            LogHost.LogException(new Exception("EnumTypeIsNotInteger"), "Type Enum'a does not match!");
            return false;
        }
        if (field.FieldType == typeof(int)) // int 
        {
            dbType = ArchiveDbDataType.Int32;
        }
        else if (field.FieldType == typeof(bool)) // bool
        {
            dbType = ArchiveDbDataType.Bool;
        }
        else if (field.FieldType == typeof(long)) // int64 
        {
            dbType = ArchiveDbDataType.Int64;
        }
        else if (field.FieldType == typeof(double)) // double
        {
            dbType = ArchiveDbDataType.Double;
        }
        else if (field.FieldType == typeof(DateTime)) // DateTime
        {
            dbType = ArchiveDbDataType.DateTime;
        }
        else if (field.FieldType == typeof(string)) // string
        {
            if (isIndexable)
            {
                LogHost.LogErrorMessage(errorPrefix + "This type of field " + field.FieldType.Name + " Cannot index.");
                return false;
            }
            dbType = ArchiveDbDataType.String;
        }
        else if (field.FieldType == typeof(Guid)) // Guid
        {
            dbType = ArchiveDbDataType.Guid;
            // For example, a Guid field with a localized name and neither zone attribute is
            // rejected. The same field with an EventGuidDescriptionForVideoAnalystZones analyst id
            // passes.
            var hasNoAnalystZones = zonesAnalystId == Guid.Empty && generalZonesAnalystIds.Count == 0;
            if (!string.IsNullOrEmpty(guiName) && hasNoAnalystZones)
            {
                LogHost.LogErrorMessage(errorPrefix + "This type of field " + field.FieldType.Name + " events " + eventType + " It cannot have an EventFieldLocalizedNameGui attribute and not to have an EventGuidDescriptionForVideoAnalystzones or EventVideoAnalyStzoneReralzoneSattribute attribute.");
                return false;
            }
        }
        else if (field.FieldType == typeof(byte[])) // byte[]
        {
            if (isIndexable)
            {
                LogHost.LogErrorMessage(errorPrefix + "This type of field " + field.FieldType.Name + " Cannot index.");
                return false;
            }
            dbType = ArchiveDbDataType.Blob;
        }
        else if (field.FieldType == typeof(char[])) // char[64]
        {
            // Any char array maps to VarChar64; its length is not checked here.
            dbType = ArchiveDbDataType.VarChar64;
        }
        else if (field.FieldType == typeof(List<int>))  // List<int> - Index. As int[]
        {
            // A List<int> field is stored with the Int32 column type.
            dbType = ArchiveDbDataType.Int32;
        }
        else
        {
            LogHost.LogErrorMessage(errorPrefix + "Unsupported Type " + field.FieldType.Name + " Fields " + field.Name + " class.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Applies three checks in order: no underscore in the field name, an order of zero or more,
    /// and an unused key at order plus shift. For example, with shift 8, a field with Order 2 takes
    /// key 10, and a second field with Order 2 is rejected.
    /// </summary>
    bool CheckFieldInfoName(System.Reflection.FieldInfo fieldInfo, int orderNum, int shift, EventDescription eventDiscription, string errorStr)
    {
        if (fieldInfo.Name.Contains('_'))
        {
            LogHost.LogErrorMessage(errorStr + "It is forbidden to use the lower underscore in the fields." + "Field " + fieldInfo.Name + ".");
            return false;
        }

        if (orderNum < 0)
        {
            LogHost.LogErrorMessage(errorStr + "Inappropriate serial number Fields " + fieldInfo.Name + ".");
            return false;
        }

        if (eventDiscription.FieldsDescription.ContainsKey(orderNum + shift))
        {
            LogHost.LogErrorMessage(errorStr + "Fields serial number (" + orderNum.ToString() + ") " + fieldInfo.Name + " Already used by another field.");
            return false;
        }

        return true;
    }

    /// <summary>
    /// The type is stored in EventInitiatorTypesMap before any validation runs. Its guid is checked
    /// against EventDescriptions, the event guid space. Saved fields become columns sorted by their
    /// own Order, without the shift that events use.
    /// </summary>
    public void RegisterEventInitiator(Type eventInitiatorType, EventInitiatorTypes initiatorType)
    {
        EventInitiatorTypesMap[initiatorType] = eventInitiatorType;


        // Only GuidAttribute and SerializableAttribute matter at type level here. Other attributes
        // are ignored.
        var guidAttributes = eventInitiatorType.GetCustomAttributes(true);
        var initiatorGuid = Guid.Empty;
        var isSerializable = false;

        foreach (var guidAttribute in guidAttributes)
        {
            if (guidAttribute is System.Runtime.InteropServices.GuidAttribute)
            {
                if (!Guid.TryParse(((System.Runtime.InteropServices.GuidAttribute)guidAttribute).Value, out initiatorGuid))
                {
                    LogHost.LogErrorMessage("Fail register event initiator. In the guidattribute attribute is the wrong GUID.");
                    return;
                }
            }
            else if (guidAttribute is SerializableAttribute)
            {
                isSerializable = true;
            }
        }

        if (initiatorGuid == Guid.Empty)
        {
            LogHost.LogErrorMessage("Fail register event initiator. " + string.Format("Event {0} Doesn't have the guidattribute attribute.", eventInitiatorType.Name));
            return;
        }

        // An initiator whose guid matches a registered event is skipped with a debug-level log.
        if (EventDescriptions.ContainsKey(initiatorGuid))
        {
            LogHost.LogDebugMessage(string.Format("{0} Event {1} Conflict with another event, events have the same guidattribute = {2}", "Fail register event initiator. ", eventInitiatorType.Name, initiatorGuid));
            return;
        }

        if (!isSerializable)
        {
            LogHost.LogErrorMessage("Fail register event initiator. Event has no attribute Serializable.");
            return;
        }


        //Читаем поля
        var fieldsInfo = eventInitiatorType.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // A SortedDictionary keeps the saved columns ordered by their Order value, whatever order
        // GetFields returns.
        var fieldsDescription = new SortedDictionary<int, EventInitiatorFieldDescription>();
        var typeDescripton = default(EventInitiatorFieldDescription);
        var idDescription = default(EventInitiatorFieldDescription);

        for (var i = 0; i < fieldsInfo.Length; i++)
        {
            var fieldAttributes = fieldsInfo[i].GetCustomAttributes(true);
            var isForSave = false;
            var order = -1;

            foreach (var fieldAttribute in fieldAttributes)
            {
                if (fieldAttribute is EventFieldSaveableOrScenariesUsable)
                {
                    order = (fieldAttribute as EventFieldSaveableOrScenariesUsable).Order;
                    // A field counts as saved only when IsUnifiedLogField is true. A field with
                    // the attribute and that flag false is handled like an unmarked field.
                    isForSave = (fieldAttribute as EventFieldSaveableOrScenariesUsable).IsUnifiedLogField;   
                }
            }

            // A missing or negative order is rejected only for saved fields. Unsaved fields may
            // leave Order at -1.
            if (isForSave && order < 0)
            {
                LogHost.LogErrorMessage("Fail register event initiator.  The Fields description of the initiator does not indicate the serial number of the field");
                return;
            }

            var fieldInfo = fieldsInfo[i];

            // Unlike TryGetFieldDbType, this mapping has no indexing, enum or GUI-name rules. Any
            // supported CLR type is accepted as it is.
            if (isForSave)
            {
                ArchiveDbDataType type;
                if (fieldInfo.FieldType == typeof(int)) // int 
                {
                    type = ArchiveDbDataType.Int32;
                }
                else if (fieldInfo.FieldType == typeof(bool)) // bool
                {
                    type = ArchiveDbDataType.Bool;
                }
                else if (fieldInfo.FieldType == typeof(long)) // int64 
                {
                    type = ArchiveDbDataType.Int64;
                }
                else if (fieldInfo.FieldType == typeof(double)) // double
                {
                    type = ArchiveDbDataType.Double;
                }
                else if (fieldInfo.FieldType == typeof(DateTime)) // DateTime
                {
                    type = ArchiveDbDataType.DateTime;
                }
                else if (fieldInfo.FieldType == typeof(string)) // string
                {
                    type = ArchiveDbDataType.String;
                }
                else if (fieldInfo.FieldType == typeof(Guid)) // Guid
                {
                    type = ArchiveDbDataType.Guid;
                }
                else if (fieldInfo.FieldType == typeof(byte[])) // byte[]
                {
                    type = ArchiveDbDataType.Blob;
                }
                else if (fieldInfo.FieldType == typeof(char[])) // char[64]
                {
                    type = ArchiveDbDataType.VarChar64;
                }
                else if (fieldInfo.FieldType == typeof(List<int>))  // List<int> - Index. As int[]
                {
                    type = ArchiveDbDataType.Int32;
                }
                else
                {
                    LogHost.LogErrorMessage("Fail register event initiator. Unsupported Type " + fieldInfo.FieldType.Name + " Fields " + fieldInfo.Name + " class.");
                    return;
                }

                // Column names are lower-cased with the current culture here, while event field
                // names use ToLowerInvariant.
                var col = new EventInitiatorFieldDescription(fieldInfo.Name.ToLower(), type, fieldInfo);
                // Two saved fields with the same Order reject the whole initiator.
                if (fieldsDescription.ContainsKey(order))
                {
                    LogHost.LogErrorMessage("Fail register event initiator. Fields serial number already exists.");
                    return;
                }
                fieldsDescription.Add(order, col);
            }
            else
            {
                // The two special fields are recognized by exact name, and only when they are not
                // saved columns. If they are absent, their descriptions stay at their default
                // values.
                if (fieldInfo.Name == "EventInitiatorType")
                    typeDescripton = new EventInitiatorFieldDescription("EventInitiatorType", ArchiveDbDataType.Int32, fieldInfo);
                else if (fieldInfo.Name == "EventInitiatorId")
                    idDescription = new EventInitiatorFieldDescription("EventInitiatorId", ArchiveDbDataType.Guid, fieldInfo);
            }
        }

        // Stored only after every field passed its checks.
        var res = new EventInitiatorDescription(initiatorGuid, eventInitiatorType, fieldsDescription, typeDescripton, idDescription);
        EventInitiatorDescriptions.Add(eventInitiatorType.GUID, res);
    }

    /// <summary>
    /// Applies the same name rules as CreatePluginDescriptor, except that
    /// PluginHasRequiredSettingsAttribute is not read, so IsRequired stays false. A type that is
    /// not an EventProcessor subclass, is already present, or has no GUI name is skipped without a
    /// log.
    /// </summary>
    public void RegisterEventProcessor(Type eventProcessorType)
    {
        if (eventProcessorType.IsSubclassOf(typeof(EventProcessor)) && !EventProcessors.ContainsKey(eventProcessorType.GUID))
        {
            var attribs = eventProcessorType.GetCustomAttributes(true);
            var descriptor = new PropertyDescriptorInfo { Name = null, IsReadOnly = false, IsRequired = false };
            foreach (var attrib in attribs)
            {
                if (attrib is PluginGUILocalizedNameAttribute)
                {
                    descriptor.Name = LocalizationManager.Instance.Translate((attrib as PluginGUILocalizedNameAttribute).GUINameKey);
                }
                else if (attrib is PluginGUINameAttribute)
                {
                    descriptor.Name = (attrib as PluginGUINameAttribute).GUIName;
                }
                else if (attrib is PluginHasSettingsAttribute)
                {
                    descriptor.IsReadOnly = true;
                }
            }

            if (descriptor.Name == null)
                return;

            descriptor.ValueType = eventProcessorType;

            EventProcessors.Add(eventProcessorType.GUID, descriptor);
        }
    }

    /// <summary>
    /// Unlike most Register methods, this one throws InvalidOperationException when the type does
    /// not implement IEventProcessorConfigurator or when the processor guid already has a
    /// configurator. A type without a GUI name, however, just returns without a log.
    /// </summary>
    public void RegisterEventProcessorConfigurator(Guid eventProcessorGuid, Type eventProcessorConfiguratorType)
    {
        if (!typeof(IEventProcessorConfigurator).IsAssignableFrom(eventProcessorConfiguratorType))
            throw new InvalidOperationException(string.Format("RegisterEventProcessorConfigurator. Registering type {0} does not implement {1}", eventProcessorConfiguratorType, typeof(IEventProcessorConfigurator)));

        if (EventProcessorConfiguratorMap.ContainsKey(eventProcessorGuid))
            throw new InvalidOperationException(string.Format("RegisterEventProcessorConfigurator. Already registered {0} with id {1}", eventProcessorConfiguratorType, eventProcessorGuid));

        var attribs = eventProcessorConfiguratorType.GetCustomAttributes(true);
        var descriptor = new PropertyDescriptorInfo { Name = null, IsReadOnly = false, IsRequired = false };
        foreach (var attrib in attribs)
        {
            if (attrib is PluginGUILocalizedNameAttribute)
            {
                descriptor.Name = LocalizationManager.Instance.Translate((attrib as PluginGUILocalizedNameAttribute).GUINameKey);
            }
            else if (attrib is PluginGUINameAttribute)
            {
                descriptor.Name = (attrib as PluginGUINameAttribute).GUIName;
            }
            else if (attrib is PluginHasSettingsAttribute)
            {
                descriptor.IsReadOnly = true;
            }
        }

        if (descriptor.Name == null)
            return;

        descriptor.ValueType = eventProcessorConfiguratorType;
        EventProcessorConfiguratorMap.Add(eventProcessorGuid, descriptor);
    }


    /// <summary>
    /// Accepts only ExternalAction subclasses whose type GUID is not already a server action.
    /// Everything else goes through RegisterAction, including its name and Serializable checks.
    /// </summary>
    public void RegisterExternalAction(Type actionType)
    {
        if (actionType.IsSubclassOf(typeof(ExternalAction)) && !ServerActionTypes.ContainsKey(actionType.GUID))
        {
            RegisterAction(actionType);
        }
    }

    /// <summary>
    /// The first registration for a type GUID wins. Later calls, even with other plugin ids, are
    /// ignored without a log.
    /// </summary>
    public void RegisterMenuItem(Type menuItemType, List<Guid> requiredPluginIDs)
    {
        if (!MenuItems.ContainsKey(menuItemType.GUID))
        {
            var entry = new MenuItemEntry { MenuItemType = menuItemType, RequiredPluginIds = requiredPluginIDs };
            MenuItems.Add(menuItemType.GUID, entry);
        }
    }

    /// <summary>
    /// The check only asks whether a GuidAttribute is present; its value is not parsed. Accepted
    /// types are appended without a duplicate check, so the same type can be created twice by
    /// CreateInputControllerServices.
    /// </summary>
    public void RegisterInputControllerService(Type serviceType)
    {
        if (!serviceType.GetCustomAttributes(true).Any(x => x is System.Runtime.InteropServices.GuidAttribute))
        {
            LogHost.LogErrorMessage("Unable to register the service, becauseIt is cold GUID");
            return;
        }
            
        _inputControllerServiceTypes.Add(serviceType);
    }

    /// <summary>
    /// Requires a GUI name and the Serializable attribute; without either, the action is logged and
    /// skipped. ActionTargetHost decides whether the action is stored as a server or a client
    /// action. Dictionary.Add throws if the target table already holds the same action guid.
    /// </summary>
    public void RegisterAction(Type actionType)
    {
        string guiName = null;
        var attributes = actionType.GetCustomAttributes(true);
        var isSerializable = false;
        var actionGuid = Guid.Empty;
        var needsEventArgument = false;
        var isClientAction = false;
        var usedInScenarios = true;
        foreach (var attribute in attributes)
        {
            if (attribute is ActionGUILocalizedName)
            {
                // The cast shows ActionGUILocalizedName derives from ActionGUIName. Because it is
                // tested first, its Value is treated as a key to translate instead of being used
                // as shown text.
                guiName = LocalizationManager.Instance.Translate((((ActionGUIName)((ActionGUILocalizedName)attribute)).Value));
            }
            else if (attribute is ActionGUIName)
            {
                guiName = ((ActionGUIName)attribute).Value;
            }
            else if (attribute is System.SerializableAttribute)
            {
                isSerializable = true;
            }
            else if (attribute is System.Runtime.InteropServices.GuidAttribute)
            {
                if (!Guid.TryParse(((System.Runtime.InteropServices.GuidAttribute)attribute).Value, out actionGuid))
                {
                    LogHost.LogErrorMessage("Fail register action.In the guidattribute attribute is the wrong GUID.");
                    return;
                }
            }
            else if (attribute is ActionNeedsEventArgument)
            {
                needsEventArgument = true;
            }
            else if (attribute is ActionTargetHost)
            {
                // Only the Client target marks a client action. Any other target, or no
                // ActionTargetHost at all, leaves it a server action.
                isClientAction = ((ActionTargetHost)attribute).Target == ActionTarget.Client;
            }
            else if (attribute is ActionNotUsedInScenarios)
            {
                // Actions take part in scenarios unless they carry ActionNotUsedInScenarios.
                usedInScenarios = false;
            }
        }
        if (guiName == null)
        {
            LogHost.LogErrorMessage("Fail register action.The action does not have an ActionGuiname attribute.");
            return;
        }
        if (!isSerializable)
        {
            LogHost.LogErrorMessage("Fail register action.The action does not have the serializable attribute.");
            return;
        }
        var description = new ActionDescription(actionType, guiName, needsEventArgument, usedInScenarios);
        if (!isClientAction)
        {
            ServerActionTypes.Add(actionGuid, description);
        }
        else
        {
            ClientActionTypes.Add(actionGuid, description);
        }
    }

    /// <summary>
    /// The provider's own GUID is checked only against the existing keys, which are required plugin
    /// ids.
    /// </summary>
    public void RegisterSearchProvider(Type searchProviderType, List<Guid> reqPlugins)
    {
        if (!SearchProviders.ContainsKey(searchProviderType.GUID))
        {
            var descriptor = new PropertyDescriptorInfo { ValueType = searchProviderType };
            // The descriptor is keyed by each required plugin id, not by the provider's own Guid.
            // So the ContainsKey check above never stops a second provider, and a required id
            // already taken keeps its first provider. An empty list registers nothing.
            foreach (var guid in reqPlugins)
            {
                if (!SearchProviders.ContainsKey(guid))
                    SearchProviders.Add(guid, descriptor);
            }
        }
    }

    public void RegisterCameraFieldOfViewPictureProvider(Type cameraFovPictureProviderType)
    {
        // The descriptor is built before the duplicate check and simply dropped when the GUID is
        // already present.
        var descriptor = new PropertyDescriptorInfo { ValueType = cameraFovPictureProviderType };
        if (!CameraFovPictureProviders.ContainsKey(cameraFovPictureProviderType.GUID))
        {
            CameraFovPictureProviders.Add(cameraFovPictureProviderType.GUID, descriptor);
        }
    }

    /// <summary>
    /// Returns null when the channel is null or unconfigured, when its device type has no
    /// RtfrReferences entry, when an enabled stream's format was never registered, or when building
    /// the service throws. For example, two enabled streams with formats X and Y against a device
    /// type that registered only X give null.
    /// </summary>
    public ICameraServiceProvider ConstructCameraService(SecChannel chDef)
    {
        if (chDef != null && chDef.IsConfigured && RtfrReferences.ContainsKey(chDef.DevTypeId))
        {
            var rtfrRefs = RtfrReferences[chDef.DevTypeId];
            // All returns true for an empty sequence, so a channel with no enabled streams passes
            // this check.
            if (chDef.StreamsSettings.Where(x => x.Value.IsEnabled).All(x => rtfrRefs.ContainsKey(chDef.StreamsSettings[x.Key].Parameters.StreamFormat)))
            {
                // The DevTypes lookup is inside the try, so a missing device type entry is logged
                // along with any failure from GetCameraService.
                try
                {
                    return DevTypes[chDef.DevTypeId].GetCameraService(chDef.ExtractConnectionParameters(), chDef.ExtractSubStreamParameters());
                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, "Error when creating a device RTFR component.");
                }
            }
        }
        return null;
    }

    public IEnumerable<IInputControllerService> CreateInputControllerServices()
    {
        // ToList creates every service right away, so a type that cannot be created throws here
        // rather than later during enumeration. Each call returns new instances.
        return _inputControllerServiceTypes.Select(serviceType => (IInputControllerService)Activator.CreateInstance(serviceType)).ToList();
    }

    public IInputControllerService CreateInputControllerService(Guid serviceId)
    {
        // Picks the first registered type whose GUID matches. It returns null when no type
        // matches.
        var type = _inputControllerServiceTypes.FirstOrDefault(x => x.GUID == serviceId);
        return type == null ? null : (IInputControllerService)Activator.CreateInstance(type);
    }

    /// <summary>
    /// Returns null when no index type was registered. The as cast cannot fail here, because
    /// RegisterIndex accepts only MotionObjectIndex subclasses.
    /// </summary>
    MotionObjectIndex CreateMotionObjectIndex()
    {
        if (MotionObjectIndexType != null)
            return Activator.CreateInstance(MotionObjectIndexType) as MotionObjectIndex;

        return null;
    }

    /// <summary>
    /// Returns null when no index type is registered or when Deserialize reports failure. The new
    /// index is discarded in both cases.
    /// </summary>
    public MotionObjectIndex DeserializeMotionObjectIndex(byte[] data)
    {
        var index = CreateMotionObjectIndex();
        if (index != null && index.Deserialize(data))
            return index;

        return null;
    }

    /// <summary>
    /// A plugin registered by type is created and initialized with this host, as AppLauncher does
    /// with the external plugins it finds.
    /// </summary>
    void IPluginHost.RegisterPlugin<T>()
    {
        ((IPlugin)Activator.CreateInstance(typeof(T), true)).Initialize(this);
    }

    /// <summary>
    /// Scans every type in the referenced assembly. Interfaces count as abstract and are skipped.
    /// Each concrete IPlugin implementation is created, with non-public constructors allowed, and
    /// initialized with this host. Assembly.GetTypes throws ReflectionTypeLoadException if any type
    /// in the assembly fails to load.
    /// </summary>
    void IPluginHost.RegisterDescriptor(AssemblyReference type2Id)
    {
        foreach (var pluginType in type2Id.Assembly.GetTypes().Where(x => !x.IsAbstract && typeof(IPlugin).IsAssignableFrom(x)))
            ((IPlugin)Activator.CreateInstance(pluginType, true)).Initialize(this);
    }

}
