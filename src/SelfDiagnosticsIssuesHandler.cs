/*
 * Callback receiving a whole list of self-diagnostics issues at once.
 */
using System.Collections.Generic;
using Gardalor.SelfDiagnostics;

public delegate void SelfDiagnosticsIssuesHandler(List<SelfDiagnosticsIssue> issues);
