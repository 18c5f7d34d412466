using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.GUI.Reports;

/// <summary>
/// A report service that lists reports and creates one from a given type.
/// </summary>
public interface IReportProvider : IService
{
    IEnumerable<T> GetReports<T>()
        where T : IReport;

    /// <summary>
    /// The created report is returned as T, so reportType must be compatible with T.
    /// </summary>
    T CreateReport<T>(Type reportType)
        where T : IReport;
}
