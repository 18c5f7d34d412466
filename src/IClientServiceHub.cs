public interface IClientServiceHub : Gardalor.IService
{
	IPlanScheduler GetPlanScheduler();

	IMotionObjectMatcher GetMotionMatcher();

	IMotionIndexer GetSecondaryService();
}
