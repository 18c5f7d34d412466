/*
 * Disposable service resolver that creates scopes and lists the types registered for a service
 * type.
 */
using Gardalor;
using System;
using System.Collections.Generic;

public interface IScopeFactory : IService, IDisposable, IServiceResolver2
{
    IServiceResolver2 CreateScope();
    IEnumerable<Type> GetRegisteredTypes(Type serviceType);
}
