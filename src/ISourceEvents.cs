/// <summary>
/// Exposes ConnectionChanged and StatusChanged events, both typed as IssueReportedHandler.
/// </summary>
public interface ISourceEvents
{
    event IssueReportedHandler ConnectionChanged;
    event IssueReportedHandler StatusChanged;
}
