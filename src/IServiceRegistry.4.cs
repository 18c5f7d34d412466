/*
 * Looks up IService implementations by type, either as a sequence or as a single instance.
 */
using Gardalor;

public interface IServiceRegistry
{
    System.Collections.Generic.IEnumerable<TService> GetServices<TService>() where TService : IService
    ;

    TService GetService<TService>() where TService : IService
    ;
}
