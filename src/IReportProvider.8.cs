/*
 * Report service that enumerates reports typed as T or fetches one by its runtime Type, returned
 * as T.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.GUI.Reports;
using System;
using System.Collections.Generic;
using System.ServiceModel;

public interface IReportProvider : IService
{
    IEnumerable<T> GetReports<T>() where T : IReport;
    T GetReport<T>( Type reportType ) where T : IReport;
}
