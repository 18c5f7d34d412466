/*
 * Describes the video codecs that can compress frames for an AVI file and exposes each codec's
 * quality setting, dialogs and four-character identity. The base class holds name, description and
 * capability fields that each subclass fills in its constructor; GetCodecList decides from the
 * requested frame format which codecs to offer. External codecs wrap a compression options
 * structure built from a system codec info record, and they open the driver in query mode only
 * while a dialog is shown. Internal codecs encode in-process through a native library: Initialize
 * creates a native handle, EncodeFrame uses it, and Free or Dispose releases it.
 */
using System;
using System.Text;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Gardalor.Avi;
using Gardalor.Sound;
using static Gardalor.Avi.Avi;

namespace Gardalor.Avi
{
    /// <summary>
    /// The capability flags and strings are plain protected fields that the constructors set; the
    /// public properties only read them back.
    /// </summary>
    public abstract class AviVideoCodecBase : IDisposable
    {
        protected string codecName;
        protected string codecDescription;
        protected bool supportsQuality;
        protected bool supportsCfg;
        protected bool supportsAbout;

        public string CodecName { get { return codecName; } }
        public string CodecDescription { get { return codecDescription; } }
        public bool SupportsQuality { get { return supportsQuality; } }
        public bool SupportsConfiguration { get { return supportsCfg; } }
        public bool SupportsAbout { get { return supportsAbout; } }
        public abstract uint CompressionQuality { get; set; }
        public abstract bool IsExternal();
        public abstract bool ShowConfiguration(IntPtr handle);
        public abstract bool ShowAbout(IntPtr handle);
        public abstract int CodecSignature { get; }

        #region IDisposable Members

        public virtual void Dispose()
        {
        }

        #endregion

        /// <summary>
        /// Get all available video codecs
        /// </summary>
        /// <param name="format">Required video format</param>
        /// <returns>All avi codecs that supports specified format</returns>
        public static List<AviVideoCodecBase> GetCodecList(AviVideoFormat format)
        {
            // The list starts empty, so any unsupported format yields an empty list rather than
            // null, and callers must handle a count of zero.
            List<AviVideoCodecBase> codecs = new List<AviVideoCodecBase>();

            // Only the built-in MPEG-4 encoder is offered, and only for 24-bit frames; for
            // example, a frameBitCount of 32 returns no codecs.
            if (format.frameBitCount == 24)
                codecs.Add(new AviVideoCodecMPEG4());

            return codecs;
        }

        private static bool ExternalCodecExist(List<AviVideoCodecBase> list, uint codec)
        {
            foreach (AviVideoCodecBase item in list)
            {
                if (item.IsExternal())
                    if (((AviVideoCodecExternal)item).Options.fccHandler == codec)
                        return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Options is the only state that the quality, signature and dialog members read or change.
    /// </summary>
    public class AviVideoCodecExternal : AviVideoCodecBase
    {
        private string DriverName;
        internal AVICOMPRESSOPTIONS Options;

        internal AviVideoCodecExternal(ICINFO info, bool supportCfg, bool supportAbout, uint defaultQuality)
        {
            // Only the handler and type come from info and every other option is zeroed; no format
            // or parameter buffers are attached, so cbFormat and cbParms stay 0 to match the null
            // pointers.
            Options = new AVICOMPRESSOPTIONS();
            Options.fccHandler = info.fccHandler;
            Options.fccType = info.fccType;
            Options.dwFlags = 0;
            Options.dwKeyFrameEvery = 0;
            Options.dwInterleaveEvery = 0;
            Options.cbFormat = 0;
            Options.cbParms = 0;
            Options.dwBytesPerSecond = 0;
            Options.lpFormat = new IntPtr(0);
            Options.lpParms = new IntPtr(0);
            supportsCfg = supportCfg;
            supportsAbout = supportAbout;
            // Quality support comes from the VIDCF_QUALITY bit of the driver flags; without that
            // bit dwQuality is forced to 0 and defaultQuality is ignored.
            supportsQuality = (info.dwFlags & Avi.VIDCF_QUALITY) != 0;

            if (SupportsQuality)
                Options.dwQuality = defaultQuality;
            else
                Options.dwQuality = 0;

            // Name, description and driver are fixed-size UTF-16 buffers in info, and each is cut
            // at its first zero element.
            codecName = UShortArrayToString(info.szName);
            codecDescription = UShortArrayToString(info.szDescription);
            DriverName = UShortArrayToString(info.szDriver);
        }

        public override bool IsExternal()
        {
            return true;
        }

        /// <summary>
        /// Counts the elements before the first 0, copies exactly len*2 bytes and decodes them as
        /// UTF-16 little-endian; for example, {0x41, 0x42, 0, ...} gives len 2, 4 bytes and "AB".
        /// The array must contain a zero, or the scan runs past its end and throws
        /// IndexOutOfRangeException.
        /// </summary>
        private string UShortArrayToString(UInt16[] array)
        {
            int len;
            for (len = 0; array[len] != 0; len++) { }
            int l = len * 2;
            byte[] bytes = new byte[l];
            Buffer.BlockCopy(array, 0, bytes, 0, l);
            return Encoding.Unicode.GetString(bytes);
        }

        public string CodecDriver { get { return DriverName; } }

        /// <summary>
        /// The exposed quality is stored in dwQuality scaled by 100: setting 75 stores 7500, which
        /// reads back as 75, while a defaultQuality of 7550 also reads as 75 because of integer
        /// division.
        /// </summary>
        public override uint CompressionQuality
        {
            get { return Options.dwQuality / 100; }
            set { Options.dwQuality = value * 100; }
        }

        public override int CodecSignature
        {
            // Returns the handler four-character code reinterpreted as a signed int.
            get { return (int)Options.fccHandler; }
        }

        public override bool ShowConfiguration(IntPtr handle)
        {
            // Each call opens its own query-mode instance and closes it after the message, so
            // nothing stays open between dialogs; a message result of 0 counts as success.
            IntPtr hic = ICOpen(Options.fccType, Options.fccHandler, ICMODE_QUERY);
            bool retVal = ICSendMessage(hic, ICM_CONFIGURE, (uint)handle.ToInt32(), 1) == 0;
            ICClose(hic);
            return retVal;
        }

        public override bool ShowAbout(IntPtr handle)
        {
            // Follows the same open, send, close sequence as ShowConfiguration, but sends
            // ICM_ABOUT.
            IntPtr hic = ICOpen(Options.fccType, Options.fccHandler, ICMODE_QUERY);
            bool retVal = ICSendMessage(hic, ICM_ABOUT, (uint)handle.ToInt32(), 1) == 0;
            ICClose(hic);
            return retVal;
        }
    }

    /// <summary>
    /// Callers must call Initialize before EncodeFrame, and Dispose routes to Free so that
    /// disposing the codec releases its native encoder.
    /// </summary>
    public abstract class AviVideoCodecInternal : AviVideoCodecBase
    {
        /// <summary>
        /// Quality is stored exactly as given, without the ×100 scaling that the external codec
        /// applies.
        /// </summary>
        protected uint Quality;
        public abstract bool Initialize(AviVideoFormat format, double frameRate, int quality);
        public abstract bool EncodeFrame(IntPtr inBuffer, out IntPtr outBuffer, out int outSize, out int isKeyframe);
        public abstract bool Free();

        public override bool IsExternal()
        {
            return false;
        }

        public override uint CompressionQuality
        {
            get { return Quality; }
            set { Quality = value; }
        }

        public override void Dispose()
        {
            Free();
        }
    }

    /// <summary>
    /// The handle is the only per-instance native state and is IntPtr.Zero whenever no encoder is
    /// open.
    /// </summary>
    internal class AviVideoCodecMPEG4 : AviVideoCodecInternal
    {
        const string encoderdll = "ippMpeg4Encoder.dll";
        [DllImport(encoderdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr encoder_init(int width, int height, double framerate, int quality);
        [DllImport(encoderdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int encoder_getframe(IntPtr handle, IntPtr in_buffer, out IntPtr out_buffer, out int out_size, out int is_keyframe);
        [DllImport(encoderdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int encoder_finalize(IntPtr handle);

        private IntPtr handle = IntPtr.Zero;

        public AviVideoCodecMPEG4()
        {
            codecName = "MPEG-4 Macroscop";
            codecDescription = "Macroscop Video Encoder";
            supportsQuality = true;
            supportsCfg = false;
            supportsAbout = false;
            // This is the default until a caller sets CompressionQuality; Initialize takes quality
            // as its own argument and does not read this field.
            Quality = 88;
        }

        public override bool Initialize(AviVideoFormat format, double frameRate, int quality)
        {
            // Only the width and height are taken from format, and a zero handle from the native
            // init is reported as false instead of throwing.
            handle = encoder_init(format.frameWidth, format.frameHeight, frameRate, quality);
            return handle != IntPtr.Zero;
        }

        public override bool EncodeFrame(IntPtr inBuffer, out IntPtr outBuffer, out int outSize, out int isKeyframe)
        {
            // Only -1 from the native call counts as failure; outBuffer, outSize and isKeyframe
            // hold whatever the native encoder writes.
            return encoder_getframe(handle, inBuffer, out outBuffer, out outSize, out isKeyframe) != -1;
        }

        public override bool Free()
        {
            // Free can be called repeatedly: with no open handle it succeeds without a native
            // call, and after finalizing it clears the handle even if finalize fails, so Dispose
            // after Free never finalizes twice.
            if (handle == IntPtr.Zero)
                return true;
            bool retVal = encoder_finalize(handle) == 0;
            handle = IntPtr.Zero;
            return retVal;
        }

        public override int CodecSignature
        {
            // Builds the FOURCC from the characters M, P, 4 and V.
            get { return Avi.mmioFOURCC('M', 'P', '4', 'V'); }
        }

        /// <summary>
        /// This codec has no configuration or about dialogs, which matches the false flags set in
        /// its constructor.
        /// </summary>
        public override bool ShowConfiguration(IntPtr handle)
        {
            return false;
        }

        public override bool ShowAbout(IntPtr handle)
        {
            return false;
        }
    }
}
