/*
 * Forwards ApplyConfig to the config applier of the gateway given at construction, reading
 * ConfigApplier anew on every call.
 */
using System;
using Gardalor.Frozen.ConfigStorage;

[Obsolete]
public class PluginConfigAdapter
{
    private readonly PluginConfigGateway _gateway;

    [Obsolete]
    public PluginConfigAdapter(PluginConfigGateway gateway)
    {
        _gateway = gateway;
    }

    [Obsolete]
    public void ApplyConfig(IPluginConfigDataService configService, ISocketService socketService)
    {
        _gateway.ConfigApplier.ApplyConfig(configService, socketService);
    }
}
