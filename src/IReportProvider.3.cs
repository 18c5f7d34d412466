/*
 * Service that returns every report of a requested report type, or one report selected by a Type.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.GUI.Reports;

public interface IReportProvider : IService
{
	IEnumerable<TReport> GetReports<TReport>() where TReport : IReport;
	TReport GetReport<TReport>(Type reportType) where TReport : IReport;
}
