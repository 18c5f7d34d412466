public interface ISessionProvider : Gardalor.IService, System.IDisposable, IDependencyResolver {
    IDependencyResolver CreateSession();
    System.Collections.Generic.IEnumerable<System.Type> GetImplementations(System.Type serviceType);
}
