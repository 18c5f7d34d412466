/*
 * Adapts an IRegistryQuery to IReportLocator, passing report lookups straight through to it.
 */
using System;
using System.Collections.Generic;

using Gardalor;
using Gardalor.GUI.Reports;

internal class ReportServiceLocator : IService, IReportLocator
{
    private readonly IRegistryQuery _serviceLocator;

    public ReportServiceLocator(IRegistryQuery serviceLocator)
    {
        if (serviceLocator == null)
        {
            throw new ArgumentNullException("serviceLocator");
        }

        _serviceLocator = serviceLocator;
    }

    public IEnumerable<T> GetReports<T>()
        where T : IReport
    {
        // The cast requires the injected object to implement IServiceLocator as well; if it does
        // not, this throws InvalidCastException.
        return ((IServiceLocator)_serviceLocator).GetAllReports<T>();
    }

    public T GetReport<T>(Type reportType)
        where T : IReport
    {
        return _serviceLocator.Get<T>(reportType);
    }
}
