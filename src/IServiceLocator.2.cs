/*
 * Resolves one service, or all registered services, of a given IService type.
 */
#region

using System.Collections.Generic;
using Gardalor;

#endregion

public interface IServiceLocator
{
    IEnumerable<T> GetServices<T>()
        where T : IService;

    T GetService<T>()
        where T : IService;
}
