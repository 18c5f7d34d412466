/*
 * Self-diagnostics service where issues are added and removed, and a status is reported by issue
 * code and message.
 */
using System;
using Gardalor.SelfDiagnostics.Issues;

public interface ISelfDiagnosticsService : Gardalor.IService, IDisposable
{
    void AddIssue<TIssue>(TIssue issue) where TIssue : IItemEventSource;
    void RemoveIssue<TIssue>(TIssue issue) where TIssue : IWorker;
    void ReportStatus(IssueCode code, string message, IssueStatus status);
}
