/// <summary>
/// Receives status updates as plain strings.
/// </summary>
public interface IStatusReporter
{
    void ReportStatus(string status);
}
