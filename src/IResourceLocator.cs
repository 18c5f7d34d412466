using Gardalor;

public interface IResourceLocator : IService
{
    IRequestProcessor Resolve<T0>(T0 identity) where T0 : IServerIdentity;
    ICommand FindResource(string name);
}
