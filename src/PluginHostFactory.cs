/*
 * Supplies services to analytics plugins. InjectDependencies must run first. It stores the config
 * data service, push subsystem and command sender, builds a PluginsConfigReader from the common
 * config reader and system info provider, and sets up the global action host. The Create methods
 * for byte memory managers, file transaction managers and TCP client factories build a new object
 * on each call, while the others return the stored instances.
 */
using System;

using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Фабрика для аналитиков и плагинов.
/// </summary>
public class PluginHostFactory
    : IPluginHostFactory
{
    private IPluginConfigDataService _pluginConfigDataService;
    private IPushSubsystem _pushSubsystem;
    private IPluginsConfigReader _pluginsConfigReader;

    private IAnalystPluginCommandSender _analystPluginCommandSender;

    public IBytesMemoryManager CreateBytesMemoryManager(long maxBufferPoolSize = 16777216L, int maxBufferSize = 524288)
    {
        return BytesMemoryManager.Create(maxBufferPoolSize, maxBufferSize);
    }

    public IFileTransactionManager CreateFileTransactionManager()
    {
        return new FileTransactionManager();
    }

    public ITcpClientFactory CreateTcpClientFactory(ConnectionParameters conParams)
    {
        // Before injection _pushSubsystem is null and is passed on as null.
        return new ConnectionFactory(_pushSubsystem, conParams);
    }

    public IPluginConfigDataService CreatePluginConfigDataService()
    {
        // Only this getter refuses to run before injection; the command sender and config reader
        // getters return null instead.
        if (_pluginConfigDataService == null)
        {
            throw new GardalorException("The dependences in the Pluginhostfabric class are not injected.");
        }

        return _pluginConfigDataService;
    }

    public IAnalystPluginCommandSender CreateAnalystPluginCommandSender()
    {
        return _analystPluginCommandSender;
    }

    public IPluginsConfigReader CreatePluginsConfigReader()
    {
        return _pluginsConfigReader;
    }

    internal void InjectDependencies(IPluginConfigDataService pluginConfigDataService, IPushSubsystem pushSubsystem, ICommonConfigReader commonConfigReader, IAnalystPluginCommandSender analystPluginCommandSender, ISystemInfoProvider systemInfoProvider)
    {
        // All checks run before any assignment, so a rejected call leaves the factory unchanged.
        if (pluginConfigDataService == null)
        {
            throw new ArgumentNullException("pluginConfigDataService");
        }

        if (pushSubsystem == null)
        {
            throw new ArgumentNullException("pushSubsystem");
        }

        if (commonConfigReader == null)
        {
            throw new ArgumentNullException("commonConfigReader");
        }

        if (analystPluginCommandSender == null)
        {
            throw new ArgumentNullException("analystPluginCommandSender");
        }

        _pluginConfigDataService = pluginConfigDataService;
        _pushSubsystem = pushSubsystem;
        _pluginsConfigReader = new PluginsConfigReader(commonConfigReader, systemInfoProvider);
        _analystPluginCommandSender = analystPluginCommandSender;
        // Also sets static action-host state, so injection affects code beyond this factory.
        Gardalor.Action_.ActionHostFactory.Initialize(commonConfigReader);
        Gardalor.Action_.ActionHost.PluginCommandSender = analystPluginCommandSender;
    }
}
