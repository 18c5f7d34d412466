/*
 * Service listing reports of type R and creating one from a runtime report type.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.GUI.Reports;

public interface IReportProvider : IService
{
    IEnumerable<R> GetReports<R>() where R : IReport;
    R CreateReport<R>(Type reportType) where R : IReport;
}
