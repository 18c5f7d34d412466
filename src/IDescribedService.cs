/*
 * Service contract that adds one read-only text description to IService.
 */
using Gardalor;

public interface IDescribedService : IService
{
	string ServiceDescription { get; }
}
