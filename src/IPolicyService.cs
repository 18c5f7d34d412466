/*
 * Policy service that maps an item series and a frames receiver provider to a frames receiver
 * provider, and gets a videowall config store for a user and a name.
 */
using Gardalor;
using Gardalor.Archiving;
using Gardalor.NewArchive.VideoFramesProcessing;

public interface IPolicyService : IService
{
    IFramesReceiverProvider ResolvePolicy(IItemSeries series,
        IFramesReceiverProvider framesReceiverProvider);

    IVideowallConfigStore GetPolicyForUser(AuthInfo authInfo, string name);
}
