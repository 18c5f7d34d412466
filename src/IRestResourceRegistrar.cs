/*
 * Registers REST resources, either all of them through a resolver type or through one resolver
 * instance.
 */
using Gardalor;
using Gardalor.Rest;

public interface IRestResourceRegistrar : IService
{
    void RegisterAllResources<TResolver>() where TResolver : IRestResourcesResolver;

    void RegisterResource<TResolver>(TResolver resolver) where TResolver : IRestResourcesResolver;
}
