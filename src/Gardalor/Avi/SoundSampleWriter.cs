/*
 * Feeds audio into an AVI stream, choosing at creation between writing PCM as is and encoding it
 * through the sound codec before writing. Incoming audio that already matches the stream format is
 * written directly. Otherwise it is resampled and cut into codec-sized blocks by a BlocksReader
 * before writing. Every write pins the managed buffer and passes its address to the subclass's
 * WriteFrame, which calls AVIStreamWrite and advances the shared sample position CountFrames.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Util;
using Gardalor.Sound;
using log4net;


namespace Gardalor.Avi
{
    /// <summary>
    /// Write sound samples to buffer before save to disk. 
    /// </summary>
    abstract class SoundSampleWriter
    {
        /// <summary>
        /// Next write position in the stream, counted in samples. Each subclass advances it after a
        /// successful write, so the next write starts where this one ended.
        /// </summary>
        protected uint CountFrames;
        protected readonly WaveFormat WaveFormat;
        protected readonly IntPtr AviStream;
        protected readonly BlocksReader FrameReader;

        /// <summary>
        /// Any codec that is not AviSoundCodecPCM gets the encoding writer.
        /// </summary>
        public static SoundSampleWriter Create(AviSoundCodecInternal soundCodec, WaveFormat waveFormat, IntPtr aviStream)
        {
            if (soundCodec is AviSoundCodecPCM)
            {
                return new PcmSampleWriter(soundCodec, waveFormat, aviStream);
            }
            else
            {
                return new Mp3SampleToFileWriter(soundCodec, waveFormat, aviStream);
            }
        }

        /// <summary>
        /// One resampler is reused for every frame, and SetConversion is called again before each
        /// conversion.
        /// </summary>
        private readonly SoundResampler _soundResampler = new SoundResampler();

        protected SoundSampleWriter(AviSoundCodecInternal soundCodec, WaveFormat waveFormat, IntPtr aviStream)
        {
            WaveFormat = waveFormat;
            AviStream = aviStream;
            FrameReader = new BlocksReader(soundCodec.InFrameSize);
        }

        public virtual int AddFrame(IAudioStream soundFrame)
        {
            // If rate, bit depth and channel count all match, the data skips both the resampler
            // and the block reader.
            if (WaveFormat.nSamplesPerSec == soundFrame.SampleRate 
                && WaveFormat.wBitsPerSample == soundFrame.BitsPerSample 
                && WaveFormat.nChannels == soundFrame.Channels)
            {
                return WriteFrameToFile(soundFrame.AudioData);
            }
            else
            {
                _soundResampler.SetConversion(soundFrame.BitsPerSample, soundFrame.SampleRate, soundFrame.Channels,
                        WaveFormat.nSamplesPerSec, WaveFormat.wBitsPerSample, WaveFormat.nChannels);

                byte[] resampledFrame;
                _soundResampler.Convert(soundFrame.AudioData, out resampledFrame);

                // A null result means no complete block is ready yet, so nothing is written and 0
                // is returned.
                byte[][] buffers = FrameReader.ProcessDataBlockByBlock(resampledFrame);
                if (buffers == null)
                    return 0;

                int size = 0;
                foreach(byte[] buf in buffers)
                    size += WriteFrameToFile(buf);

                return size;
            }
        }

        /// <summary>
        /// Pins the array so the garbage collector cannot move it while native code reads the
        /// address. The finally block unpins it even if the write throws.
        /// </summary>
        public int WriteFrameToFile(byte[] frame)
        {
            GCHandle gchLocal = GCHandle.Alloc(frame, GCHandleType.Pinned);
            try
            {
                IntPtr inFrame = gchLocal.AddrOfPinnedObject();
                return WriteFrame(frame, inFrame);
            }
            finally
            {
                gchLocal.Free();
            }
        }

        protected abstract int WriteFrame(byte[] frame, IntPtr inFrame);
    }

    /// <summary>
    /// Write raw sound samples to avi
    /// </summary>
    internal class PcmSampleWriter : SoundSampleWriter
    {
        public PcmSampleWriter(AviSoundCodecInternal soundCodec, WaveFormat waveFormat, IntPtr aviStream)
            : base(soundCodec, waveFormat, aviStream)
        {
        }

        protected override int WriteFrame(byte[] frame, IntPtr inFrame)
        {
            //samples, NOT FRAMES !!!
            var countSingleFrames = frame.Length / WaveFormat.nBlockAlign;

            int io_bufsize = 0;
            int ret = Avi.AVIStreamWrite(AviStream, (int)CountFrames, countSingleFrames, inFrame, frame.Length, Avi.AVIIF_KEYFRAME, 0, ref io_bufsize);
            if (ret != 0)
                throw new AviException("Exception in VideoStreamWrite", ret);

            CountFrames += (uint)countSingleFrames;

            return io_bufsize; //size of all frame parst in file 
        }
    }

    /// <summary>
    /// Write MP3 samples to avi and MP3 header before data
    /// </summary>
    internal class Mp3SampleToFileWriter : SoundSampleWriter
    {
        private readonly AviSoundCodecInternal _soundCodec;

        public Mp3SampleToFileWriter(AviSoundCodecInternal soundCodec, WaveFormat waveFormat, IntPtr aviStream)
            : base(soundCodec, waveFormat, aviStream)
        {
            _soundCodec = soundCodec;
        }

        /// <summary>
        /// Encodes one block of Granularity input bytes per iteration, writes OutFrameSize bytes of
        /// encoded output, and moves the input pointer forward by Granularity. A frame of 3 ×
        /// Granularity takes three iterations.
        /// </summary>
        protected override int WriteFrame(byte[] frame, IntPtr inFrame)
        {
            int count = frame.Length;

            int io_bufsize_total = 0;
            while (count > 0)
            {
                IntPtr outFrame;
                if (!_soundCodec.EncodeFrame(inFrame, out outFrame))
                    throw new AviException("Exception. EncodeFrame is failed.");

                int io_bufsize = 0;
                // OutFrameSize serves as both the sample count and the byte count, so CountFrames
                // advances by it too.
                int ret = Avi.AVIStreamWrite(AviStream, (int)CountFrames, _soundCodec.OutFrameSize,
                    outFrame, _soundCodec.OutFrameSize, Avi.AVIIF_KEYFRAME, 0, ref io_bufsize);
                if (ret != 0)
                    throw new AviException("Exception in VideoStreamWrite", ret);

                CountFrames += (uint)_soundCodec.OutFrameSize;
                inFrame = (IntPtr)((long)inFrame + FrameReader.Granularity);
                count -= FrameReader.Granularity;

                // Writes that report zero bytes add nothing. Others add their payload plus the
                // 8-byte chunk header.
                if (io_bufsize != 0)
                    io_bufsize_total += (io_bufsize + Avi.sizeOfChunkHeader);
            }

            return io_bufsize_total;
        }
    }
}
