/*
 * Declares the entry points of the native ippJpegDecoder library, all using the cdecl convention.
 * They cover decoding and encoding JPEG frames, rotation, scaling, pixel-format conversion,
 * copying and freeing native buffers. Raw pointer parameters mean callers must pass pinned or
 * unmanaged memory. Double pointers hand the native side the address of a pointer variable. The
 * five YCbCr-to-BGR24 helpers at the end pin two arrays, call the matching native routine and
 * return its status, logging any managed exception and mapping it to -1.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;

public static class IppJpegNative
{
    /// <summary>
    /// The platform loader resolves this name and adds the platform's library extension, for
    /// example ippJpegDecoder.dll on Windows.
    /// </summary>
    private const string dllName = "ippJpegDecoder";

    /// <summary>
    /// Every pointer argument refers to caller storage that must stay fixed for the whole call,
    /// since the marshaller passes raw pointers unchanged.
    /// </summary>
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int DecodeFrameFormat(
               byte* frameData,
                int frameLen,
                int* roiWidth,
                int* roiHeight,
                int* channelsCount,
                Ipp_JPEG_COLOR* outDataFormat,
                Ipp_JPEG_SAMPLING* samplingFormat,
                Ipp_JPEG_MODE* mode,
                int* hint);

    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int DecodeFrame(
                byte* frameData,
                int frameLen,
                int hint,
                byte** imageData,
                int* lineSteps,
                int* roiWidth,
                int* roiHeight,
                byte** scaledData,
                byte* scaledQualityBuffer,
                double* qValues);

    /// <summary>
    /// IppJpegDecoder.EncodeJpeg passes a local copy of its frame length by address and copies the
    /// value back unless the result is -1. The quality argument is the only difference from
    /// EncodeFrame.
    /// </summary>
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]

    public static extern unsafe int EncodeFrameEx(
                byte* buffer,
                int width,
                int height,
                int channels,
                int stride,
                byte* frameData,
                int* frameLen,
                int quality);

    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]

    public static unsafe extern int EncodeFrame(
                byte* buffer,
                int width,
                int height,
                int channels,
                int stride,
                byte* frameData,
                int* frameLen);


    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int RotateFrame(
        byte* src,
        int srcWidth,
        int srcHeigt,
        int srcChannels,
        int srcStride,
        byte* dest,
        int rotatededWidth,
        int rotatededHeigt,
        int dstStride,
        int angle);


    /// <summary>
    /// The IppJpegDecoder wrappers pass addresses of local pointer copies here and read zero as
    /// success, so any write through the outer pointer stays local.
    /// </summary>
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int ConvertTo32Bpp(
      byte** ptr,
      byte** imgBuffer,
      int width,
      int height,
      int channels,
      int lineStepOriginal,
      int lineStepNew);

    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int ConvertToGray(
        byte** ptr,
        byte** imgBuffer,
        int width,
        int height,
        int channels,
        int lineStepOriginal,
        int lineStepNew);


    /// <summary>
    /// Returns nothing, so the CopyImage wrappers cannot report a failed copy.
    /// </summary>
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern void FastImageCopy(
        byte* src,
        byte* dst,
        int width,
        int height,
        int channels);

    /// <summary>
    /// IppJpegDecoder.ScaleBitmap24 calls this with the source pointer already advanced by its
    /// offset.
    /// </summary>
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern unsafe int ScaleBitmap24_ByRust(
        byte** src,
        byte** dest,
        int inputWidth,
        int inputHeight,
        int channels,
        int srcWidth,
        int srcHeight,
        int dstWidth);

    /// <summary>
    /// Takes managed arrays instead of raw pointers, so it needs no unsafe context; the marshaller
    /// passes each array as a pointer to its first element for the length of the call.
    /// </summary>
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int ScaleYuvByMean(
            IntPtr[] src, int[] srcLineStep, int src_width,
            int src_height, int factor, IntPtr[] pDst,
            int[] dst_linestep, int dst_size_width, int dst_size_height, int Channels);

    /// <summary>
    /// scaleQuality is marshalled as the enum's underlying integer value, so the native and managed
    /// numbering must agree.
    /// </summary>
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int ScaleBitmap(
        byte** src,
        byte** dest,
        int srcWidth,
        int srcHeight,
        int srcRow,
        int dstWidth,
        int dstHeight,
        int dstRow,
        int channelsCount,
        IppScaleQuality scaleQuality);


    /// <summary>
    /// Takes the address of a pointer variable rather than the pointer itself.
    /// </summary>
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern void FreeImage(byte** imageData);

    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern void FreeYCbCr(byte** imageData);

    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int YCbCr444Gray_To_BGR(byte* src, int width, int height, byte* pRGB);

    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int YCbCr444_To_BGR(byte* src, int width, int height, byte* pRGB);
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int YCbCr422_To_BGR(byte* src, int width, int height, byte* pRGB);
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int YCbCr420_To_BGR(byte* src, int width, int height, byte* pRGB);
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int YCbCr411_To_BGR(byte* src, int width, int height, byte* pRGB);
    /// <summary>
    /// Takes a destination step but no source step.
    /// </summary>
    [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern int SwapChannels(
        byte* src,
        int width,
        int height,
        int channels,
        byte* dst,
        int iDstStep);

    /// <summary>
    /// Returns the native status unchanged, so every native code, not only -1, reaches the caller.
    /// Null arrays pin as null pointers and are passed on unchecked.
    /// </summary>
    public static unsafe int ConvertYCbCr444GrayToBgr24(byte[] src, int width, int height, byte[] dst)
    {
        // Starts at -1, but a call that completes without an exception always overwrites it with
        // the native status.
        int result = -1;
        try
        {
            fixed (byte* pSrc = src, pDst = dst)
            {
                result = YCbCr444Gray_To_BGR(pSrc, width, height, pDst);
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error converting color from YCBCR444Gray in BGR24");
            return -1;
        }
        return result;
    }

    /// <summary>
    /// Follows the same pattern as the gray helper and differs only in the native routine and the
    /// log text.
    /// </summary>
    public static unsafe int ConvertYCbCr444ToBgr24(byte[] src, int width, int height, byte[] dst)
    {
        int result = -1;
        try
        {
            fixed (byte* pSrc = src, pDst = dst)
            {
                result = YCbCr444_To_BGR(pSrc, width, height, pDst);
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error converting color from YCBCR444 in BGR24");
            return -1;
        }
        return result;
    }

    public static unsafe int ConvertYCbCr422ToBgr24(byte[] src, int width, int height, byte[] dst)
    {
        int result = -1;
        try
        {
            fixed (byte* pSrc = src, pDst = dst)
            {
                result = YCbCr422_To_BGR(pSrc, width, height, pDst);
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error converting color from YCBCR422 in BGR24");
            return -1;
        }
        return result;
    }

    public static unsafe int ConvertYCbCr420ToBgr24(byte[] src, int width, int height, byte[] dst)
    {
        int result = -1;
        try
        {
            fixed (byte* pSrc = src, pDst = dst)
            {
                result = YCbCr420_To_BGR(pSrc, width, height, pDst);
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error converting color from YCBCR420 in BGR24");
            return -1;
        }
        return result;
    }

    public static unsafe int ConvertYCbCr411ToBgr24(byte[] src, int width, int height, byte[] dst)
    {
        int result = -1;
        try
        {
            fixed (byte* pSrc = src, pDst = dst)
            {
                result = YCbCr411_To_BGR(pSrc, width, height, pDst);
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error converting color from YCBCR411 in BGR24");
            return -1;
        }
        return result;
    }
}
