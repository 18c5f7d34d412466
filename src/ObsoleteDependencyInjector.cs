/*
 * Obsolete pass-through that forwards five service dependencies to PluginHostFactory2 of the
 * PluginHost given at construction. It adds no logic of its own. That host and its factory must be
 * non-null when InjectDependencies runs, or the call throws NullReferenceException.
 */
using System;
using Gardalor.Analysis;
using Gardalor.Config;

[Obsolete]
public class ObsoleteDependencyInjector
{
    private readonly PluginHost _pluginHost;

    [Obsolete]
    public ObsoleteDependencyInjector(PluginHost pluginHost)
    {
        _pluginHost = pluginHost;
    }

    [Obsolete]
    public void InjectDependencies(
        IPluginConfigDataService pluginConfigDataService,
        IPushSubsystem pushSubsystem,
        ICommonConfigReader commonConfigReader,
        IAnalystPluginCommandSender analystPluginCommandSender,
        ISystemInfoProvider systemInfoProvider)
    {
        _pluginHost.PluginHostFactory2.InjectDependencies(pluginConfigDataService, pushSubsystem, commonConfigReader, analystPluginCommandSender, systemInfoProvider);
    }
}
