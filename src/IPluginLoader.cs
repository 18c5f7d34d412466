/// <summary>
/// Assembly-internal loader that loads an IPlugin by type argument or from a RequestHandler.
/// </summary>
internal interface IPluginLoader
{
    void LoadPlugin<T>() where T : Gardalor.IPlugin;

    void LoadPluginFrom(RequestHandler handler);
}
