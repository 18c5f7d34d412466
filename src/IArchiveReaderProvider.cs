/*
 * Registered service handing out a reader for archive events.
 */
using Gardalor;
using Gardalor.Archiving;

public interface IArchiveReaderProvider : IService
{
    IArchiveEventsReader GetArchiveEventsReader();
}
