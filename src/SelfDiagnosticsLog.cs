/*
 * Holds the SelfDiagnostics logger, created once in the static constructor and shared by all
 * callers.
 */
using Gardalor;

internal static class SelfDiagnosticsLog
{
    public static IMcLogger Logger
    {
        get { return _logger; }
    }

    static SelfDiagnosticsLog()
    {
        _logger = LogHost.GetLogger2("SelfDiagnostics");
    }

    private static readonly IMcLogger _logger;
}
