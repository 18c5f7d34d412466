namespace Gardalor.Events
{
    /// <summary>
    /// A plugin's settings editor for one event processor (PluginHost.RegisterEventProcessorConfigurator).
    /// </summary>
    public interface IEventProcessorConfigurator
    {
    }
}
