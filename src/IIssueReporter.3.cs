/*
 * Issue-reporting service with generic methods for event-source and session-runner issues, and a
 * method that sets the status and message for an issue code.
 */
using Gardalor;
using Gardalor.SelfDiagnostics.Issues;

public interface IIssueReporter : IService
{
    void ReportIssue<T>(T issue) where T : IEventSource;

    void ReportSessionIssue<T>(T issue) where T : ISessionRunner;

    void SetIssueStatus(IssueCode code, string message, IssueStatus status);
}
