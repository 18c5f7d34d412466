/*
 * Service that builds archive frame receivers feeding a frame distributor, and builds fragment
 * archives for given auth info.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;

public interface IArchiveFramesReceiverProvider : IService
{
    ArchiveFramesReceiverBase GetFramesReceiver(ArchiveFramesReceiverParams receiverParams, FrameDistributorBase framesDistributor, int maxBufferedVideoFrames, User user = null, ServerUrls forceServerUrls = null);
    IFragmentArchive CreateFragmentsReceiver(AuthInfo authInfo);
}
