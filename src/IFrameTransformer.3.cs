/// <summary>
/// Contract converting an ISharedVideoFrame into an IVideoFrame through a single method.
/// </summary>
public interface IFrameTransformer
{
    IVideoFrame TryTransformFrame(ISharedVideoFrame sharedMemoryVideoFrame);
}
