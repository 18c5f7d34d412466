/*
 * Adapts an Autofac lifetime scope to IServiceResolver2. Single resolution returns null for
 * unregistered types. ResolveAll asks Autofac for IEnumerable of the type. This object owns the
 * scope and disposes it once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;

internal class LifetimeScopeResolver2 : IDisposable, IServiceResolver2
{
    public LifetimeScopeResolver2(ILifetimeScope lifetimeScope)
    {
        if (lifetimeScope == null)
        {
            throw new ArgumentNullException(nameof(lifetimeScope));
        }

        _lifetimeScope = lifetimeScope;
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        _lifetimeScope.Dispose();

        _disposed = true;
    }

    public object Resolve(Type dependedOnType)
    {
        // ResolveOptional yields null instead of throwing when the type is not registered.
        return _lifetimeScope.ResolveOptional(dependedOnType);
    }

    public IEnumerable<object> ResolveAll(Type dependedOnType)
    {
        // An unregistered type returns an empty sequence without querying the scope.
        if (!_lifetimeScope.IsRegistered(dependedOnType))
        {
            return Enumerable.Empty<object>();
        }

        var enumerableForService = typeof(IEnumerable<>).MakeGenericType(dependedOnType);

        // The cast relies on IEnumerable covariance, so dependedOnType must be a reference type.
        return (IEnumerable<object>)_lifetimeScope.Resolve(enumerableForService);
    }

    private bool _disposed;
    private readonly ILifetimeScope _lifetimeScope;
}
