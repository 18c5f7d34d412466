/// <summary>
/// Produces a new archive stream provider from a transform input and a source provider.
/// </summary>
public interface ITransformer
{
    IArchiveStreamProvider Transform(TransformInput input, IArchiveStreamProvider source);
}
