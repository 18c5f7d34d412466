/*
 * Internal statuses of a self-diagnostics event: detected, resolved or removed.
 */
using Gardalor.Events;

namespace Gardalor.SelfDiagnostics.Handler
{
    internal enum EventStatusType
    {
        Detected,
        Resolved,
        Removed
    }
}
