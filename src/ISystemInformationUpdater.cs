/*
 * Service that updates system information asynchronously from a server config and the previous
 * cloud settings, and can be cancelled by a token.
 */
using Gardalor;
using Gardalor.CloudIntegration;
using Gardalor.Config;
using System.Threading;
using System.Threading.Tasks;

public interface ISystemInformationUpdater : IService
{
    Task UpdateSystemInformationAsync(CommonConfig singleServerConfig, CloudSettings previousCloudSettings, CancellationToken token);
}
