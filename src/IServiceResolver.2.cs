/*
 * Disposable resolver that returns one service object or all service objects for a Type.
 */
using System;
using System.Collections.Generic;

public interface IServiceResolver : IDisposable
{
    object ResolveService(Type serviceType);
    IEnumerable<object> ResolveAllServices(Type serviceType);
}
