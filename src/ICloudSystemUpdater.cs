using System.Threading;
using Gardalor.CloudIntegration;
using Gardalor.Config;

public interface ICloudSystemUpdater : Gardalor.IService
{
    System.Threading.Tasks.Task UpdateSystemInformationAsync(CommonConfig singleServerConfig, CloudSettings previousCloudSettings, CancellationToken token);
}
