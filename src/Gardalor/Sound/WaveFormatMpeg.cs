using System.Runtime.InteropServices;

namespace Gardalor.Sound
{
    /// <summary>
    /// The MPEGLAYER3WAVEFORMAT block of an MP3 stream: WAVEFORMATEX followed by the 12 bytes that
    /// cbSize counts. Frames are 1152 samples long; the bitrate is given in kbit/s.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class WaveFormatMpeg : WaveFormat
    {
        private const short WaveFormatMpegLayer3 = 0x55;
        private const short MpegLayer3IdMpeg = 1;
        private const int SamplesPerFrame = 1152;

        public short wID;
        public int fdwFlags;
        public short nBlockSize;
        public short nFramesPerBlock;
        public short nCodecDelay;

        public WaveFormatMpeg(int samplesRate, int bitsPerSample, int channels, int bitrate)
            : base(WaveFormatMpegLayer3, samplesRate, bitsPerSample, channels)
        {
            cbSize = 12;
            nAvgBytesPerSec = bitrate * 1000 / 8;
            nBlockAlign = 1;
            wID = MpegLayer3IdMpeg;
            nBlockSize = (short)(SamplesPerFrame * nAvgBytesPerSec / samplesRate);
            nFramesPerBlock = 1;
        }
    }
}
