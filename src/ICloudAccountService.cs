/*
 * Checks cloud account credentials against an address and returns a peer connection.
 */
using Gardalor;
using Gardalor.CloudIntegration;

public interface ICloudAccountService : IService
{
    IPeerConnection ValidateAccount(CloudAccountCredentials credentials, string address);
}
