namespace Gardalor.Events
{
    /// <summary>
    /// Base of the event processors that plugins register with PluginHost.RegisterEventProcessor.
    /// </summary>
    public abstract class EventProcessor
    {
    }
}
