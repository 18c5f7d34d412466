/*
 * Service that builds a System.Net IWebProxy from proxy settings.
 */
namespace Gardalor
{
    using Gardalor.Proxy;
    using System.Net;

    public interface IProxyProvider : IService
    {
        IWebProxy CreateWebProxy(ProxySettings settings);
    }
}
