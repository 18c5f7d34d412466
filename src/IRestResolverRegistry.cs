/*
 * Registers REST resource resolvers either by type parameter alone or as a ready instance.
 */
using Gardalor;
using Gardalor.Rest;

public interface IRestResolverRegistry : IService
{
    void RegisterResolver<TResolver>() where TResolver : IRestResourcesResolver;
    void AddResolver<TResolver>(TResolver resolver) where TResolver : IRestResourcesResolver;
}
