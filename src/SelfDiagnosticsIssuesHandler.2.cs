/*
 * A callback that receives a batch of self-diagnostics issues as a list.
 */
using Gardalor.SelfDiagnostics;
using System.Collections.Generic;

public delegate void SelfDiagnosticsIssuesHandler(List<SelfDiagnosticsIssue> issues);
