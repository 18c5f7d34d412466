/// <summary>
/// A source of self-diagnostics issues: raises an issue and later reports it resolved.
/// </summary>
public interface IIssueEvents
{
    event IssueEventHandler IssueRaised;
    event IssueEventHandler IssueResolved;
}
