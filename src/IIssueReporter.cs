/*
 * Disposable self-diagnostics reporter that reports issues by issue code.
 */
using System;

public interface IIssueReporter : Gardalor.IService, IDisposable, ISelfDiagnosticsReporter2
{
	void ReportIssue(Gardalor.SelfDiagnostics.Issues.IssueCode issueCode);
}
