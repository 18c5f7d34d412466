/*
 * Service hub that attaches and detaches diagnostic event sources and accepts issue reports with
 * code, details and status.
 */
using System;
using Gardalor;
using Gardalor.SelfDiagnostics.Issues;

public interface IDiagnosticsHub : IService, IDisposable
{
    void AttachEventSource<T>(T eventSource) where T : ISourceEvents;
    void DetachEventSource<T>(T eventSource) where T : IEventSourceScope;
    void ReportIssue(IssueCode code, string details, IssueStatus status);
}
