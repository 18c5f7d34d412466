/// <summary>
/// Service that hands out a reader for archive events.
/// </summary>
public interface IArchiveEventsProvider : Gardalor.IService
{
	Gardalor.Archiving.IArchiveEventsReader GetArchiveEventsReader();
}
