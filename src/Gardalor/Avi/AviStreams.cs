/*
 * Wraps an AVI audio stream. The constructor initializes the chosen sound codec, creates the
 * stream in an already open AVI file, writes the codec's wave format as the stream format, and
 * hands encoding and writing to a SoundSampleWriter. AddFrame passes each audio frame to that
 * writer and adds up the sizes it returns. Close frees the codec and releases the stream handle
 * but leaves the file handle alone.
 */
using System;
using Gardalor.Sound;
using System.Runtime.InteropServices;

namespace Gardalor.Avi
{
    /// <summary>
    /// Holds the native file and stream handles and a running size counter that subclasses update.
    /// </summary>
    public abstract class AviStream
    {
        protected IntPtr aviFile;
        protected IntPtr aviStream;
        protected IntPtr compressedStream;
        protected uint currentStreamSize;

        public uint CurrentSize { get { return currentStreamSize; } }

        public abstract void Close();
    }

    public class AviSoundStream : AviStream
    {
        private readonly AviSoundCodecInternal _soundCodec;
        private readonly WaveFormat _waveFormat;
        private readonly SoundSampleWriter _soundSampleWriter;

        internal AviSoundStream(IntPtr aviFile, AviSoundCodecBase codec, AviSoundFormat format)
        {
            currentStreamSize = 0;
            this.aviFile = aviFile;
            // The cast needs an AviSoundCodecInternal; any other AviSoundCodecBase type throws
            // InvalidCastException.
            _soundCodec = (AviSoundCodecInternal)codec;
            if (!_soundCodec.Initialize(format))
                throw new AviException("Exception in SoundCodec.Initialize()");

            // Format must be read after Initialize because the codecs only build it there, and
            // both the stream and the writer depend on it, which fixes this order.
            _waveFormat = codec.Format;
            CreateStream(format);
            _soundSampleWriter = SoundSampleWriter.Create(_soundCodec, _waveFormat, aviStream);
        }

        private void CreateStream(AviSoundFormat format)
        {
            // For 16-bit stereo, sampleSize is 4; PCM's InFrameSize of 1 then gives 1/4 = 0
            // samples, which is clamped to 1 so the rate calculation below never divides by zero.
            int sampleSize = format.channels * format.bitsPerSample/8;
            int samples = _soundCodec.InFrameSize/sampleSize;
            if (samples == 0)
                samples = 1;

            Avi.AVISTREAMINFO streaminfo = new Avi.AVISTREAMINFO();
            streaminfo.fccType = Avi.streamtypeAUDIO;
            streaminfo.dwScale = 1;
            // PCM at 44100 Hz gives 1*44100/1 = 44100. If an encoder reported InFrameSize 4608 and
            // OutFrameSize 417 for 44100 Hz stereo, samples would be 1152 and dwRate would be
            // 417*44100/1152 = 15963.
            streaminfo.dwRate = _soundCodec.OutFrameSize*_waveFormat.nSamplesPerSec/samples;
            streaminfo.dwQuality = -1;
            streaminfo.dwSampleSize = _waveFormat.nBlockAlign;

            int hr = Avi.AVIFileCreateStream(aviFile, out aviStream, ref streaminfo);
            if (hr != 0)
                throw new AviException("Exception in AVIFileCreateStream", hr);
                
            SetFormat();
        }

        private void SetFormat()
        {
            int hr;
            // For MPEG formats, wBitsPerSample is written as 0 only in the stream format and
            // restored right after, so BitsPerSample still reports the source depth; the size
            // passed covers the fixed structure plus cbSize extra bytes.
            if (_waveFormat is WaveFormatMpeg)
            {
                var bitsPerSample = _waveFormat.wBitsPerSample;
                _waveFormat.wBitsPerSample = 0;
                hr = Avi.AVIStreamSetFormat(aviStream, 0, _waveFormat,
                                            Marshal.SizeOf(_waveFormat) + _waveFormat.cbSize);
                _waveFormat.wBitsPerSample = bitsPerSample;
            }
            else
            {
                hr = Avi.AVIStreamSetFormat(aviStream, 0, _waveFormat, Marshal.SizeOf(_waveFormat) + _waveFormat.cbSize);
            }
            if (hr != 0)
					throw new AviException("Error in SoundStreamSetFormat", hr);
        }

        #region Properties
        public int BitsPerSample { get { return _waveFormat.wBitsPerSample; } }
        public int SamplesRate { get { return _waveFormat.nSamplesPerSec; } }
        public int Channels { get { return _waveFormat.nChannels; } }
        #endregion

        public void AddFrame(IAudioStream soundFrame)
        {
            // Adds whatever count the writer returns for this frame to CurrentSize.
            currentStreamSize += (uint) _soundSampleWriter.AddFrame(soundFrame);
        }
        
        public override void Close()
        {
            // The stream handle is cleared after release so that a second Close does not release
            // it again; both codecs' Free methods also tolerate repeated calls.
            _soundCodec.Free();
            if (aviStream != IntPtr.Zero)
            {
                Avi.AVIStreamRelease(aviStream);
                aviStream = IntPtr.Zero;
            }
        }

    }
}
