/*
 * Describes a disposable audio chunk with its wave format, raw bytes and a computed duration.
 */
using System;

using Gardalor;
using Gardalor.Sound;

public interface AudioChunk : IDisposable, IReferencedData, IFrameMetadata
{
	int ChannelCount { get; }
	int BitsPerSample { get; }
	int BlockAlign { get; }
	int AverageBytesPerSecond { get; }

	WaveFormat Format { get; }

	byte[] Data { get; }
	double GetDuration();
}
