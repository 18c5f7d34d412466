/*
 * Service building frame receivers from parameters, a distributor and a buffered-video cap, with
 * user and server URL defaulting to null; it also builds fragment receivers from auth info.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;

public interface IFramesReceiverFactory : IService
{
    FramesReceiver GetFramesReceiver(ArchiveFramesReceiverParams receiverParams, FramesDistributor framesDistributor, int maxBufferedVideoFrames, User user = null, string forceServerUrl = null);
    IFragmentProvider CreateFragmentsReceiver(AuthInfo authInfo);
}
