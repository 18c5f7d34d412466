/*
 * Service that distributes core events, either ready-made or built from a raw event with an
 * initiator type and an optional category.
 */
using Gardalor.RealTimeFrameProviding;

public interface ICoreEventDistributor : Gardalor.IService
{
	void DistributeCoreEvent(CoreEvent coreEvent);
	void DistributeCoreEvent(RawEvent rawEvent, Gardalor.SystemInitiatorTypes initiatorType, EventCategories eventCategory = default(EventCategories));
}
