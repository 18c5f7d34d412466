namespace Gardalor.Analysis
{
    /// <summary>
    /// A video analyst plugin type, as PluginHost.RegisterAnalyst accepts it.
    /// </summary>
    public interface IVideoAnalyst
    {
    }
}
