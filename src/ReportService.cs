/*
 * Supplies reports by delegating to the injected IServiceResolver, returning either all registered
 * services of a report type or one resolved for a given Type. A null resolver is rejected at
 * construction.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.GUI.Reports;

internal class ReportService : IService, IReportProvider
{
    private readonly IServiceResolver _serviceLocator;

    public ReportService(IServiceResolver serviceLocator)
    {
        if (serviceLocator == null)
        {
            throw new ArgumentNullException(nameof(serviceLocator));
        }
        _serviceLocator = serviceLocator;
    }

    public IEnumerable<T> GetReports<T>() where T : IReport
    {
        return _serviceLocator.GetServices<T>();
    }

    public T GetReport<T>(Type type) where T : IReport
    {
        return _serviceLocator.ResolveService<T>(type);
    }
}
