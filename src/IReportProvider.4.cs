/*
 * Service that enumerates reports of a given type and creates a report from a concrete report
 * type.
 */
using System;
using System.Collections.Generic;

using Gardalor;
using Gardalor.GUI.Reports;

public interface IReportProvider : IService
{
	IEnumerable<T> GetReports<T>() where T : IReport;

	T CreateReport<T>(Type reportType) where T : IReport;
}
