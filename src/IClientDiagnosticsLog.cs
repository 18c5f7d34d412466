using System;
using Gardalor.SelfDiagnostics;

/// <summary>
/// Протоколирование отладочной информации на клиенте
/// </summary>
public interface IClientDiagnosticsLog : IDisposable
{
    /// <summary>
    /// Зафиксировать проблему
    /// </summary>
    void ReportIssue(SelfDiagnosticsIssue issue);

    /// <summary>
    /// Сохранить журнал проблем на диск
    /// </summary>
    void Flush();

    /// <summary>
    /// Сбросить состояние
    /// </summary>
    void Reset();
}
