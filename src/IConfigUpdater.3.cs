using Gardalor;
using Gardalor.Config;

/// <summary>
/// Defines a config updater that checks whether an update is needed, then applies it.
/// </summary>
public interface IConfigUpdater : IService
{
    bool NeedToUpdate(CommonConfig config);

    void Update(CommonConfig config);
}
