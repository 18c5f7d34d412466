/*
 * Internal locator extension that resolves one service, or all services, for a runtime Type as T.
 */
using System;
using System.Collections.Generic;

namespace Gardalor
{
    internal interface IServiceResolver : IServiceLocator
    {
        T ResolveService<T>(Type serviceType);
        IEnumerable<T> ResolveServices<T>(Type serviceType);
    }
}
