using System;

namespace Gardalor.Sound
{
    /// <summary>
    /// Converts PCM sound (8-bit unsigned or 16-bit signed little-endian samples, interleaved
    /// channels) to another sample size, channel count and sample rate; the rate by linear
    /// interpolation.
    /// </summary>
    public class SoundResampler
    {
        private int _srcBits, _srcRate, _srcChannels, _dstBits, _dstRate, _dstChannels;

        public void SetConversion(int srcBitsPerSample, int srcSampleRate, int srcChannels,
            int dstSampleRate, int dstBitsPerSample, int dstChannels)
        {
            if (!IsSupported(srcBitsPerSample) || !IsSupported(dstBitsPerSample))
                throw new NotSupportedException("Only 8 and 16 bit PCM samples are converted.");
            if (srcSampleRate <= 0 || dstSampleRate <= 0 || srcChannels <= 0 || dstChannels <= 0)
                throw new ArgumentException("Sample rates and channel counts must be positive.");
            _srcBits = srcBitsPerSample;
            _srcRate = srcSampleRate;
            _srcChannels = srcChannels;
            _dstBits = dstBitsPerSample;
            _dstRate = dstSampleRate;
            _dstChannels = dstChannels;
        }

        public void Convert(byte[] input, out byte[] output)
        {
            int srcFrameBytes = _srcBits / 8 * _srcChannels;
            int srcFrames = input.Length / srcFrameBytes;
            int dstFrames = (int)((long)srcFrames * _dstRate / _srcRate);
            int dstFrameBytes = _dstBits / 8 * _dstChannels;
            output = new byte[dstFrames * dstFrameBytes];
            if (srcFrames == 0)
                return;

            for (int frame = 0; frame < dstFrames; frame++)
            {
                double position = (double)frame * _srcRate / _dstRate;
                int first = Math.Min((int)position, srcFrames - 1);
                int second = Math.Min(first + 1, srcFrames - 1);
                double weight = position - first;
                for (int channel = 0; channel < _dstChannels; channel++)
                {
                    int srcChannel = Math.Min(channel, _srcChannels - 1);
                    double value = ReadSample(input, first * srcFrameBytes, srcChannel) * (1 - weight)
                        + ReadSample(input, second * srcFrameBytes, srcChannel) * weight;
                    WriteSample(output, frame * dstFrameBytes, channel, value);
                }
            }
        }

        private static bool IsSupported(int bits)
        {
            return bits == 8 || bits == 16;
        }

        // A sample as a value from -1 to 1.
        private double ReadSample(byte[] data, int frameOffset, int channel)
        {
            if (_srcBits == 8)
                return (data[frameOffset + channel] - 128) / 128.0;
            int offset = frameOffset + channel * 2;
            return (short)(data[offset] | (data[offset + 1] << 8)) / 32768.0;
        }

        private void WriteSample(byte[] data, int frameOffset, int channel, double value)
        {
            value = Math.Max(-1.0, Math.Min(1.0, value));
            if (_dstBits == 8)
            {
                data[frameOffset + channel] = (byte)Math.Round(value * 127 + 128);
                return;
            }
            short sample = (short)Math.Round(value * 32767);
            int offset = frameOffset + channel * 2;
            data[offset] = (byte)sample;
            data[offset + 1] = (byte)(sample >> 8);
        }
    }
}
