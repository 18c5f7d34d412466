/*
 * Disposable video frame that also implements IReferencedData and IEncodedFrame. It describes its
 * buffer layout, size, channels, pixel format, timing, key-frame flag, offsets, and required and
 * optional video types. Copy returns another frame.
 */
using System;

public interface IVideoFrame : IDisposable, Gardalor.IReferencedData, IEncodedFrame
{
	int Stride { get; }
	int BufferSize { get; }
	int Width { get; }
	int Height { get; }
	int ChannelCount { get; }
	DateTime Timestamp { get; }
	Gardalor.McPixelFormats Format { get; }
	bool IsKeyFrame2 { get; }
	double FrameRate { get; }
	double DurationSeconds { get; }
	int OffsetX { get; }
	int OffsetY { get; }
	IVideoFrame Copy();
	Gardalor.VideoRequiredTypes RequiredTypes { get; }
	Gardalor.VideoRequiredTypes OptionalTypes { get; }
}
