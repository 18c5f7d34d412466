/*
 * A service that builds archive frame receivers from parameters, a distributor and a video buffer
 * limit, with an optional user and server URL. It also creates fragment receivers from auth info.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;

public interface IFramesReceiverProvider: IService
{
    ArchiveFramesReceiverBase GetFramesReceiver(ArchiveFramesReceiverParams receiverParams,
        FrameDistributorBase framesDistributor, int maxBufferedVideoFrames, User user = null,
        string forceServerUrl = null);

    IFragmentsReceiver CreateFragmentsReceiver(AuthInfo authInfo);
}
