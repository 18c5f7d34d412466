/*
 * Service returning all reports of a type, or one report chosen by a Type argument.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.GUI.Reports;

public interface IReportService : IService
{
    IEnumerable<T> GetReports<T>() where T : IReport;
    T GetReport<T>(Type reportType) where T : IReport;
}
