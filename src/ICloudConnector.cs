using Gardalor;
using Gardalor.CloudIntegration;

/// <summary>
/// Service for checking availability of cloud server
/// </summary>
public interface ICloudConnector : IService
{
    /// <summary>
    /// Check connection, not resolve hostname
    /// </summary>
    /// <param name="credentials">Credentials</param>
    /// <param name="address">Address</param>
    /// <returns>Peer connection</returns>
    IPeerConnection LoginToCloud(CloudAccountCredentials credentials, string address);
}
