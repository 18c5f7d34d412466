/*
 * Service that checks client requests together with the connecting client's data. Proxy, channel
 * command, live stream, device archive, common archive, interactive search, config and
 * cross-camera tracking requests each have a validator that returns an Exception. Separate bool
 * checks cover sound, real-time video and archive video access.
 */
using System;
using Gardalor;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IRequestValidator : IService
{
    Exception ValidateProxyRequest(ProxyRequest request, ClientConnectionInfo clientData);

    Exception ValidateChannelCommandRequest(AuthInfo authInfo, ChannelCommand channelCommand,
        ClientConnectionInfo clientData);

    Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request,
        ClientConnectionInfo clientData);

    Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request,
        ClientConnectionInfo clientData);

    Exception ValidateDeviceArchiveFragmentsRequest(ProxyDeviceArchiveFragmentsRequest request,
        ClientConnectionInfo clientData);

    Exception ValidateCommonArchiveRequest(ServerRequest request, ClientConnectionInfo clientData);
    Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request, ClientConnectionInfo clientData);
    Exception ValidateConfigRequest(ServerRequest request, ClientConnectionInfo clientData);

    Exception ValidateGroupTrackingStartRequest(CrossCameraTrackingStartRequest request,
        ClientConnectionInfo clientData);

    Exception ValidateGroupTrackingProcessStepRequest(CrossCameraTrackingProcessStepRequest request,
        ClientConnectionInfo clientData);

    bool CanReceiveSound(ServerRequest request, ClientConnectionInfo clientData);
    /// <summary>
    /// Real-time access is checked for a User, while archive access takes a UserGroup; both checks
    /// are scoped to a channel Guid and the client's connection data.
    /// </summary>
    bool CanGetRtVideo(User user, Guid channelId, ClientConnectionInfo clientData);
    bool CanGetArchiveVideo(UserGroup group, Guid channelId, ClientConnectionInfo clientData);
}
