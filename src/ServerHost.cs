using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// The server core that ServerFacade (IServerHost), ServerGateway (Gardalor.IServerHost) and
/// VideoServerFacade (IVideoServerProvider) read:
/// the server's id, settings and common config, its state and problems, its licence, locks and the
/// real-time channels it serves (IRtChannelsProvider). ServerCore creates it and sets it on the facades.
/// </summary>
public class ServerHost : IServerHost, Gardalor.IServerHost, IVideoServerProvider, IRtChannelsProvider
{
    private readonly IMcLogger _logger = LogHost.GetLogger2("ServerHost");

    private readonly object _configLock = new object();
    private readonly object _stateLock = new object();
    private readonly object _dispatchLock = new object();
    private readonly object _serverLock = new object();

    private readonly Dictionary<Guid, RealTimeCameraChannel> _channels = new Dictionary<Guid, RealTimeCameraChannel>();
    private readonly List<INamedService> _clientSessions = new List<INamedService>();

    private readonly Guid _serverId;
    private readonly string _hostName;
    private ServerSettings _serverSettings;
    private CommonConfig _commonConfig;
    private ServerStateSaveable _serverState = new ServerStateSaveable();
    private int _updateConfigLocked;
    private int _initCounter;
    private bool _isInitialized;
    private bool _isStopped;

    public ServerHost(Guid serverId, ServerSettings serverSettings, CommonConfig commonConfig)
    {
        _serverId = serverId;
        _serverSettings = serverSettings;
        _commonConfig = commonConfig;
        _hostName = Environment.MachineName;
        StartedAt = DateTime.Now;
        State = ServerStates.Undefined;
        Problems = ServerProblems.NoProblem;
        LicenseParameters = new LicParams();
        UsedLicenses = new LicParams();
        DriveSmartInfos = new List<DriveHardwareSmartInfo>();
    }

    /// <summary>
    /// Works out the server's state as the workers check it: no config of this server gives
    /// NotConfigured; no active licence (no key was found, so LicParams grants nothing) gives
    /// LicenceError with NoKeyOrIncorrectKey; otherwise the server is Active.
    /// </summary>
    public void Initialize()
    {
        lock (_stateLock)
        {
            _initCounter++;
            var server = _commonConfig == null ? null : _commonConfig.GetServer(_serverId);
            if (server != null && server.LicParams != null)
            {
                LicenseParameters = server.LicParams;
            }

            if (_serverSettings == null)
            {
                State = ServerStates.NotConfigured;
            }
            else if (!IsLicenseActive)
            {
                State = ServerStates.LicenceError;
                Problems = ServerProblems.NoKeyOrIncorrectKey;
            }
            else
            {
                State = ServerStates.Active;
            }
            _isInitialized = true;
            _isStopped = false;
        }
        _logger.LogInfo(string.Format("Server {0} initialized: state {1}, problems {2}.", _serverId, State, Problems));
    }

    public void Stop()
    {
        lock (_stateLock)
        {
            _isStopped = true;
            _isInitialized = false;
        }
    }

    /// <summary>
    /// The server can stop while no update of its config is under way.
    /// </summary>
    public bool CanStop()
    {
        return Interlocked.CompareExchange(ref _updateConfigLocked, 0, 0) == 0;
    }

    public void Shutdown()
    {
        Stop();
    }

    public bool IsServerStopped()
    {
        lock (_stateLock)
        {
            return _isStopped;
        }
    }

    public ServerSettings ServerSettings
    {
        get { lock (_configLock) return _serverSettings; }
    }

    public void SetNewServerSettings(ServerSettings settings)
    {
        lock (_configLock)
        {
            _serverSettings = settings;
        }
    }

    public void SetNewCommonConfig(CommonConfig newCommonConfig)
    {
        lock (_configLock)
        {
            _commonConfig = newCommonConfig;
        }
    }

    public Guid ServerId
    {
        get { return _serverId; }
    }

    public ServerStates State { get; private set; }

    public ServerStates ServerState
    {
        get { return State; }
    }

    /// <summary>
    /// The HTTP port the server listens on (ServerCore sets it from the config).
    /// </summary>
    public int ServerPort { get; set; }

    public bool IsLicensed
    {
        get { return IsLicenseActive; }
    }

    public string ServerName
    {
        get { return Description; }
    }

    public string ServerVersion
    {
        get { return Version; }
    }

    public DateTime StartTime
    {
        get { return StartedAt; }
    }

    public bool IsMaintenanceMode { get; set; }

    /// <summary>
    /// The server's state saved for the channels, and what other servers reported of theirs.
    /// </summary>
    public object LocalState
    {
        get { return _serverState; }
    }

    public object RemoteState { get; set; }

    public object CustomData { get; set; }

    /// <summary>
    /// The service handle the server runs under: none for a console start.
    /// </summary>
    public object ServiceHandle { get; set; }

    /// <summary>
    /// The licence key the server found: none, as no key ships.
    /// </summary>
    public object LicenseKey
    {
        get { return null; }
    }

    public Gardalor.IConfigProvider ConfigProvider { get; set; }

    public Gardalor.IConfigProvider GetConfigProvider()
    {
        return ConfigProvider;
    }

    public bool IsChannelEnabled(Guid channelId)
    {
        return HasRealTimeChannel(channelId);
    }

    ServerStateSaveable Gardalor.IServerHost.LoadState(ServerStateAccess access)
    {
        return GetServerStateSaveable(access);
    }

    void Gardalor.IServerHost.SaveState()
    {
        SaveServerState();
    }

    Gardalor.IArchiveReaderService Gardalor.IServerHost.GetArchiveReader()
    {
        return null;
    }

    List<DriveHardwareSmartInfo> Gardalor.IServerHost.DrivesSmartInfo
    {
        get { return DriveSmartInfos; }
        set { DriveSmartInfos = value; }
    }

    IEnumerable<RealTimeCameraChannel> Gardalor.IServerHost.GetServerRealtimeCameraChannels()
    {
        return GetServerRealtimeCameraChannels().Values;
    }

    public bool IsInitialized
    {
        get { return _isInitialized; }
    }

    public bool IsStartupComplete()
    {
        return _isInitialized;
    }

    public bool IsOnline
    {
        get { return _isInitialized && !_isStopped; }
    }

    /// <summary>
    /// The server's name in the common config, or the machine name while it has none.
    /// </summary>
    public string Description
    {
        get
        {
            var server = _commonConfig == null ? null : _commonConfig.GetServer(_serverId);
            return server != null && !string.IsNullOrEmpty(server.Name) ? server.Name : _hostName;
        }
    }

    public string ServerDisplayName
    {
        get { return Description; }
    }

    public string ServerHostName
    {
        get { return _hostName; }
    }

    public string Version
    {
        get { return ProductTypeRegistry.ProductTypeProvider.Version; }
    }

    public IncorrectConfigProblem ConfigProblem { get; set; }

    public SubSystemStates SubSystemState { get; set; }

    SubSystemStates IVideoServerProvider.SubSystemStates
    {
        get { return SubSystemState; }
    }

    public ServerProblems Problems { get; private set; }

    public ServerProblems ServerIssues
    {
        get { return Problems; }
    }

    public DateTime StartedAt { get; private set; }

    public DateTime StartupTime
    {
        get { return StartedAt; }
    }

    public void ResetInitCounter()
    {
        Interlocked.Exchange(ref _initCounter, 0);
    }

    public void RefreshState()
    {
        Initialize();
    }

    public void ReloadConfiguration()
    {
        Initialize();
    }

    public bool IsRestartRequired { get; set; }

    public bool WhiteSaverRecording { get; set; }

    /// <summary>
    /// No server archive is opened by the core; archive readers come from the archive services.
    /// </summary>
    public IArchiveStorage GetArchiveReader()
    {
        return null;
    }

    public IArchiveReader GetLegacyArchiveReader()
    {
        return null;
    }

    public ActivationContext LegacyNetworkSettings
    {
        get { return null; }
    }

    public void Cloud_ReInitChannelsForClient(List<Guid> addedChannels, List<Guid> removedChannels, List<Guid> changedChannels)
    {
        _logger.LogInfo(string.Format("Channels for cloud clients: {0} added, {1} removed, {2} changed.",
            addedChannels == null ? 0 : addedChannels.Count,
            removedChannels == null ? 0 : removedChannels.Count,
            changedChannels == null ? 0 : changedChannels.Count));
    }

    public bool TryLockUpdateConfig()
    {
        return Interlocked.CompareExchange(ref _updateConfigLocked, 1, 0) == 0;
    }

    public void UnlockUpdateConfig()
    {
        Interlocked.Exchange(ref _updateConfigLocked, 0);
    }

    /// <summary>
    /// Holds StateLock until UnlockServerState; null when another thread holds it.
    /// </summary>
    public ServerStateSaveable TryLockServerState(ServerStateAccess access)
    {
        return Monitor.TryEnter(_stateLock, 1000) ? _serverState : null;
    }

    public void UnlockServerState()
    {
        Monitor.Exit(_stateLock);
    }

    public ServerStateSaveable GetServerStateSaveable(ServerStateAccess access)
    {
        lock (_stateLock)
        {
            return _serverState;
        }
    }

    public void SaveServerState()
    {
        lock (_stateLock)
        {
            _logger.LogDebug("Server state saved: " + _serverState.ChannelsStates.Count + " channel state(s).");
        }
    }

    public object ConfigLock
    {
        get { return _configLock; }
    }

    public object StateLock
    {
        get { return _stateLock; }
    }

    public object DispatchLock
    {
        get { return _dispatchLock; }
    }

    public object ServerLock
    {
        get { return _serverLock; }
    }

    public object ServerContext
    {
        get { return this; }
    }

    public object PluginStore { get; set; }

    public object ProcessPluginCommand(Guid channelId, int clientId, Guid pluginId, object cmdObj)
    {
        throw new GardalorException(string.Format("No plug-in {0} serves channel {1}.", pluginId, channelId));
    }

    public LicParams LicenseParameters { get; set; }

    public LicParams UsedLicenses { get; set; }

    public List<DriveHardwareSmartInfo> DriveSmartInfos { get; set; }

    public bool IsReplicationServer
    {
        get { return false; }
    }

    public ReplicationInfo GetReplicationInfo()
    {
        return null;
    }

    /// <summary>
    /// Active only when the licence grants the server something: with no key, LicParams stays
    /// empty (no cameras, no product type) and the licence is not active.
    /// </summary>
    public bool IsLicenseActive
    {
        get { return _isLicenseActive; }
        set { _isLicenseActive = value; }
    }
    private bool _isLicenseActive;

    public IConfigListener GetGatewayController()
    {
        return null;
    }

    public IConfigWatcher GetServerStatistics()
    {
        return null;
    }

    public byte[] CertificateData { get; set; }

    public List<INamedService> ClientSessions
    {
        get { return _clientSessions; }
    }

    /// <summary>
    /// The server's event distributor, which ServerCore sets; the server's events go out through it.
    /// </summary>
    public ICoreEventDistributor EventDistributor { get; set; }

    public void DistributeCoreEvent(CoreEvent coreEvent)
    {
        _logger.LogDebug("Core event: " + coreEvent);
        EventDistributor?.DistributeCoreEvent(coreEvent);
    }

    public event Action<Guid> RtChannelAdded;

    public event Action<Guid> RtChannelRemoving;

    RealTimeCameraChannel IRtChannelsProvider.GetRealTimeCameraChannel(Guid channelId)
    {
        return GetServerRealTimeCameraChannel(channelId);
    }

    bool IRtChannelsProvider.IsRealTimeCameraChannelExist(Guid channelId)
    {
        return HasRealTimeChannel(channelId);
    }

    IEnumerable<RealTimeCameraChannel> IRtChannelsProvider.GetAllRealTimeCameraChannels()
    {
        return GetServerRealtimeCameraChannels().Values;
    }

    public IRealTimeSystemEventsChannel ServerRealTimeSystemEventsChannel { get; set; }

    public RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId)
    {
        lock (_channels)
        {
            RealTimeCameraChannel channel;
            return _channels.TryGetValue(channelId, out channel) ? channel : null;
        }
    }

    /// <summary>
    /// A channel created at start (CameraChannelsLifecycle) joins the channels the server serves, and the
    /// event distributor listens to it.
    /// </summary>
    public void AddChannel(RealTimeCameraChannel channel)
    {
        lock (_channels)
        {
            _channels[channel.ChannelId] = channel;
        }
        RtChannelAdded?.Invoke(channel.ChannelId);
    }

    public RealTimeCameraChannel GetServerRealTimeCameraChannel(Guid channelId, int num)
    {
        return GetServerRealTimeCameraChannel(channelId);
    }

    public Dictionary<Guid, RealTimeCameraChannel> GetServerRealtimeCameraChannels()
    {
        lock (_channels)
        {
            return new Dictionary<Guid, RealTimeCameraChannel>(_channels);
        }
    }

    IEnumerable<RealTimeCameraChannel> IVideoServerProvider.GetServerRealtimeCameraChannels()
    {
        return GetServerRealtimeCameraChannels().Values;
    }

    public bool HasRealTimeChannel(Guid siteid)
    {
        lock (_channels)
        {
            return _channels.ContainsKey(siteid);
        }
    }

    public bool IsMyChannel(Guid chId)
    {
        return HasRealTimeChannel(chId);
    }

    public bool IsReservingChannel(Guid chId)
    {
        return false;
    }
}
