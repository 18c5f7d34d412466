/*
 * Status of a self-diagnostics issue: still actual or resolved.
 */
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Gardalor.SelfDiagnostics.Issues
{
    public enum IssueStatus
    {
        Actual,
        Resolved
    }
}
