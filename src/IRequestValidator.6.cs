/*
 * Service contract that checks client requests against the caller's client context. The Validate
 * methods return an Exception object instead of throwing it, so the caller decides whether to
 * throw or report it. The last three methods answer permission questions with a bool.
 */
using Gardalor;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;

public interface IRequestValidator : IService
{
    Exception ValidateProxyRequest(ProxyRequest request, ClientContext clientData);

    /// <summary>
    /// Unlike the other validators, this one also receives authentication info alongside the
    /// channel command.
    /// </summary>
    Exception ValidateChannelCommandRequest(AuthInfo authInfo, ChannelCommand channelCommand, ClientContext clientData);

    Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request, ClientContext clientData);

    Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request, ClientContext clientData);

    Exception ValidateDeviceArchiveFragmentsRequest(ProxyDeviceArchiveFragmentsRequest request, ClientContext clientData);

    /// <summary>
    /// Takes the base ServerRequest type, so a single check can serve several archive request
    /// kinds; ValidateConfigRequest below uses the same base type.
    /// </summary>
    Exception ValidateCommonArchiveRequest(ServerRequest request, ClientContext clientData);

    Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request, ClientContext clientData);

    Exception ValidateConfigRequest(ServerRequest request, ClientContext clientData);

    Exception ValidateGroupTrackingStartRequest(CrossCameraTrackingStartRequest request, ClientContext clientData);

    Exception ValidateGroupTrackingProcessStepRequest(CrossCameraTrackingProcessStepRequest request, ClientContext clientData);

    bool CanReceiveSound(ServerRequest request, ClientContext clientData);

    /// <summary>
    /// Real-time video permission is checked for a user, while archive video below is checked for a
    /// user group; callers must supply the matching object.
    /// </summary>
    bool CanGetRtVideo(User user, Guid channelId, ClientContext clientData);

    bool CanGetArchiveVideo(UserGroup group, Guid channelId, ClientContext clientData);
}
