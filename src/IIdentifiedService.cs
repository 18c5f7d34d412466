/*
 * Service contract that adds one read-only string label to IService.
 */
using Gardalor;

public interface IIdentifiedService : IService
{
	string ServiceLabel { get; }
}
