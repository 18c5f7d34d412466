namespace Gardalor
{
    /// <summary>
    /// A plugin's settings for one channel and its general ones (null where none are saved).
    /// </summary>
    public struct PluginSettings
    {
        public object channelSpecificSettings;

        public object generalSettings;
    }
}
