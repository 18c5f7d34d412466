/*
 * Callback taking the list of self-diagnostics issues.
 */
using System.Collections.Generic;

public delegate void SelfDiagnosticsHandler(List<Gardalor.SelfDiagnostics.SelfDiagnosticsIssue> issues);
