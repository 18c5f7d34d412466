/*
 * Callback signature receiving a batch of self-diagnostics issues as one list.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;

public delegate void SelfDiagnosticsIssuesHandler(List<SelfDiagnosticsIssue> issues);

