public interface IProxyResolver : Gardalor.IService
{
    System.Net.IWebProxy CreateWebProxy(Gardalor.Proxy.ProxySettings settings);
}
