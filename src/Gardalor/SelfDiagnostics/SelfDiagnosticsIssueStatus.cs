/*
 * Serializable status of a self-diagnostics issue: actual or resolved.
 */
using System;

namespace Gardalor.SelfDiagnostics
{
    [Serializable, GardalorSerializable]
    public enum SelfDiagnosticsIssueStatus
    {
        Actual,
        Resolved
    }
}
