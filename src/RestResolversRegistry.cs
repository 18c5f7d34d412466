using Autofac;

/// <summary>
/// Registry of REST resource resolvers
/// </summary>
class RestResolversRegistry : Gardalor.IService, IRestResolverProvider, IRestResolverRegistry
{
    private readonly Autofac.IContainer _childContainer;

    /// <summary>
    /// Initializes the registry
    /// </summary>
    /// <param name="childContainer">container</param>
    public RestResolversRegistry(Autofac.IContainer childContainer)
    {
        _childContainer = childContainer;
    }

    /// <summary>
    /// Returns the registered REST resource resolvers
    /// </summary>
    public System.Collections.Generic.IEnumerable<Gardalor.Rest.IRestResourcesResolver> GetResolvers()
    {
        // The scope is disposed on return, while the resolved SingleInstance or RegisterInstance
        // objects live in the container, so they stay usable.
        using (var scope = _childContainer.BeginLifetimeScope())
        {
            // With no resolver registered, an empty list is returned instead of an exception.
            if (!scope.IsRegistered<System.Collections.Generic.IEnumerable<Gardalor.Rest.IRestResourcesResolver>>())
                return new System.Collections.Generic.List<Gardalor.Rest.IRestResourcesResolver>();

            return scope.Resolve<System.Collections.Generic.IEnumerable<Gardalor.Rest.IRestResourcesResolver>>();
        }
    }

    /// <summary>
    /// Registers a REST resource resolver type.
    /// </summary>
    public void RegisterResolver<T>() where T : Gardalor.Rest.IRestResourcesResolver
    {
        var builder = new Autofac.ContainerBuilder();
        builder.RegisterType<T>().As<Gardalor.Rest.IRestResourcesResolver>().SingleInstance();
        // ContainerBuilder.Update changes the built container in place; each call adds one more
        // resolver rather than replacing earlier ones.
        builder.Update(_childContainer);
    }

    /// <summary>
    /// Registers a REST resource resolver instance.
    /// </summary>
    public void AddResolver<T>(T provider) where T : Gardalor.Rest.IRestResourcesResolver
    {
        var builder = new Autofac.ContainerBuilder();
        // Registering the instance under the interface makes it appear among GetResolvers results
        // next to the type registrations.
        builder.RegisterInstance<Gardalor.Rest.IRestResourcesResolver>(provider);
        builder.Update(_childContainer);
    }
}
