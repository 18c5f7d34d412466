public interface IRestResourceRegistry : Gardalor.IService
{
    void RegisterResource<T>() where T : Gardalor.Rest.IRestResourcesResolver;
    void RegisterResourceInstance<T>(T resolver) where T : Gardalor.Rest.IRestResourcesResolver;
}
