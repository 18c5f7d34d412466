/*
 * Delegate type for callbacks that receive a list of reported self-diagnostics issues.
 */
using System.Collections.Generic;

using Gardalor.SelfDiagnostics;

namespace Gardalor
{
    public delegate void IssuesReportedHandler(List<SelfDiagnosticsIssue> issues);
}
