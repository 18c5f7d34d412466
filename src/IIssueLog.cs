using System;

public interface IIssueLog : IDisposable
{
    void LogIssue(Gardalor.SelfDiagnostics.SelfDiagnosticsIssue issue);
    void Flush();
    void ClearLog();
}
