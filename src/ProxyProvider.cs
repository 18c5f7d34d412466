/*
 * Gives the system proxy when the proxy is disabled. Otherwise it builds a WebProxy for the
 * configured host and port that sends the configured login and password.
 */
using System.Net;

using Gardalor;
using Gardalor.Proxy;

class ProxyProvider : IService, IProxyProvider
{
	public IWebProxy CreateWebProxy(ProxySettings proxySettings)
	{
		if (!proxySettings.IsProxyEnabled) {
			return WebRequest.GetSystemWebProxy();
		}

		var proxy = new WebProxy(proxySettings.IpAddress, proxySettings.Port) {
			Credentials = new NetworkCredential(proxySettings.Login, proxySettings.Password)
		};

		return proxy;
	}
}
