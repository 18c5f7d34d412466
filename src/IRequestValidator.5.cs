/*
 * Checks incoming client requests, with one Validate method per request kind: proxy, channel
 * command, live stream, device archive frames and fragments, common archive, interactive search,
 * config and cross-camera tracking. Each method takes the request with the client data and returns
 * an Exception value instead of a boolean. The Can methods answer yes or no for receiving sound,
 * real-time video and archive video.
 */
using System;
using Gardalor;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IRequestValidator : IService
{
    Exception ValidateProxyRequest(ProxyRequest request, ClientData clientData);

    Exception ValidateChannelCommandRequest(AuthInfo authInfo, ChannelCommand channelCommand, ClientData clientData);

    Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request, ClientData clientData);

    Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request, ClientData clientData);

    Exception ValidateDeviceArchiveFragmentsRequest(ProxyDeviceArchiveFragmentsRequest request, ClientData clientData);

    Exception ValidateCommonArchiveRequest(ServerRequest request, ClientData clientData);

    Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request, ClientData clientData);

    Exception ValidateConfigRequest(ServerRequest request, ClientData clientData);

    Exception ValidateGroupTrackingStartRequest(CrossCameraTrackingStartRequest request, ClientData clientData);

    Exception ValidateGroupTrackingProcessStepRequest(CrossCameraTrackingProcessStepRequest request, ClientData clientData);

    /// <summary>
    /// Sound permission is judged from a general server request together with the client data.
    /// </summary>
    bool CanReceiveSound(ServerRequest request, ClientData clientData);

    /// <summary>
    /// The real-time video check is per user, while the archive video check below is per user
    /// group.
    /// </summary>
    bool CanGetRtVideo(User user, Guid channelId, ClientData clientData);

    bool CanGetArchiveVideo(UserGroup group, Guid channelId, ClientData clientData);
}
