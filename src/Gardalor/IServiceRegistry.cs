/*
 * Contract that registers services by type pair, by instance, or by type pair loaded from an
 * assembly reference. The generic constraints require the service to be an IService and the
 * implementation to derive from it.
 */
namespace Gardalor
{
    public interface IServiceRegistry
    {
        void RegisterService<TService, TImplementation>() where TService : Gardalor.IService where TImplementation : TService;
        void RegisterInstance<TService>(TService instance) where TService : Gardalor.IService;
        void RegisterServiceFrom<TService, TImplementation>(AssemblyReference assembly) where TService : Gardalor.IService where TImplementation : TService;
    }
}
