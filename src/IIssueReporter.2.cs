/*
 * Disposable service contract that extends IIssueMessenger and reports one IssueCode per call.
 */
using System;
using Gardalor;
using Gardalor.SelfDiagnostics.Issues;

public interface IIssueReporter : IService, IDisposable, IIssueMessenger
{
    void ReportIssue(IssueCode code);
}
