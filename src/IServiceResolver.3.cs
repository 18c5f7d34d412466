/// <summary>
/// Internal service locator that resolves one service or all services for a runtime type.
/// </summary>
internal interface IServiceResolver : IServiceLocator {
    T ResolveService<T>(System.Type serviceType);

    System.Collections.Generic.IEnumerable<T> ResolveAllServices<T>(System.Type serviceType);
}
