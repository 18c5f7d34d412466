using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// What the host builds for plugins and analysts (PluginHost.CreatePluginHostFabric).
/// </summary>
public interface IPluginHostFactory
{
    IBytesMemoryManager CreateBytesMemoryManager(long maxBufferPoolSize = 16777216L, int maxBufferSize = 524288);

    IFileTransactionManager CreateFileTransactionManager();

    ITcpClientFactory CreateTcpClientFactory(ConnectionParameters conParams);

    IPluginConfigDataService CreatePluginConfigDataService();

    IAnalystPluginCommandSender CreateAnalystPluginCommandSender();

    IPluginsConfigReader CreatePluginsConfigReader();
}
