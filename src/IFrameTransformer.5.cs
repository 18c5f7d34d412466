/*
 * Tries to turn an image frame into a referenced frame.
 */
#pragma warning disable 1591
#pragma warning disable 1591
public interface IFrameTransformer
{
    IReferencedFrame TryTransformFrame(IImageFrame sharedMemoryVideoFrame);
}
#pragma warning restore 1591
