/*
 * A service that hands out a reader for archive events.
 */
#region

using Gardalor;
using Gardalor.Archiving;

#endregion

public interface IArchiveEventsProvider : IService
{
    IArchiveEventsReader GetEventsReader();
}
