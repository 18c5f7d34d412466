using System.Runtime.InteropServices;

namespace Gardalor.Sound
{
    /// <summary>
    /// The WAVEFORMATEX block that describes a sound stream; the AVI writer hands it to
    /// AVIStreamSetFormat as it is, so the field order and sizes are those of the Windows structure.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class WaveFormat
    {
        public short wFormatTag;
        public short nChannels;
        public int nSamplesPerSec;
        public int nAvgBytesPerSec;
        public short nBlockAlign;
        public short wBitsPerSample;
        public short cbSize;

        /// <summary>
        /// Uncompressed PCM: a block holds one sample of every channel.
        /// </summary>
        public WaveFormat(int samplesRate, int bitsPerSample, int channels)
            : this((short)WaveFormats.Pcm, samplesRate, bitsPerSample, channels)
        {
            nBlockAlign = (short)(channels * bitsPerSample / 8);
            nAvgBytesPerSec = samplesRate * nBlockAlign;
        }

        protected WaveFormat(short formatTag, int samplesRate, int bitsPerSample, int channels)
        {
            wFormatTag = formatTag;
            nChannels = (short)channels;
            nSamplesPerSec = samplesRate;
            wBitsPerSample = (short)bitsPerSample;
        }
    }
}
