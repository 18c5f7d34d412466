/*
 * Declares an event source with connect and disconnect calls and four lifecycle events, plus a
 * disposable issue-reporting service.
 */
using System;
using Gardalor.SelfDiagnostics.Issues;

public interface IEventSource
{
    void Disconnect();
    void Connect();
    event EventHandler Opened;
    event EventHandler Closed;
    event EventHandler Updated;
    event EventHandler Failed;
}

public interface IIssueReporter : Gardalor.IService, IDisposable, ISelfDiagnosticsService
{
    void ReportIssue(IssueCode code);
}
