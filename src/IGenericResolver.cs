/*
 * Service locator extension resolving one or all instances for a runtime type, returned as T.
 */
using System;
using System.Collections.Generic;

internal interface IGenericResolver : IServiceLocator
{
    T ResolveOne<T>(Type type);
    IEnumerable<T> ResolveAll<T>(Type type);
}
