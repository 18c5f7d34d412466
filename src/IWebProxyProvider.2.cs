using System.Net;
using Gardalor;
using Gardalor.Proxy;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IWebProxyProvider : IService
{
	/// <summary>
	/// Maps the given ProxySettings to a System.Net IWebProxy.
	/// </summary>
	IWebProxy GetWebProxy(ProxySettings proxySettings);
}
