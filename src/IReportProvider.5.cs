/// <summary>
/// Service returning all reports of a report type, or a single report selected by its runtime type.
/// </summary>
public interface IReportProvider : Gardalor.IService {
    System.Collections.Generic.IEnumerable<T> GetReports<T>() where T : Gardalor.GUI.Reports.IReport;

    T GetReport<T>(System.Type reportType) where T : Gardalor.GUI.Reports.IReport;
}
