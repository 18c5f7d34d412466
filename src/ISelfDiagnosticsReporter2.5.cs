/*
 * Disposable reporter that is configured with settings and sends self-diagnostics issues
 * asynchronously.
 */
using System;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsReporter2: IDisposable  {
	void Configure(_g9FgekPFS3LU32EVPuaccFfTuQA settings);
	Task ReportIssueAsync(SelfDiagnosticsIssue issue);
}
