/// <summary>
/// Лог самодиагностики
/// </summary>
internal static class SelfDiagnosticsLog
{
    private static readonly Gardalor.IMcLogger _logger;

    /// <summary>
    /// The "SelfDiagnostics" logger is fetched once, and every Logger read returns that same
    /// instance.
    /// </summary>
    static SelfDiagnosticsLog()
    {
        _logger = LogHost.GetLogger2("SelfDiagnostics");
    }

    public static Gardalor.IMcLogger Logger
    {
        get { return _logger; }
    }
}
