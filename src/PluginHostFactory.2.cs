/*
 * Supplies the services a plugin host needs. The bytes memory manager, file transaction manager
 * and TCP client factory are created new on every call. The config data service, config reader and
 * analyst command sender are single instances stored by InjectDependencies, so that method must be
 * called before they are requested.
 */
using System;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.Frozen.ConfigStorage;
using Gardalor.RealTimeFrameProviding;

public class PluginHostFactory : IPluginHostFactory
{
    private IPluginConfigDataService _pluginConfigDataService;

    private ISocketConnector _pushSubsystem;

    private IPluginsConfigReader _pluginsConfigReader;

    private IAnalystPluginCommandSender _analystPluginCommandSender;

    public IBytesMemoryManager CreateBytesMemoryManager(long maxBufferPoolSize = 16777216L, int maxBufferSize = 524288)
    {
        return BytesMemoryManager.CreateManager(maxBufferPoolSize, maxBufferSize);
    }

    public IFileTransactionManager CreateFileTransactionManager()
    {
        return new FileTransactionManager();
    }

    public ITcpClientFactory CreateTcpClientFactory(ConnectionParameters conParams)
    {
        // Before injection, _pushSubsystem is null and is passed to TcpClientFactory as null.
        return new TcpClientFactory(_pushSubsystem, conParams);
    }

    public IPluginConfigDataService CreatePluginConfigDataService()
    {
        // This is the only accessor that throws when InjectDependencies has not run.
        if (_pluginConfigDataService == null)
        {
            throw new GardalorException("Не произведена инъекция зависимостей в класс PluginHostFabric.");
        }

        return _pluginConfigDataService;
    }

    public IAnalystPluginCommandSender CreateAnalystPluginCommandSender()
    {
        // Returns null before injection, and the same instance on every call after it.
        return _analystPluginCommandSender;
    }

    public IPluginsConfigReader CreatePluginsConfigReader()
    {
        return _pluginsConfigReader;
    }

    /// <summary>
    /// All four argument checks run before any field is assigned, so a failed call leaves earlier
    /// injected values unchanged. systemInfoProvider is not among the checked arguments and is
    /// handed to PluginsConfigReader as given.
    /// </summary>
    internal void InjectDependencies(IPluginConfigDataService pluginConfigDataService, ISocketConnector pushSubsystem, ICommonConfigReader commonConfigReader, IAnalystPluginCommandSender analystPluginCommandSender, ISystemInfoProvider systemInfoProvider)
    {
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
        // A new reader is built on each call, so calling InjectDependencies again replaces the
        // stored instance.
        _pluginsConfigReader = new PluginsConfigReader(commonConfigReader, systemInfoProvider);
        _analystPluginCommandSender = analystPluginCommandSender;
    }
}
