/*
 * Service that distributes core events, given either ready-made or as raw events.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ICoreEventDistributor : IService
{
    void DistributeCoreEvent(CoreEvent coreEvent);
    /// <summary>
    /// When eventCategory is omitted, it defaults to 0.
    /// </summary>
    void DistributeCoreEvent(RawEvent rawEvent, SystemInitiatorTypes initiatorType, EventCategories eventCategory = 0);
}
