using System;
using System.Linq;
using Gardalor;
using Gardalor.Config;
using Gardalor.ConfigProviding;

/// <summary>
/// The server's own core, as ServerApplicationModule runs it: Construct reads the server's id,
/// settings and ports (the single-server config files, or the code's defaults when there are none),
/// creates the ServerHost and sets it on ServerFacade, ServerGateway and VideoServerFacade, hands its
/// channels to the event distributor and binds the SSL port's certificate (SslProtectionService); Start starts the HTTP
/// server (HttpNetworkServer) on the configured ports with the request processors of the
/// container; Stop stops it.
/// </summary>
public class ServerCore
{
    private readonly IMcLogger _logger = LogHost.GetLogger2("ServerCore");
    private ServerHost _host;
    private HttpNetworkServer _networkServer;
    private SslProtectionService _sslProtection;

    public ServerHost Host
    {
        get { return _host; }
    }

    public HttpNetworkServer NetworkServer
    {
        get { return _networkServer; }
    }

    public void Construct(IServiceLocator serviceLocator)
    {
        var configReader = new SingleServerConfigReader();
        var serverId = configReader.TryGetServerId();
        var serverSettings = configReader.TryGetServerSettings() ?? new ServerSettings();
        var ports = configReader.GetPortSettings();
        var commonConfigReader = serviceLocator.GetServices<ICommonConfigReader>().FirstOrDefault();
        var commonConfig = commonConfigReader == null ? null : commonConfigReader.GetCommonConfig();
        // The container's config reader holds the config file's common config, when there is one.
        if (commonConfig != null && configReader.TryGetSingleServerConfig() != null)
        {
            var server = commonConfig.GetServer(serverId);
            _logger.LogInfo(string.Format("Config loaded: users {0}; this server {1}.",
                string.Join(", ", commonConfig.Users.Select(user => user.Name)),
                server == null ? serverId + " (not in the config)" : server.Name + " (" + serverId + ")"));
        }

        _host = new ServerHost(serverId, serverSettings, commonConfig);
        ServerFacade.SetServerInstance(_host);
        ServerGateway.SetHost(_host);
        VideoServerFacade.SetProvider(_host);
        _host.Initialize();

        // The server's events and its channels' events go out through the event distributor.
        var eventDistributor = serviceLocator.GetServices<ICoreEventDistributor>().FirstOrDefault() as CoreEventDistributor;
        if (eventDistributor != null)
        {
            _host.EventDistributor = eventDistributor;
            eventDistributor.ListenChannels(_host);
            ActionDependencyInjector.RtChannelsProvider = _host;
            ActionDependencyInjector.FrameDecodingService = serviceLocator.GetServices<IFrameFactory>().FirstOrDefault();
            ActionDependencyInjector.BotService = serviceLocator.GetServices<Gardalor.IMessengerBotService>().FirstOrDefault();
        }

        // GetPortSettings gives the server's port first and its SSL port second.
        var port = ports.ServerPort;
        var sslPort = ports.ServerPriority;
        _host.ServerPort = port;
        _networkServer = new HttpNetworkServer(port, sslPort, "NetworkServer",
            serviceLocator.GetService<IAuthorizator>(),
            serviceLocator.GetServices<IQueryParameterMatcher>().FirstOrDefault(),
            serviceLocator.GetServices<IFeatureStatusService>().FirstOrDefault())
        {
            HandlerFactory = new RequestHandlerFactory(serviceLocator.GetService<IClientSession>())
        };
        // The SSL port's certificate is bound before the listener opens it.
        _sslProtection = new SslProtectionService(new HttpListenerCertificateBinder(), new SelfSignedCertificateProvider(), configReader);
        _sslProtection.TryConfigureSslProtection(serverSettings, sslPort);
        _logger.LogInfo(string.Format("Server core constructed: server {0}, port {1}, SSL port {2}, state {3}.",
            serverId, port, sslPort, _host.State));
    }

    public void Start()
    {
        if (_networkServer.StartListener())
        {
            _logger.LogInfo("The network server is listening.");
        }
        else
        {
            _logger.LogError("The network server did not start listening.");
        }
    }

    public void Stop()
    {
        if (_networkServer != null)
        {
            _networkServer.RequestStop();
            _networkServer.WaitForShutdown(30 * 1000);
        }
        if (_host != null)
        {
            _host.Stop();
        }
        if (_sslProtection != null)
        {
            _sslProtection.Dispose();
        }
        _logger.LogInfo("Server core stopped.");
    }
}
