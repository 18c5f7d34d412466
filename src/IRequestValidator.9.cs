/*
 * Service that vets client requests before they are served. Each Validate method takes a request,
 * or credentials and a command, along with the caller's ClientContext, and returns an Exception.
 * The three Can methods answer a yes or no question instead.
 */
using System;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.ClientServer;
using Gardalor.Common;
using Gardalor.Common.LicenceManaging;
using Gardalor.Config;
using Gardalor.Logger;
#pragma warning disable 612

public interface IRequestValidator : IService
{
    Exception ValidateProxyRequest(ProxyRequest request, ClientContext clientData);

    /// <summary>
    /// Unlike the other validators, this one receives credentials as a separate AuthInfo rather
    /// than inside a request object.
    /// </summary>
    Exception ValidateChannelCommandRequest(AuthInfo authInfo, Gardalor.RealTimeFrameProviding.ChannelCommand channelCommand, ClientContext clientData);

    Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request, ClientContext clientData);

    Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request, ClientContext clientData);

    Exception ValidateDeviceArchiveFragmentsRequest(ProxyDeviceArchiveFragmentsRequest request, ClientContext clientData);

    /// <summary>
    /// Common archive requests and config requests are both validated against the shared
    /// ServerRequest type.
    /// </summary>
    Exception ValidateCommonArchiveRequest(ServerRequest request, ClientContext clientData);

    Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request, ClientContext clientData);

    Exception ValidateConfigRequest(ServerRequest request, ClientContext clientData);

    Exception ValidateGroupTrackingStartRequest(Gardalor.Analysis.CrossCameraTracking.CrossCameraTrackingStartRequest request, ClientContext clientData);

    Exception ValidateGroupTrackingProcessStepRequest(Gardalor.Analysis.CrossCameraTracking.CrossCameraTrackingProcessStepRequest request, ClientContext clientData);

    bool CanReceiveSound(ServerRequest request, ClientContext clientData);

    /// <summary>
    /// Live video access is checked for a User, while archive video access below is checked for a
    /// UserGroup.
    /// </summary>
    bool CanGetRtVideo(User user, Guid channelId, ClientContext clientData);

    bool CanGetArchiveVideo(UserGroup group, Guid channelId, ClientContext clientData);
}
