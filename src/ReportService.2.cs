/*
 * Serves reports through a service resolver. GetReports casts the resolver to IServiceLocator to
 * list every registered T, and GetReport resolves one T for the given concrete type.
 */
using System;
using System.Collections.Generic;
using Gardalor.GUI.Reports;

class ReportService: Gardalor.IService, IReportProvider
{
    readonly IServiceResolver _resolver;

    public ReportService(IServiceResolver resolver)
    {
        if (resolver == null)
            throw new System.ArgumentNullException("serviceLocator");

        _resolver = resolver;
    }

    public IEnumerable<T> GetReports<T>() where T : IReport
    {
        return ((IServiceLocator)_resolver).GetServices<T>();
    }

    public T GetReport<T>(Type concreteType) where T : IReport
    {
        return _resolver.ResolveService<T>(concreteType);
    }
}
