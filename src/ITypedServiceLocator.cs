/*
 * Service locator that resolves one service or all services of a runtime type as T.
 */
using System;
using System.Collections.Generic;

internal interface ITypedServiceLocator : IServiceLocator
{
    T Resolve<T>(Type serviceType);
    IEnumerable<T> ResolveAll<T>(Type serviceType);
}
