using System.Collections.Generic;
using Gardalor.SelfDiagnostics;

/// <summary>
/// Делегат уведомления о проблемах
/// </summary>
public delegate void IssuesNotifiedHandler(List<SelfDiagnosticsIssue> issues);
