using System.Collections.Generic;

/// <summary>
/// Extends the locator with lookup by a runtime Type instead of a generic argument.
/// </summary>
internal interface ITypedServiceLocator : IServiceLocator
{
    /// <inheritdoc cref="IServiceLocator.GetService"/>
    T0 GetServiceByType<T0>(System.Type serviceType);

    /// <summary>
    /// Returns every matching service, while GetServiceByType returns only the first.
    /// </summary>
    IEnumerable<T0> GetServicesByType<T0>(System.Type serviceType);
}
