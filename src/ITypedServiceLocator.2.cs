/*
 * Internal locator extension that resolves one or many services from a runtime Type argument.
 */
using System.Collections.Generic;

internal interface ITypedServiceLocator : IServiceLocator
{
    /// <inheritdoc cref="IServiceLocator.GetService"/>
    T GetServiceByType<T>(System.Type serviceType);

    IEnumerable<T> GetServicesByType<T>(System.Type serviceType);
}
