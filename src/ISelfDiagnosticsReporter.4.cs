/// <summary>
/// Disposable reporter of self-diagnostics issues, with explicit Start and Stop calls.
/// </summary>
public interface ISelfDiagnosticsReporter : System.IDisposable {
    void Report(Gardalor.SelfDiagnostics.SelfDiagnosticsIssue issue);

    void Start();

    void Stop();
}
