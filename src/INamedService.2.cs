/*
 * Service contract that adds a textual description.
 */
using Gardalor;

public interface INamedService : IService
{
	string Description
	{
		get;
	}
}
