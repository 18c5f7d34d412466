/*
 * Runs a shared-memory video frame through the transformers and can clear them.
 */
using Gardalor.RealTimeFrameProviding;

public interface IFrameTransformPipeline {
    IFrameReference TryTransformFrame(IVideoFrame sharedMemoryVideoFrame);
    void ClearTransformers();
}
