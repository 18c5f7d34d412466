/*
 * Internal locator that resolves one service, or all services, of a given type and returns them as
 * T.
 */
using System;
using System.Collections.Generic;

internal interface IServiceResolver : IServiceLocator
{
    T ResolveService<T>(Type serviceType);
    IEnumerable<T> ResolveAllServices<T>(Type serviceType);
}
