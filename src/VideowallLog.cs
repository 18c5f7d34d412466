/// <summary>
/// Provides one shared static logger, created once under the name "Videowall".
/// </summary>
public class VideowallLog
{
    public static readonly Gardalor.IMcLogger Log = LogHost.GetLogger2("Videowall");
}
