/*
 * Service contract whose single method hands out an IArchiveEventsReader instance.
 */
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveEventsReaderService : IService
{
    IArchiveEventsReader GetEventsReader();
}
