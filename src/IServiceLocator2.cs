/*
 * Resolves one service, or all services, of a given IService type.
 */
using Gardalor;
using System.Collections.Generic;

public interface IServiceLocator2
{
	IEnumerable<TService> GetServices<TService>() where TService : IService;
	TService GetService<TService>() where TService : IService;
}
