/*
 * Encoded video frame with a sequence number, an id, header and payload bytes, image data access,
 * and required video types.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Кадр, декодируемый в картинку
/// </summary>
public interface IVideoFrame : IEncodedFrame
{
    int SequenceNumber { get; }

    int PayloadLength { get; }

    byte[] GetPayload();

    byte[] GetHeader();

	FrameId Id { get; }

	ImageData GetImageData();

	VideoRequiredTypes RequiredTypes { get; }
}
