/// <summary>
/// A callback that receives one diagnostic issue.
/// </summary>
public delegate void SelfDiagnosticsIssueHandler(DiagnosticIssue issue);
