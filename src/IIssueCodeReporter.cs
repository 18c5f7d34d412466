/*
 * Disposable IIssueReporter service that also accepts a bare IssueCode through ReportIssueCode.
 */
using System;
using Gardalor;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;

public interface IIssueCodeReporter: IService, IDisposable, IIssueReporter
{
	void ReportIssueCode(IssueCode issueCode);
}
