/*
 * Locator contract that returns one service, or a sequence of services, of an IService-derived
 * type.
 */
using Gardalor;
using System.Collections.Generic;

public interface IServiceLocator
{
    IEnumerable<T> GetServices<T>() where T : IService;

    T GetService<T>() where T : IService;
}
