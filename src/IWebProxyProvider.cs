/*
 * Builds an IWebProxy from the given proxy settings, as a service.
 */
using System.Net;

using Gardalor;
using Gardalor.Proxy;

public interface IWebProxyProvider : IService
{
	IWebProxy GetWebProxy( ProxySettings proxySettings );
}
