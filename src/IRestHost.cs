/*
 * Service that registers REST resource resolvers, either by type alone or as a supplied instance.
 */
using Gardalor;
using Gardalor.Rest;

public interface IRestHost : IService
{
    void RegisterResource<TResourcesResolver>()
        where TResourcesResolver : IRestResourcesResolver;
    void RegisterResource<TResourcesResolver>(TResourcesResolver resourcesResolver)
        where TResourcesResolver : IRestResourcesResolver;
}
