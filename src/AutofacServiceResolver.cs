/*
 * Adapts an Autofac lifetime scope to the service resolution interfaces. Resolving one service or
 * all of them goes through a LifetimeScopeResolver2 that wraps the given scope. Registered
 * implementation types are read directly from the component registry. CreateScope opens a child
 * scope tagged "AutofacWebRequest" and wraps it in a new resolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Core;
using Autofac.Core.Activators.Reflection;

class AutofacServiceResolver : Gardalor.IService, IDisposable, IScopeFactory, IServiceResolver2
{
    private bool _disposed;
    private readonly ILifetimeScope _container;
    private readonly IServiceResolver2 _serviceResolver;

    /// <summary>
    /// Initializes <see cref="AutofacServiceResolver"/>.
    /// </summary>
    public AutofacServiceResolver(ILifetimeScope container)
    {
        if (container == null)
            throw new ArgumentNullException("container");

        _container = container;
        _serviceResolver = new LifetimeScopeResolver2(container);
    }

    /// <summary>
    /// Resolves a service from the container
    /// </summary>
    public object Resolve(Type type)
    {
        return _serviceResolver.Resolve(type);
    }

    /// <inheritdoc />
    public IEnumerable<object> ResolveAll(Type type)
    {
        return _serviceResolver.ResolveAll(type);
    }

    public IEnumerable<Type> GetRegisteredTypes(Type serviceType)
    {
        // Only reflection-activated registrations are kept, so components registered as instances
        // or lambdas yield no type.
        var servicesRegisteredTypes = _container.ComponentRegistry
            .RegistrationsFor(new TypedService(serviceType))
            .Select(x => x.Activator)
            .OfType<ReflectionActivator>();

        return servicesRegisteredTypes.Select(x => x.LimitType);
    }

    /// <inheritdoc />
    public IServiceResolver2 CreateScope()
    {
        return new LifetimeScopeResolver2(_container.BeginLifetimeScope("AutofacWebRequest"));
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // This guard makes repeated Dispose calls a no-op; only the wrapper built in the
        // constructor is disposed here.
        if (_disposed)
            return;
        
        _serviceResolver.Dispose();
        _disposed = true;
    }
}
