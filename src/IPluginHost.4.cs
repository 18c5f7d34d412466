/*
 * Loads plugins by type and applies component registrations to the host.
 */
using Gardalor;

internal interface IPluginHost
{
    void LoadPlugin<TPlugin>() where TPlugin : IPlugin;

    void Configure(ComponentRegistration registration);
}
