using System;
using Gardalor;
using Gardalor.SelfDiagnostics.Issues;

public interface ISelfDiagnosticsReporter3 : IService, IDisposable, IDiagnosticsService
{
    /// <summary>
    /// Reports a single issue by its code.
    /// </summary>
    void ReportIssue(IssueCode code);
}
