/*
 * Locator returning one service or all services of a given service type.
 */
using System.Collections.Generic;

public interface IServiceLocator
{
	IEnumerable<T> GetServices<T>() where T : Gardalor.IService;
	T GetService<T>() where T : Gardalor.IService;
}
