using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.GUI.Reports;

/// <summary>
/// A report service that lists reports and creates one from a given type.
/// </summary>
public interface IReportProvider : IService
{
    IEnumerable<T0> GetReports<T0>()
        where T0 : IReport;

    /// <summary>
    /// The created report is returned as T0, so reportType must be compatible with T0.
    /// </summary>
    T0 CreateReport<T0>(Type reportType)
        where T0 : IReport;
}
