/*
 * Service that checks client requests against the client context. Each Validate method returns an
 * Exception value rather than a bool. The requests covered are proxy, channel command, live
 * stream, device archive frames and fragments, common archive, interactive search, config, and
 * cross-camera tracking start and step. The Can methods give yes-or-no answers for sound,
 * real-time video per user and archive video per user group.
 */
using System;
using Gardalor;
using Gardalor.Analysis.CrossCameraTracking;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public interface IRequestValidator: IService  {
	Exception ValidateProxyRequest(ProxyRequest request, ClientContext clientData);
	Exception ValidateChannelCommandRequest(AuthInfo authInfo, ChannelCommand channelCommand, ClientContext clientData);
	Exception ValidateProxyServerLiveStreamedRequest(ProxyServerStreamedRequest request, ClientContext clientData);
	Exception ValidateDeviceArchiveFramesRequest(ProxyDeviceArchiveFramesRequest request, ClientContext clientData);
	Exception ValidateDeviceArchiveFragmentsRequest(ProxyDeviceArchiveFragmentsRequest request, ClientContext clientData);
	Exception ValidateCommonArchiveRequest(ServerRequest request, ClientContext clientData);
	Exception ValidateInteractiveSearchRequest(InteractiveSearchRequest request, ClientContext clientData);
	Exception ValidateConfigRequest(ServerRequest request, ClientContext clientData);
	Exception ValidateGroupTrackingStartRequest(CrossCameraTrackingStartRequest request, ClientContext clientData);
	Exception ValidateGroupTrackingProcessStepRequest(CrossCameraTrackingProcessStepRequest request, ClientContext clientData);
	bool CanReceiveSound(ServerRequest request, ClientContext clientData);
	bool CanGetRtVideo(User user, Guid channelId, ClientContext clientData);
	bool CanGetArchiveVideo(UserGroup group, Guid channelId, ClientContext clientData);
}
/// <summary>
/// Delegate for a parameterless check that returns a bool.
/// </summary>
public delegate bool ConditionChecker();
