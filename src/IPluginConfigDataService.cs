using Gardalor;

/// <summary>
/// The service through which plugins keep their own configuration data
/// (IPluginHostFactory.CreatePluginConfigDataService); no caller in the program calls a member of it.
/// </summary>
public interface IPluginConfigDataService : IService
{
}
