/*
 * Service describing the cloud user connection: connected and authenticated flags, connection
 * information, and whether a named resource is accessible.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Gardalor;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;

public interface ICloudUserConnection : IService
{
    bool IsConnected { get; }
    bool IsAuthenticated { get; }
    CloudUserConnectionInformation GetConnectionInfo();
    bool HasAccess(string resource);
}
