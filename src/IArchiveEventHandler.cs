/*
 * Service contract with one callback that receives archive event arguments.
 */
using Gardalor;

public interface IArchiveEventHandler : IService
{
	void HandleArchiveEvent(ArchiveEventArgs args);
}
