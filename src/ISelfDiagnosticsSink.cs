using SelfDiagnostics = Gardalor.SelfDiagnostics;

public interface ISelfDiagnosticsSink : System.IDisposable
{
    void AddIssue(
        SelfDiagnostics.SelfDiagnosticsIssue issue);

    void Flush();

    void Clear();
}
