/*
 * Internal host that registers plugin types generically and attaches handler descriptors.
 */
using Gardalor;

internal interface IPluginHost
{
    void RegisterPlugin<T>() where T : IPlugin;

    void Attach(HandlerDescriptor descriptor);
}
