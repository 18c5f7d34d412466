/// <summary>
/// Callback signature that carries one IssueEventArgs and returns nothing.
/// </summary>
public delegate void IssueReportedHandler(IssueEventArgs issue);
