/*
 * Passes five services on to the plugin host's factory so that plugins can receive them.
 */
using System;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.Frozen.ConfigStorage;

[Obsolete]
public class PluginInjectionAdapter
{
    private readonly PluginHost _pluginHost;

    [Obsolete]
    public PluginInjectionAdapter(PluginHost pluginHost)
    {
        _pluginHost = pluginHost;
    }

    [Obsolete]
    public void InjectDependencies(IPluginConfigDataService pluginConfigDataService,
        ISocketConnector pushSubsystem, ICommonConfigReader commonConfigReader,
        IAnalystPluginCommandSender analystPluginCommandSender, ISystemInfoProvider systemInfoProvider)
    {
        // HostFactory is read on each call and receives the arguments in the same order as they
        // arrive here.
        _pluginHost.HostFactory
            .InjectDependencies(pluginConfigDataService, pushSubsystem, commonConfigReader,
                analystPluginCommandSender, systemInfoProvider);
    }
}
