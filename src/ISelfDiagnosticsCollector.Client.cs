using System;
using Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsCollector : IDisposable
{
    void ReportIssue(SelfDiagnosticsIssue issue);
    void Reset();
    void Flush();
}
