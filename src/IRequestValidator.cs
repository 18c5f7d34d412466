/*
 * Validates client requests against a ClientConfig. It covers proxy, channel command, proxy live
 * stream, device archive frames and fragments, common archive, interactive search, config, and
 * cross-camera tracking step requests. Each validator returns an Exception. Three bool checks
 * cover sound, realtime video and archive video.
 */
using System;
using Gardalor;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.ClientServer;
using Gardalor.RealTimeFrameProviding;

public interface IRequestValidator : IService
{
    Exception ValidateProxyRequest(ProxyRequest request, ClientConfig clientData);

    /// <summary>
    /// This is the only validator that also takes the caller's AuthInfo.
    /// </summary>
    Exception ValidateChannelCommandRequest(AuthInfo authInfo,
        ChannelCommand channelCommand, ClientConfig clientData);

    Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request,
        ClientConfig clientData);

    Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request,
        ClientConfig clientData);

    Exception ValidateDeviceArchiveFragmentsRequest(
        ProxyDeviceArchiveFragmentsRequest request,
        ClientConfig clientData);

    /// <summary>
    /// Common archive and config checks both take the base ServerRequest type.
    /// </summary>
    Exception ValidateCommonArchiveRequest(ServerRequest request,
        ClientConfig clientData);

    Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request,
        ClientConfig clientData);

    Exception ValidateConfigRequest(ServerRequest request,
        ClientConfig clientData);

    Exception ValidateGroupTrackingProcessStepRequest(
        CrossCameraTrackingProcessStepRequest request,
        ClientConfig clientData);

    /// <summary>
    /// Unlike the validators, this returns a bool.
    /// </summary>
    bool CanReceiveSound(ServerRequest request,
        ClientConfig clientData);

    /// <summary>
    /// Takes a User, while CanGetArchiveVideo takes a UserGroup. Both types are qualified with
    /// Gardalor.Config.
    /// </summary>
    bool CanGetRtVideo(Gardalor.Config.User user, Guid channelId,
        ClientConfig clientData);

    bool CanGetArchiveVideo(Gardalor.Config.UserGroup group, Guid channelId,
        ClientConfig clientData);
}
