/*
 * Service contract bundling getters for six services. Each getter returns the type in its
 * signature; for instance, GetPlaybackService returns an IMotionSink.
 */
namespace Gardalor
{
    public interface IServiceHub : Gardalor.IService
    {
        IPlanScheduler GetPlanScheduler();
        IMotionSink GetPlaybackService();
        IAbstractIndexFactory GetEventService();
        IMatchService GetMatchService();
        IInteractiveSearcher GetNotificationService();
        IObjectSimilaritySearch GetSessionService();
    }
}
