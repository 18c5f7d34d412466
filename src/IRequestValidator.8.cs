/*
 * Service that checks client requests. Each Validate method takes a request and the client's event
 * bus and returns an Exception object instead of throwing one, and together they cover proxy,
 * channel command, live stream, device archive frame and fragment, common archive, interactive
 * search, config and cross-camera tracking requests.
 */
using System;
using Gardalor;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IRequestValidator : IService
{
    Exception ValidateProxyRequest(ProxyRequest request, IEventBus clientData);

    /// <summary>
    /// Unlike the other checks, this one takes the auth info apart from the command.
    /// </summary>
    Exception ValidateChannelCommandRequest(AuthInfo authInfo, ChannelCommand channelCommand, IEventBus clientData);

    Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request, IEventBus clientData);

    Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request, IEventBus clientData);

    Exception ValidateDeviceArchiveFragmentsRequest(ProxyDeviceArchiveFragmentsRequest request, IEventBus clientData);

    Exception ValidateCommonArchiveRequest(ServerRequest request, IEventBus clientData);

    Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request, IEventBus clientData);

    Exception ValidateConfigRequest(ServerRequest request, IEventBus clientData);

    Exception ValidateGroupTrackingStartRequest(CrossCameraTrackingStartRequest request, IEventBus clientData);

    Exception ValidateGroupTrackingProcessStepRequest(CrossCameraTrackingProcessStepRequest request, IEventBus clientData);

    /// <summary>
    /// The Can checks return a bool: sound by request, real-time video by user and channel, and
    /// archive video by user group and channel.
    /// </summary>
    bool CanReceiveSound(ServerRequest request, IEventBus clientData);

    bool CanGetRtVideo(User user, Guid channelId, IEventBus clientData);

    bool CanGetArchiveVideo(UserGroup group, Guid channelId, IEventBus clientData);
}
