using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Makes the TCP clients and web requests of one device connection (IPluginHostFactory.CreateTcpClientFactory).
/// </summary>
public interface ITcpClientFactory
{
    ITcpClient CreateTcpClient();

    ITcpClient CreateTcpClient(ConnectionParameters conParams);

    ITcpClient CreateTcpClient(bool isNarrow, bool ipv6Enabled);

    IWebRequest CreateWebRequest(string queryPath);
}
