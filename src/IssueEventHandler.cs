/// <summary>
/// Delegate type taking an IssueEventArgs, used by both events of IIssueNotifier.
/// </summary>
public delegate void IssueEventHandler(IssueEventArgs issue);
