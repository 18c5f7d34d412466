/*
 * Resolves IService instances by type, either one through GetService or all through GetServices.
 */
using System.Collections.Generic;

public interface IServiceLocator
{
    IEnumerable<TService> GetServices<TService>() where TService : Gardalor.IService;
    TService GetService<TService>() where TService : Gardalor.IService;
}
