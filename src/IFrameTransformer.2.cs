/// <summary>
/// Tries to turn a shared-memory video frame, itself an IDirectViewBase, into an IDirectViewBase.
/// </summary>
public interface IFrameTransformer
{
    IDirectViewBase TryTransformFrame(ISharedMemoryVideoFrame sharedMemoryVideoFrame);
}
