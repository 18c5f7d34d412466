/*
 * Defines the audio codecs offered for AVI sound streams: a PCM pass-through codec and an MP3
 * encoder backed by a native library. A caller picks a codec from GetCodecList, sets
 * CompressionQuality as an index, then calls Initialize with the source format. Format, Bitrate,
 * InFrameSize and OutFrameSize only hold meaningful values after that call. EncodeFrame then
 * handles one input frame per call, and Free or Dispose releases any native encoder.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Gardalor.Sound;

namespace Gardalor.Avi
{
    public abstract class AviSoundCodecBase : IDisposable
    {
        protected string codecName;
        protected bool supportsQuality;
        protected int maxQuality;
        protected int currQuality;

        public abstract WaveFormat Format { get; }
        public abstract int Bitrate { get; }

        public string CodecName { get { return codecName; } }
        public bool SupportsQuality { get { return supportsQuality; } }
        public int CompressionMaxQuality { get { return maxQuality; } }
        public int CompressionQuality { get { return currQuality; } set { currQuality = value; } }

        #region IDisposable Members

        public virtual void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Get all available audio codecs
        /// </summary>
        /// <returns>All sound codecs</returns>
        public static List<AviSoundCodecBase> GetCodecList()
        {
            // Each call returns fresh instances, with PCM first and MP3 second.
            return new List<AviSoundCodecBase> { new AviSoundCodecPCM(), new AviSoundCodecMPEG() };
        }
    }

    /// <summary>
    /// InFrameSize and OutFrameSize are the sizes that one EncodeFrame call consumes and produces,
    /// as set up by Initialize.
    /// </summary>
    public abstract class AviSoundCodecInternal : AviSoundCodecBase
    {
        public abstract bool Initialize(AviSoundFormat format);
        public abstract bool EncodeFrame(IntPtr inBuffer, out IntPtr outBuffer);
        public abstract bool Free();
        public abstract int InFrameSize { get; }
        public abstract int OutFrameSize { get; }

        #region IDisposable Members

        public override void Dispose()
        {
            Free();
        }

        #endregion
    }

    internal class AviSoundCodecMPEG : AviSoundCodecInternal
    {
        /// <summary>
        /// Bitrates are in kbit/s and indexed by quality: quality 0 selects 64, and quality 8
        /// (maxQuality) selects 256.
        /// </summary>
        private readonly int[] _supportedBitrates = new[] { 64, 80, 96, 112, 128, 160, 192, 224, 256 };

        private IntPtr _handle;
        private WaveFormatMpeg _format;
        private int _inFrameSize;
        private int _outFrameSize;

        public AviSoundCodecMPEG()
        {
            codecName = "MP3";
            supportsQuality = true;
            currQuality = 0;
            maxQuality = _supportedBitrates.Length-1;
            _handle = IntPtr.Zero;
            _format = null;
        }

        /// <summary>
        /// Quality is used as a table index, so any value outside 0..maxQuality throws
        /// IndexOutOfRangeException from Initialize or Bitrate.
        /// </summary>
        private int QualityToBitrate(int quality) => _supportedBitrates[quality];

        public override bool Initialize(AviSoundFormat format)
        {
            // Only 16-bit input is accepted; any other depth fails before a format or native
            // encoder is created.
            if (format.bitsPerSample != 16)
				return false;

		    var brate = QualityToBitrate(currQuality);
            // For sample rates 8000, 11025 and 12000, the shift below doubles the rate written
            // into the format and passed to the encoder (8000 becomes 16000); all other rates pass
            // through unchanged.
            var coefDamned = format.samplesRate == 8000 || format.samplesRate == 11025 || format.samplesRate == 12000 ? 1 : 0;
		    _format = new WaveFormatMpeg(format.samplesRate << coefDamned,
										 format.bitsPerSample,
										 format.channels,
										 brate);
            // The native encoder receives the bitrate in bit/s (128 becomes 128000) and reports
            // the input and output frame sizes through the out parameters.
            _handle = encoder_init(brate * 1000,
                                   _format.nSamplesPerSec,
                                   _format.nChannels,
                                   out _inFrameSize,
                                   out _outFrameSize);
            return (_handle != IntPtr.Zero);
        }

        public override bool EncodeFrame(IntPtr inBuffer, out IntPtr outBuffer)
        {
            // Only -1 from the native call counts as failure.
            return encoder_getframe(_handle, inBuffer, out outBuffer) != -1;
        }

        public override bool Free()
        {
            // Release can be repeated as in the video encoder: there is no native call without a
            // handle, and the handle is cleared even if finalize fails.
            if (_handle == IntPtr.Zero)
                return true;
            var result = encoder_finalize(_handle) == 0;
            _handle = IntPtr.Zero;
            return result;
        }

        /// <summary>
        /// Stays null until Initialize builds the format.
        /// </summary>
        public override WaveFormat Format => _format;
        public override int InFrameSize => _inFrameSize;
        public override int OutFrameSize => _outFrameSize;
        public override int Bitrate => QualityToBitrate(currQuality);

        #region InnerCode

        const string Encoderdll = "ippMP3Encoder.dll";

        [DllImport(Encoderdll)]
        private static extern IntPtr encoder_init(int bitrate, int samplespersecond, int channels, out int in_framesize, out int out_framesize);

        [DllImport(Encoderdll)]
        private static extern int encoder_getframe(IntPtr handle, IntPtr in_buffer, out IntPtr out_buffer);

        [DllImport(Encoderdll)]
        private static extern int encoder_finalize(IntPtr handle);

        #endregion
    }

    /// <summary>
    /// Keeps no native state, and its output is the input buffer itself, so the caller keeps
    /// ownership of the data.
    /// </summary>
    public class AviSoundCodecPCM : AviSoundCodecInternal
    {
        private WaveFormat format;

        public AviSoundCodecPCM()
        {
            codecName = "PCM";
            supportsQuality = false;
            format = null;
        }

        public override bool Initialize(AviSoundFormat format)
        {
            // Initialize always succeeds and accepts any bit depth, unlike the MP3 codec.
            this.format = new WaveFormat(format.samplesRate, format.bitsPerSample, format.channels);
            return true;
        }

        public override bool EncodeFrame(IntPtr inBuffer, out IntPtr outBuffer)
        {
            outBuffer = inBuffer;
            return true;
        }

        public override bool Free() => true;

        public override WaveFormat Format => format;
        /// <summary>
        /// Gives the average byte rate in kbit/s, truncated: an nAvgBytesPerSec of 176400 gives
        /// 176400 * 8 / 1000 = 1411. Initialize must run first, because format is null before that.
        /// </summary>
        public override int Bitrate => (format.nAvgBytesPerSec * 8)/1000;
        /// <summary>
        /// Frame sizes of 1 impose no block size, and AviSoundStream clamps the resulting sample
        /// count to 1.
        /// </summary>
        public override int InFrameSize => 1;
        public override int OutFrameSize => 1;
    }
}
