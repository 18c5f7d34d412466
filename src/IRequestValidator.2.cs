/*
 * Server-side gate for client requests. Each Validate method takes one kind of request plus the
 * calling client's data and returns an Exception object instead of a bool. The Can methods give a
 * plain yes or no for sound, live video and archive video.
 */
using Gardalor;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;

/// <summary>
/// Исполнитель запросов для сервера, его задача - понять как использовать на сервере ServerRequest;
/// Один для всех серверов.
/// </summary>
public interface IRequestValidator : IService {
    Exception ValidateProxyRequest(ProxyRequest request, IClientData clientData);
    /// <summary>
    /// Channel commands are checked with an AuthInfo passed next to the command instead of a
    /// request object.
    /// </summary>
    Exception ValidateChannelCommandRequest(AuthInfo authInfo, ChannelCommand channelCommand,
        IClientData clientData);

    Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request,
        IClientData clientData);
    Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request,
        IClientData clientData);

    Exception ValidateDeviceArchiveFragmentsRequest(ProxyDeviceArchiveFragmentsRequest request,
        IClientData clientData);
    Exception ValidateCommonArchiveRequest(ServerRequest request, IClientData clientData);
    Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request,
        IClientData clientData);
    Exception ValidateConfigRequest(ServerRequest request, IClientData clientData);

    Exception ValidateGroupTrackingStartRequest(CrossCameraTrackingStartRequest request,
        IClientData clientData);

    /// <summary>
    /// Group tracking has two checks: one for the start request and one for each processing step.
    /// </summary>
    Exception ValidateGroupTrackingProcessStepRequest(
        CrossCameraTrackingProcessStepRequest request,
        IClientData clientData);

    bool CanReceiveSound(ServerRequest request, IClientData clientData);
    /// <summary>
    /// Live access is judged for a User, while CanGetArchiveVideo below takes a UserGroup; both are
    /// scoped to one channel Guid and client.
    /// </summary>
    bool CanGetRtVideo(User user, Guid channelId, IClientData clientData);
    bool CanGetArchiveVideo(UserGroup group, Guid channelId, IClientData clientData);
}
