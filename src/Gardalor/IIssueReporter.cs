/*
 * Disposable service contract with three paths: event sources are submitted, runnable services are
 * registered, and issues are reported directly with a code, a message and a status.
 */
using System;

namespace Gardalor
{
    public interface IIssueReporter : Gardalor.IService, IDisposable
    {
        void SubmitItem<T>(T item) where T : IEventSource;
        void RegisterItem<T>(T item) where T : IRunnableService;
        void ReportIssue(Gardalor.SelfDiagnostics.Issues.IssueCode code, string message, Gardalor.SelfDiagnostics.Issues.IssueStatus status);
    }
}
