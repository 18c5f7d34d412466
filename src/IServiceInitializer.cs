/*
 * Service with a single Initialize call.
 */
using Gardalor;

public interface IServiceInitializer : IService
{
	void Initialize();
}
