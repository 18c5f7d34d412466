/*
 * Service that creates archive frame receivers and fragment providers and returns a channel's
 * actual archive start time; user and forceServerUrl default to null.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;

public interface IArchiveReceiverFactory: IService  {
	ArchiveFramesReceiverBase GetFramesReceiver(ArchiveFramesReceiverParams receiverParams, FrameDistributor framesDistributor, int maxBufferedVideoFrames, User user = null, string forceServerUrl = null);
	IArchiveFragmentProvider CreateFragmentsReceiver(AuthInfo authInfo);
	System.DateTime GetArchiveActualStartTime(System.Guid channelId, AuthInfo authInfo);
}
