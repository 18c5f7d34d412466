/*
 * Service contract returning a plan for a raw-frames provider locator, or a default plan.
 */
using Gardalor;

public interface IPlanResolver : IService
{
	IPlan FindPlan(IRawFramesProviderLocator locator);
	IPlan GetDefaultPlan();
}
