/*
 * Callback that receives a list of self-diagnostics issues and returns nothing.
 */
using System.Collections.Generic;

public delegate void IssuesReportedHandler(List<Gardalor.SelfDiagnostics.SelfDiagnosticsIssue> issues);
