/*
 * Validates many kinds of client requests (proxy, live streaming, device archive frames and
 * fragments, common archive, interactive search, config and tracking steps) against the client's
 * info. It also answers whether sound, real-time video or archive video may be received.
 */
using System;
using Gardalor;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IRequestValidationService : IService
{
    /// <summary>
    /// Each Validate method returns an Exception rather than a bool, so callers get the failure as
    /// a value.
    /// </summary>
    Exception ValidateProxyRequest(ProxyRequest request, ClientInfo clientData);
    Exception ValidateChannelCommandRequest(AuthInfo authInfo, ChannelCommand channelCommand, ClientInfo clientData);
    Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request, ClientInfo clientData);
    Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request, ClientInfo clientData);
    Exception ValidateDeviceArchiveFragmentsRequest(ProxyDeviceArchiveFragmentsRequest request, ClientInfo clientData);
    Exception ValidateCommonArchiveRequest(ServerRequest request, ClientInfo clientData);
    Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request, ClientInfo clientData);
    Exception ValidateConfigRequest(ServerRequest request, ClientInfo clientData);
    Exception ValidateGroupTrackingProcessStepRequest(CrossCameraTrackingProcessStepRequest request, ClientInfo clientData);
    /// <summary>
    /// Access checks return bool; real-time video takes a User, while archive video takes a
    /// UserGroup.
    /// </summary>
    bool CanReceiveSound(ServerRequest request, ClientInfo clientData);
    bool CanGetRtVideo(User user, Guid channelId, ClientInfo clientData);
    bool CanGetArchiveVideo(UserGroup group, Guid channelId, ClientInfo clientData);
}
