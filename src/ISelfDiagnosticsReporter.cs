using System;
using System.Threading.Tasks;
using Gardalor.SelfDiagnostics;

/// <summary>
/// Submission returns a Task, so failures surface only when that task is awaited.
/// </summary>
public interface ISelfDiagnosticsReporter : IDisposable
{
    void RegisterSink(IDiagnosticsSink info);

    /// <summary>
    /// Тестовый метод для отсылки проблемы облаку
    /// </summary>
    /// <param name="issue">Проблема, которую нужно отослать</param>
    Task SubmitIssueAsync(SelfDiagnosticsIssue issue);
}
