/*
 * Registers services in three ways: mapping a service type to an implementation type, supplying a
 * ready instance, or mapping types under a request context. Each registered service type must
 * implement IService.
 */
using Gardalor;
using Gardalor.Logger;

#pragma warning disable 612

// ReSharper disable once InconsistentNaming
public interface IServiceRegistrar
{
    void RegisterType<TService, TImplementation>() where TService : IService where TImplementation : TService;

    void RegisterService<TService>(TService instance) where TService : IService;

    void RegisterWithContext<TService, TImplementation>(ServiceRequestContext selectName) where TService : IService where TImplementation : TService;
}
