/*
 * Declares managed bindings to the Windows AVIFile (avifil32.dll) and video compression manager
 * (msvfw32.dll) APIs, along with the constants and packed structures those calls read and write,
 * and an exception that carries a native result code. The sound writers in this program hand an
 * AVI stream handle to AVIStreamWrite and wrap any nonzero result in AviException. The static
 * readonly FOURCC fields are computed by mmioFOURCC when the type initializes. AVIFile expects
 * AVIFileInit before any other call and AVIFileExit once every stream and file has been released.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using Gardalor.Sound;

namespace Gardalor.Avi
{
    public class Avi
    {
        #region consts
        /// <summary>
        /// File-open mode flags for the uMode argument of AVIFileOpen. They combine with bitwise
        /// OR, so OF_WRITE | OF_CREATE gives 0x00001001.
        /// </summary>
        public const int OF_WRITE = 0x00000001;
        public const int OF_CREATE = 0x00001000;
        public const int OF_SHARE_DENY_WRITE = 0x00000020;
        /// <summary>
        /// Mode values for ICOpen. Compress opens a codec for encoding, and query only inspects its
        /// capabilities.
        /// </summary>
        public const int ICMODE_COMPRESS = 1;
        public const int ICMODE_QUERY = 4;
        /// <summary>
        /// Compressor message ids are offsets from ICM_USER. ICM_RESERVED is 0x5000, so
        /// ICM_CONFIGURE is 0x500A and ICM_GETQUALITY is 0x501F. ICM_COMPRESS_QUERY is 0x4006.
        /// </summary>
        public const int ICM_USER = 0x4000;
        public const int ICM_RESERVED = ICM_USER + 0x1000;
        public const int ICM_CONFIGURE = ICM_RESERVED + 10;
        public const int ICM_ABOUT = ICM_RESERVED + 11;
        public const int ICM_GETDEFAULTQUALITY = ICM_RESERVED + 30;
        public const int ICM_GETQUALITY = ICM_RESERVED + 31;
        public const int ICM_COMPRESS_QUERY = ICM_USER + 6;
        /// <summary>
        /// Stream type identifiers packed by mmioFOURCC. For example, 'v','i','d','s' becomes
        /// 0x73646976, with the first character in the lowest byte.
        /// </summary>
        public static readonly int streamtypeVIDEO = mmioFOURCC('v', 'i', 'd', 's');
        public static readonly int streamtypeVIDEOHANDLER = mmioFOURCC('c', 'v', 'i', 'd');
        public static readonly int streamtypeAUDIO = mmioFOURCC('a', 'u', 'd', 's');
        /// <summary>
        /// A RIFF chunk header is a four-byte id plus a four-byte size. Mp3SampleToFileWriter adds
        /// these 8 bytes to each written chunk when it totals the bytes on disk.
        /// </summary>
        public static readonly int sizeOfChunkHeader = 8;
        public const int VIDCF_QUALITY = 1;
        /// <summary>
        /// Both sound writers pass this as the dwFlags of every AVIStreamWrite, so every audio
        /// chunk is marked as a key frame.
        /// </summary>
        public const int AVIIF_KEYFRAME = 0x00000010;
        #endregion
        #region dll imports
        /// <summary>
        /// All AVIFile imports use StdCall. Calls that return int report an HRESULT, where zero
        /// means success.
        /// </summary>
        const string avifil32dll = "avifil32.dll";
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIFileInit", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void AVIFileInit();
        /// <summary>
        /// ppfile receives the file handle. The CLSID pointer is passed as an int, so 0 lets
        /// AVIFile choose a handler from the file extension.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIFileOpen", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int AVIFileOpen(ref IntPtr ppfile, [MarshalAs(UnmanagedType.LPWStr)] String szFile, int uMode, int pclsidHandler);
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIFileCreateStream", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int AVIFileCreateStream(IntPtr pfile, out IntPtr ppavi, ref AVISTREAMINFO ptr_streaminfo);
        /// <summary>
        /// Two overloads bind the same export. This one passes a video bitmap header by reference,
        /// and cbFormat must hold its byte size.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIStreamSetFormat", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int AVIStreamSetFormat(IntPtr aviStream, int lPos, ref BITMAPINFOHEADER lpFormat, int cbFormat);
        /// <summary>
        /// This overload passes an audio format object instead of a bitmap header.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIStreamSetFormat", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int AVIStreamSetFormat(IntPtr aviStream, int lPos, WaveFormat lpFormat, int cbFormat);
        /// <summary>
        /// lStart and lSamples count samples, not bytes, and cbBuffer is the byte length of
        /// lpBuffer. lpBytesWritten receives the number of bytes stored. The dummy argument fills
        /// the samples-written out parameter, which is passed as null.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIStreamWrite", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int AVIStreamWrite(IntPtr aviStream, int lStart, int lSamples, IntPtr lpBuffer, int cbBuffer, int dwFlags, int dummy1, ref int lpBytesWritten);
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIStreamRelease", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int AVIStreamRelease(IntPtr aviStream);
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIFileRelease", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int AVIFileRelease(IntPtr pfile);
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIFileExit", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern void AVIFileExit();
        /// <summary>
        /// Wraps an uncompressed stream so that data written to ppsCompressed is encoded with the
        /// codec and settings in AVICOMPRESSOPTIONS.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIMakeCompressedStream", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int AVIMakeCompressedStream(out IntPtr ppsCompressed, IntPtr aviStream, ref AVICOMPRESSOPTIONS ao, int dummy);
        /// <summary>
        /// Writes an extra data chunk tagged with the FOURCC ckid, either at file level or on a
        /// single stream.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIFileWriteData", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int AVIFileWriteData(IntPtr pfile, uint ckid, IntPtr lpData, uint cbData);
        [System.Runtime.InteropServices.DllImport(avifil32dll, EntryPoint = "AVIStreamWriteData", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int AVIStreamWriteData(IntPtr pavi, uint ckid, IntPtr lpData, uint cbData);
        /// <summary>
        /// msvfw32 imports for finding, opening and messaging installed video codecs. ICOpen
        /// returns a zero handle on failure, and each opened handle is released with ICClose.
        /// </summary>
        const string msvfw32dll = "msvfw32.dll";
        [System.Runtime.InteropServices.DllImport(msvfw32dll, EntryPoint = "ICInfo", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int ICInfo(uint fccType, uint fccHandler, ref ICINFO lpicinfo);
        [System.Runtime.InteropServices.DllImport(msvfw32dll, EntryPoint = "ICOpen", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern IntPtr ICOpen(uint fccType, uint fccHandler, uint wMode);
        [System.Runtime.InteropServices.DllImport(msvfw32dll, EntryPoint = "ICGetInfo", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int ICGetInfo(IntPtr hic, ref ICINFO lpicinfo, uint cb);
        [System.Runtime.InteropServices.DllImport(msvfw32dll, EntryPoint = "ICClose", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int ICClose(IntPtr hic);
        /// <summary>
        /// Three overloads share one export and differ only in how dw1 is marshalled: as a pointer
        /// to a uint, as a pointer to a BITMAPINFO, or as a plain value.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(msvfw32dll, EntryPoint = "ICSendMessage", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int ICSendMessage(IntPtr hic, uint wMsg, ref uint dw1, uint dw2);
        [System.Runtime.InteropServices.DllImport(msvfw32dll, EntryPoint = "ICSendMessage", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int ICSendMessage(IntPtr hic, uint wMsg, ref BITMAPINFO dw1, uint dw2);
        [System.Runtime.InteropServices.DllImport(msvfw32dll, EntryPoint = "ICSendMessage", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern int ICSendMessage(IntPtr hic, uint wMsg, uint dw1, uint dw2);
        #endregion
        #region stupres
        [StructLayout(LayoutKind.Sequential, Pack = 1)] // equivalent of the Avi COMPRESSOPTIONS struct
        public struct AVICOMPRESSOPTIONS
        {
            /// <summary>
            /// fccType and fccHandler select the codec as FOURCC codes. dwQuality and
            /// dwKeyFrameEvery configure encoding.
            /// </summary>
            public uint fccType;
            public uint fccHandler;
            public uint dwKeyFrameEvery;
            public uint dwQuality;
            public uint dwBytesPerSecond;
            public uint dwFlags;
            /// <summary>
            /// lpFormat/cbFormat and lpParms/cbParms are native pointer and byte-length pairs,
            /// which the caller must keep valid while the options are in use.
            /// </summary>
            public IntPtr lpFormat;
            public uint cbFormat;
            public IntPtr lpParms;
            public uint cbParms;
            public uint dwInterleaveEvery;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class RGBQUAD
        {
            public byte rgbBlue;
            public byte rgbGreen;
            public byte rgbRed;
            public byte rgbReserved;
        }
        /// <summary>
        /// Describes a stream for AVIFileCreateStream. The rate is dwRate / dwScale, so 25 fps
        /// video uses dwRate 25 and dwScale 1. dwSampleSize of 0 means samples vary in size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AVISTREAMINFO
        {
            public int fccType;
            public int fccHandler;
            public int dwFlags;
            public int dwCaps;
            public short wPriority;
            public short wLanguage;
            public int dwScale;
            public int dwRate;
            public int dwStart;
            public int dwLength;
            public int dwInitialFrames;
            public int dwSuggestedBufferSize;
            public int dwQuality;
            public int dwSampleSize;
            public RECT rcFrame;
            public int dwEditCount;
            public int dwFormatChangeCount;
            /// <summary>
            /// The name is a fixed inline buffer of 64 UTF-16 code units, not a string pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public UInt16[] szName;
        }
        /// <summary>
        /// With Pack = 1, nine ints and two shorts marshal to 40 bytes, and that is the value
        /// biSize and cbFormat normally carry.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BITMAPINFOHEADER
        {
            public int biSize;
            public int biWidth;
            public int biHeight;
            public Int16 biPlanes;
            public Int16 biBitCount;
            public int biCompression;
            public int biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public int biClrUsed;
            public int biClrImportant;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct BITMAPINFO
        {
            public BITMAPINFOHEADER bmiHeader;
            public RGBQUAD[] bmiColors;
        }
        /// <summary>
        /// The caller sets dwSize before ICInfo or ICGetInfo fills the rest. The three names are
        /// inline UTF-16 buffers of 16, 128 and 128 units.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct ICINFO
        {
            public uint dwSize;
            public uint fccType;
            public uint fccHandler;
            public uint dwFlags;
            public uint dwVersion;
            public uint dwVersionICM;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public UInt16[] szName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public UInt16[] szDescription;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public UInt16[] szDriver;
        }
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct RECT
        {
            public uint left;
            public uint top;
            public uint right;
            public uint bottom;
        }
        #endregion
        /// <summary>
        /// Codec category used as fccType when calling ICInfo and ICOpen for video compressors.
        /// </summary>
        public static readonly int ICTYPE_VIDEO = mmioFOURCC('v', 'i', 'd', 'c');
        /// <summary>
        /// Packs four characters into an int with ch0 in bits 0 to 7 and ch3 in bits 24 to 31. The
        /// byte casts keep only the low 8 bits of each char.
        /// </summary>
        public static int mmioFOURCC(char ch0, char ch1, char ch2, char ch3)
        {
            return (byte)ch0 | ((byte)ch1 << 8) | ((byte)ch2 << 16) | ((byte)ch3 << 24);
        }
    }

    public class AviException : Exception
    {
        /// <summary>
        /// unchecked lets the HRESULT 0x80040206 fit in an int, where it becomes a negative value.
        /// </summary>
        private const int AVIERR_BADPARAM = unchecked((int)0x80040206L);
        private int ErrorCode;

        /// <summary>
        /// With no native result available, the code defaults to the bad-parameter HRESULT.
        /// </summary>
        public AviException(string s) : base(s)
        {
            ErrorCode = AVIERR_BADPARAM;
        }

        public AviException(string s, int hr)
            : base(s)
        {
            ErrorCode = hr;
        }

        /// <summary>
        /// The code prints in signed decimal, so failure HRESULTs appear as negative numbers.
        /// </summary>
        public override string ToString()
        {
            return Message + "(ErrorCode = " + ErrorCode.ToString() + ")";
        }
    }
}
