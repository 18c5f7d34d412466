/// <summary>
/// Source of issue events, one raised when an issue is reported and one when it is cleared.
/// </summary>
public interface IIssueNotifier
{
    event IssueReportedHandler IssueRaised;
    event IssueReportedHandler IssueCleared;
}
