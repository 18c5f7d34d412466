/*
 * Service contract creating archive frame receivers and fragment receivers.
 */
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveStreamProvider : IService
{
    /// <summary>
    /// user and forceServerUrl are optional and default to null.
    /// </summary>
    ArchiveFramesReceiverBase GetFramesReceiver(ArchiveFramesReceiverParams receiverParams, FrameDistributorBase framesDistributor, int maxBufferedVideoFrames, Gardalor.Config.User user = null, string forceServerUrl = null);
    FragmentsReceiver CreateFragmentsReceiver(AuthInfo authInfo);
}
