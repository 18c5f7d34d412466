using Gardalor;

public interface IResourceLocator : IService
{
    IRequestProcessor Resolve<T>(T identity) where T : IServerIdentity;
    ICommand FindResource(string name);
}
