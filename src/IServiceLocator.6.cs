/*
 * Looks up IService implementations by type, returning either all of them or one.
 */
using System.Collections.Generic;
using Gardalor;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IServiceLocator
{
    IEnumerable<T> GetAllServices2<T>()
        where T : IService;

    T GetService2<T>() where T : IService;
}
#pragma warning restore 1591
