using System;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Archiving;

public interface IArchiveFramesService : Gardalor.IService
{
    /// <summary>
    /// The null defaults are compiled into each call site, so implementations must accept a null
    /// user and null server URLs. Changing a default needs callers rebuilt.
    /// </summary>
    ArchiveFramesReceiverBase GetFramesReceiver(Gardalor.Archiving.ArchiveFramesReceiverParams receiverParams, FrameDistributorBase framesDistributor, int maxBufferedVideoFrames, Gardalor.Config.User user = null, Gardalor.ClientServer.ServerUrls forceServerUrls = null);
    IArchiveFragmentProvider CreateFragmentsReceiver(AuthInfo authInfo);
}
