/*
 * Service contract for screening incoming client requests. Each Validate method takes the request
 * plus the client's RequestInfo and returns an Exception. The Can methods instead return a bool
 * for sound, realtime video and archive video.
 */
using Gardalor.AnalyticalSystem.ImageProcessing;
using Gardalor.Analysis.ComplexObjectFinder;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;

namespace Gardalor
{
    public interface IRequestValidator : Gardalor.IService
    {
        /// <summary>
        /// The caller receives the Exception as a value and decides whether to throw it.
        /// </summary>
        Exception ValidateProxyRequest(ProxyRequest request, RequestInfo clientData);
        /// <summary>
        /// Unlike the other Validate methods, channel commands also take AuthInfo.
        /// </summary>
        Exception ValidateChannelCommandRequest(AuthInfo authInfo, ChannelCommand channelCommand, RequestInfo clientData);
        Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request, RequestInfo clientData);
        Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request, RequestInfo clientData);
        Exception ValidateDeviceArchiveFragmentsRequest(ProxyDeviceArchiveFragmentsRequest request, RequestInfo clientData);
        Exception ValidateCommonArchiveRequest(ServerRequest request, RequestInfo clientData);
        Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request, RequestInfo clientData);
        Exception ValidateConfigRequest(ServerRequest request, RequestInfo clientData);
        Exception ValidateGroupTrackingStartRequest(CrossCameraTrackingStartRequest request, RequestInfo clientData);
        Exception ValidateGroupTrackingProcessStepRequest(CrossCameraTrackingProcessStepRequest request, RequestInfo clientData);
        bool CanReceiveSound(ServerRequest request, RequestInfo clientData);
        /// <summary>
        /// Realtime access is checked per User and archive access per UserGroup, each for a channel
        /// id.
        /// </summary>
        bool CanGetRtVideo(User user, Guid channelId, RequestInfo clientData);
        bool CanGetArchiveVideo(UserGroup group, Guid channelId, RequestInfo clientData);
    }
}
