/*
 * Internal contract to register plugin types by generic argument and to initialize with a
 * HandlerRegistration.
 */
using Gardalor;

internal interface IPluginHost
{
    void RegisterPlugin<TPlugin>() where TPlugin : IPlugin;

    void Initialize(HandlerRegistration registration);
}
