/*
 * Builds an IWebProxy from ProxySettings. Disabled settings give the system proxy; otherwise the
 * proxy uses the given address and port, with the login and password as credentials.
 */
using System.Net;
using Gardalor;
using Gardalor.Proxy;

class WebProxyService : IService, IProxyProvider
{
    public IWebProxy CreateWebProxy(ProxySettings proxySettings)
    {
        if (!proxySettings.IsProxyEnabled)
        {
            return WebRequest.GetSystemWebProxy();
        }
        return new WebProxy(proxySettings.IpAddress, proxySettings.Port)
        {
            Credentials = new NetworkCredential(proxySettings.Login, proxySettings.Password)
        };
    }
}
