/*
 * Service that builds archive frame receivers, which feed a frame distributor with a cap on
 * buffered video frames and optionally take a user or forced server URLs. It also builds fragment
 * providers from auth info.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;

public interface IFramesReceiverFactory : IService
{
    ArchiveFramesReceiverBase GetFramesReceiver(ArchiveFramesReceiverParams receiverParams, FrameDistributorBase framesDistributor, int maxBufferedVideoFrames, User user = null, ServerUrls forceServerUrls = null);
    IArchiveFragmentProvider CreateFragmentsReceiver(AuthInfo authInfo);
}
