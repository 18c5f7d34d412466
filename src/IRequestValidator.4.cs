/*
 * Server-side checks for client requests. Each Validate method takes a request and the client's
 * data and hands back an Exception object as its result. The Can methods answer, as a bool,
 * whether sound, real-time video or archive video may be received.
 */
using System;

public interface IRequestValidator : Gardalor.IService
{
    /// <summary>
    /// The failure comes back as a value, so the caller chooses whether to throw it, log it or pass
    /// it on.
    /// </summary>
    Exception ValidateProxyRequest(Gardalor.ClientServer.ProxyRequest request, ClientInfo clientData);

    Exception ValidateChannelCommandRequest(Gardalor.AuthInfo authInfo, Gardalor.RealTimeFrameProviding.ChannelCommand channelCommand, ClientInfo clientData);

    Exception ValidateProxyServerLiveStreamedRequest(Gardalor.ClientServer.ProxyServerStreamedRequest request, ClientInfo clientData);

    Exception ValidateDeviceArchiveFramesRequest(Gardalor.ClientServer.ProxyDeviceArchiveFramesRequest request, ClientInfo clientData);

    Exception ValidateDeviceArchiveFragmentsRequest(Gardalor.ClientServer.ProxyDeviceArchiveFragmentsRequest request, ClientInfo clientData);

    Exception ValidateCommonArchiveRequest(Gardalor.ClientServer.ServerRequest request, ClientInfo clientData);

    Exception ValidateInteractiveSearchRequest(Gardalor.ClientServer.InteractiveSearchRequest request, ClientInfo clientData);

    Exception ValidateConfigRequest(Gardalor.ClientServer.ServerRequest request, ClientInfo clientData);

    Exception ValidateGroupTrackingStartRequest(Gardalor.Analysis.CrossCameraTracking.CrossCameraTrackingStartRequest request, ClientInfo clientData);

    Exception ValidateGroupTrackingProcessStepRequest(Gardalor.Analysis.CrossCameraTracking.CrossCameraTrackingProcessStepRequest request, ClientInfo clientData);

    bool CanReceiveSound(Gardalor.ClientServer.ServerRequest request, ClientInfo clientData);

    /// <summary>
    /// Real-time access is checked against a User, while the archive check below takes a UserGroup,
    /// so callers need different objects for the two checks.
    /// </summary>
    bool CanGetRtVideo(Gardalor.Config.User user, Guid channelId, ClientInfo clientData);

    bool CanGetArchiveVideo(Gardalor.Config.UserGroup group, Guid channelId, ClientInfo clientData);
}
