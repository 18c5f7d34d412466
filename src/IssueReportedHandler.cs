/// <summary>
/// Handler for events that carry an internal issue.
/// </summary>
public delegate void IssueReportedHandler(InternalIssue issue);
