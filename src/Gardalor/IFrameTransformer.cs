/*
 * Contract that tries to turn a pixel frame into a media frame.
 */
namespace Gardalor
{
    public interface IFrameTransformer
    {
        IMediaFrame TryTransformFrame(IPixelFrame sharedMemoryVideoFrame);
    }
}
