using Gardalor;

public static class UpnpLogging
{
    private static readonly IMcLogger _logger;

    static UpnpLogging()
    {
        // The logger is created once when the class is first used and is shared by all callers.
        _logger = ErrorLogger._FlebcpnfPQyJtYB7o2ZUhOD5gffA("UPnP");
    }

    /// <summary>
    /// Получить соответствующий лог <see cref="IMcLogger"/> для перехвата UPnP 
    /// </summary>
    public static IMcLogger Logger => _logger;
}
