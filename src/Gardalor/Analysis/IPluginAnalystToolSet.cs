namespace Gardalor.Analysis
{
    /// <summary>
    /// The server's services that a video analyst plugin gets at Initialize.
    /// </summary>
    public interface IPluginAnalystToolSet
    {
        IPluginsConfigReader PluginsConfig { get; }

        Archiving.IArchiveEventsReader ArchiveEventsReader { get; }
    }
}
