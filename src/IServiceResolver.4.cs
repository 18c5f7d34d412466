/*
 * Internal IServiceRegistry extension that resolves one or many services of a given Type as T.
 */
using System;
using System.Collections.Generic;

internal interface IServiceResolver : IServiceRegistry
{
    T ResolveService<T>( Type serviceType );
    IEnumerable<T> ResolveServices<T>( Type serviceType );
}
