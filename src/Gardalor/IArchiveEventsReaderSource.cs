/*
 * Service contract whose one method returns an archive events reader.
 */
namespace Gardalor
{
    public interface IArchiveEventsReaderSource : Gardalor.IService
    {
        Gardalor.Archiving.IArchiveEventsReader GetArchiveEventsReader();
    }
}
