public interface IDiagnosticsSink2 : System.IDisposable {
    void Record(Gardalor.SelfDiagnostics.SelfDiagnosticsIssue issue);
    void Flush();
    void Clear();
}
