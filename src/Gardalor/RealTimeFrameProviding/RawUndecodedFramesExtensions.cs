/*
 * Extension helpers for raw frames: one flags listed predicted or bidirectional video frame types,
 * one compares four sound parameters, and one derives PCM duration from payload size.
 */
using Gardalor.Frames;
using Gardalor.Frames.Video;
using Gardalor.Frames.Sound;

namespace Gardalor.RealTimeFrameProviding
{
    public static class RawUndecodedFramesExtensions
    {
        public static bool IsDependentFrame(this RawFrame rawFrame)
        {
            // Any unlisted type, including null, returns false.
            return rawFrame is RawMPEG4PFrame ||
                    rawFrame is RawH264BFrame ||
                    rawFrame is RawH264PFrame ||
                    rawFrame is RawHevcBFrame ||
                    rawFrame is RawHevcPFrame ||
                    rawFrame is RawMxPegPFrame;
        }

        public static bool IsEqualSoundParameters(this RawSoundFrame v1, RawSoundFrame v2)
        {
            return v1.Bitrate == v2.Bitrate &&
                    v1.Channels == v2.Channels &&
                    v1.BitsPerSample == v2.BitsPerSample &&
                    v1.SamplesPerSecond == v2.SamplesPerSecond;
        }

        public static double GetDurationMs(this RawPCMFrame frame)
        {
            // Bytes over bytes per second; for example, 19200 bytes with 2 channels, 16 bits and
            // 48000 Hz give 19200000/2/2/48000 = 100 ms.
            return frame.UndecodedRefData.Length * 1000.0 / frame.Channels / (frame.BitsPerSample / 8) / frame.SamplesPerSecond;
        }
    }
}
