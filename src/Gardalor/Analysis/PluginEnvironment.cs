namespace Gardalor.Analysis
{
    /// <summary>
    /// What a video analyst plugin is started with: the channel's analysis settings and the
    /// plugin's own settings.
    /// </summary>
    public class PluginEnvironment
    {
        public AnalystEnvironment channelSettings;

        public PluginSettings pluginSettings;
    }
}
