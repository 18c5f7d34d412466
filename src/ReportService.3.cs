/*
 * Lists and creates reports by delegating to the injected resolver.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.GUI.Reports;

internal class ReportService : IService, IReportProvider
{
    private readonly IGenericResolver _locator;
    public ReportService(IGenericResolver locator)
    {
        if(locator == null)
        {
            throw new ArgumentNullException("serviceLocator");
        }

        _locator = locator;
    }

    public IEnumerable<T> GetReports<T>() where T : IReport
    {
        // The cast throws InvalidCastException if the resolver does not also implement
        // IServiceLocator.
        return ((IServiceLocator)_locator).GetServices<T>();
    }

    public T CreateReport<T>(Type type) where T : IReport
    {
        return _locator.ResolveOne<T>(type);
    }
}
