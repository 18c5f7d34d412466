/*
 * Disposable self-diagnostics service that takes issue notifiers and releasable resources and sets
 * the status of an issue code with a diagnostics message.
 */
using System;
using Gardalor;
using Gardalor.SelfDiagnostics.Issues;

public interface ISelfDiagnosticsReporter2 : IService, IDisposable
{
    void AddNotifier<TNotifier>(TNotifier system) where TNotifier : IIssueNotifier;
    void AddSink<TResource>(TResource system) where TResource : IReleasableResource;

    void SetIssueStatus(IssueCode issueCode, string diagnosticsMessage,
        IssueStatus issueStatus);
}
