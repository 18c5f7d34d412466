/*
 * Delegate type for callbacks that receive a ReportedIssue; IIssueNotifier's events use it.
 */
using Gardalor.Analysis.Analytic;

public delegate void IssueHandler(ReportedIssue issue);
