/*
 * Service contract that supplies the common configuration and a reader for archive events.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.Archiving;


namespace Gardalor
{
    public interface IClientNetworkSystemFabric : IService
    {
        CommonConfig GetCommonConfig();

        IArchiveEventsReader GetArchiveEventsReader();
    }
}
