/*
 * Tries to turn a referenced image frame into an IDecodedVideoFrame.
 */
using Gardalor;

public interface IFrameTransformer
{
    IDecodedVideoFrame TryTransformFrame(IReferencedImageFrame sharedMemoryVideoFrame);
}
