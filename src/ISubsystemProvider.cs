/*
 * Service contract with six parameterless getters for a plan scheduler, a range locator, a
 * recording schedule and three other collaborator interfaces.
 */
using Gardalor;

public interface ISubsystemProvider : IService
{
	IPlanScheduler GetPlanScheduler();
	IMotionGridRenderer GetRecordingService();
	IFrameRangeLocator GetRangeLocator();
	IFrameSimilarityMatcher GetLicenseService();
	IRecordingSchedule GetRecordingSchedule();
	IObjectIndexSearcher GetAlarmService();
}
