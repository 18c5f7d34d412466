/*
 * Disposable reporter that reports through a diagnostics handler or sends one issue
 * asynchronously.
 */
using Gardalor;
using Gardalor.SelfDiagnostics;
using System;
using System.Threading.Tasks;

public interface ISelfDiagnosticsReporter2 : IDisposable
{
	void Report(ISelfDiagnosticsHandler handler);
	Task ReportAsync(SelfDiagnosticsIssue issue);
}
