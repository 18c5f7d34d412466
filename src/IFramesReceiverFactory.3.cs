/*
 * Service that creates an archive frames receiver from receiver parameters, a frames distributor
 * and a cap on buffered video frames. The user and a server URL override are optional. It also
 * creates a fragment provider for given auth info.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Config;

#pragma warning disable 1591
#pragma warning disable 1591
public interface IFramesReceiverFactory :
    IService
{
    IArchiveFramesReceiver GetFramesReceiver(
        ArchiveFramesReceiverParams receiverParams,
        IFramesDistributor framesDistributor,
        int maxBufferedVideoFrames,
        User user = null,
        string forceServerUrl = null);

    IOriginalFragmentProvider CreateFragmentsReceiver(AuthInfo authInfo);
}
#pragma warning restore 1591
