/*
 * Encoded frame data with its width, height, pixel and metadata bytes, image data, a FrameId2 id
 * and required video types.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IFrameData : System.IDisposable, IReferencedData, IEncodedFrame
{
    int Width { get; }
    int Height { get; }
    byte[] GetPixels();

    byte[] GetMetadata();
    FrameId FrameId2 { get; }
    ImageData GetImageData();
    VideoRequiredTypes RequiredTypes { get; }
}
