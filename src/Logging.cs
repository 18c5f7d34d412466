using Gardalor;

/// <summary>
/// Предоставляет доступ к логу UPnP
/// </summary>
public static class Logging
{
    private static readonly IMcLogger _logger;

    /// <summary>
    /// Every UPnP component writes to the single logger named "UPnP".
    /// </summary>
    static Logging()
    {
        _logger = LogHost.GetLogger2("UPnP");
    }

    public static IMcLogger Logger
    {
        get { return _logger; }
    }
}
