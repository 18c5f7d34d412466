/*
 * Encoded frame that carries audio, with its format fields, raw bytes and a duration calculation
 * in seconds.
 */
using Gardalor;
using Gardalor.Sound;

public interface IAudioFrame : IEncodedFrame
{
	int Channels { get; }
	int SampleRate { get; }
	int BitsPerSample { get; }
	int FrameSize { get; }
	WaveFormat Format { get; }

	byte[] RawBytes { get; }

	double GetDurationSeconds();
}
