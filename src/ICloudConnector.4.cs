/*
 * Returns a cloud peer connection for credentials and concatenated ids.
 */
using Gardalor;
using Gardalor.CloudIntegration;

public interface ICloudConnector : IService
{
	IPeerConnection GetCloudSession( CloudAccountCredentials credentials, string concatenatedIds );
}
