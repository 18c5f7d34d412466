/*
 * Diagnostics messaging service that publishes issue notifiers, sends releasable messages, or
 * reports an issue by code, text and status.
 */
using Gardalor;
using Gardalor.SelfDiagnostics.Issues;

public interface IIssueMessenger : IService
{
    void Publish<T>(T message) where T : IIssueNotifier;

    void Notify<T>(T message) where T : IReleasableMessage;

    void ReportIssue(IssueCode code, string message, IssueStatus status);
}
