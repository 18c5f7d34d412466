/*
 * Resolves a single service by type, which may be null, or all services of a type.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

public interface IDependencyResolver : IDisposable
{
    [CanBeNull]
    object GetService(Type serviceType);
    IEnumerable<object> GetServices(Type serviceType);
}
