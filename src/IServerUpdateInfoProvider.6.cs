using Gardalor;
using Gardalor.ServerUpdate;

/// <summary>
/// Service returning the current server update information.
/// </summary>
public interface IServerUpdateInfoProvider : IService
{
    ServerUpdateInfo GetUpdateInfo();
}
