/*
 * Service that hands out an archive events reader through GetEventsReader.
 */
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveEventsService : IService
{
    IArchiveEventsReader GetEventsReader();
}
