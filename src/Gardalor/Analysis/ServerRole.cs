namespace Gardalor.Analysis
{
    /// <summary>
    /// The part a server plays for a channel's analysis.
    /// </summary>
    public enum ServerRole
    {
        Standalone,
        BaseServer,
        Backup,
        VideoAnalytic,
        VideoAnalyticsServer
    }
}
