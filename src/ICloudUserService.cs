/*
 * Reports cloud enabled and connected flags, returns cloud user connection info and checks whether
 * a user name is linked.
 */
using Gardalor;
using Gardalor.CloudIntegration.DataTransferObjects;

public interface ICloudUserService : IService
{
    bool IsCloudConnected { get; }
    bool IsCloudEnabled { get; }
    CloudUserConnectionInformation GetCloudUserInfo();
    bool IsUserLinked(string userName);
}
