/*
 * Service exposing server update information through one query method.
 */
namespace Gardalor
{
    using Gardalor.ServerUpdate;

    public interface IServerUpdateInfoProvider : IService
    {
        ServerUpdateInfo GetUpdateInfo();
    }
}
