/*
 * Maps an archive frames service over a repository and returns the mapped service.
 */
using Gardalor.Archiving;

public interface IStreamMapper
{
    IArchiveFramesService MapStream(IRepository repository, IArchiveFramesService framesService);
}
