/*
 * Returns all reports of a generic type, or one report chosen by a runtime Type.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.GUI.Reports;

public interface IReportProvider : IService
{
    IEnumerable<T> GetReports<T>() where T : IReport;
    T GetReport<T>(Type reportType) where T : IReport;
}
