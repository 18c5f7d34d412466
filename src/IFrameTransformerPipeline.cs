/*
 * Tries to transform a decoded video frame into a frame reference and can clear its transformers.
 */
using Gardalor.Rest;

public interface IFrameTransformerPipeline
{
    IFrameReference TryTransformFrame(IDecodedVideoFrame sharedMemoryVideoFrame);
    void ClearTransformers();
}
