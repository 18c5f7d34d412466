/*
 * Wraps native image routines to convert pixels to gray or 32 bits per pixel, copy images, encode
 * JPEG, rotate and scale. Overloads take managed arrays or unmanaged IntPtr buffers, pin the
 * arrays with fixed for the length of the native call, and turn the native status into a bool
 * where zero means success. Most wrappers reject null or zero-sized arguments up front and log and
 * swallow exceptions, returning false. CopyImage, EncodeJpeg and RotateImage do neither. Some
 * overloads that take a byte-array source pin it and forward to an IntPtr overload.
 */
using System;
using Gardalor;

public class IppJpegDecoder
{
    /// <summary>
    /// Null arrays, or a zero width, height, channel count or source line step, return false before
    /// any native call; negative values and a zero destination line step are passed on.
    /// </summary>
    public static unsafe bool ConvertToGray(byte[] src, byte[] dst, int imageWidth, int imageheight, int channels, int lineStepOriginal, int lineStepNew)
    {
        if (src == null || dst == null || imageWidth == 0 || imageheight == 0 || channels == 0 || lineStepOriginal == 0)
            return false;

        try
        {
            int decodeResult;
            fixed (byte* psrc = src)
            fixed (byte* pDst = dst)
            {
                byte* srcPtr = psrc, dstPtr = pDst;
                // The native routine takes pointer-to-pointer arguments, so it gets the addresses
                // of local copies; anything it writes through them leaves the pinned array
                // pointers unchanged.
                decodeResult = IppJpegNative.ConvertToGray(&srcPtr, &dstPtr, imageWidth, imageheight, channels, lineStepOriginal, lineStepNew);
            }
            // Native status zero means success; any other code becomes false.
            return decodeResult == 0;
        }
        catch (Exception ex)
        {
            // Any managed exception, such as a failure to load or bind the native library, is
            // logged and reported as false.
            LogHost.LogException(ex, "Error when converting in Gray format (-1-)");
            return false;
        }
    }

    public static unsafe bool ConvertTo32Bpp(byte[] src, byte[] dst, int imageWidth, int imageheight, int channels, int lineStepOriginal, int lineStepNew)
    {
        if (src == null || dst == null || imageWidth == 0 || imageheight == 0 || channels == 0 || lineStepOriginal == 0)
            return false;

        try
        {
            int decodeResult;
            fixed (byte* psrc = src)
            fixed (byte* pDst = dst)
            {
                byte* srcPtr = psrc, dstPtr = pDst;
                decodeResult = IppJpegNative.ConvertTo32Bpp(&srcPtr, &dstPtr, imageWidth, imageheight, channels, lineStepOriginal, lineStepNew);
            }
            return decodeResult == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error converting to 32BPP format (-1-)");
            return false;
        }
    }

    /// <summary>
    /// Only dst is pinned; src is unmanaged memory that the caller must keep valid. Returning
    /// inside the fixed block is fine because the call has finished before the pin is released.
    /// </summary>
    public static unsafe bool ConvertTo32Bpp(IntPtr src, byte[] dst, int imageWidth, int imageheight, int channels, int lineStepOriginal, int lineStepNew)
    {
        if (src == IntPtr.Zero || dst == null || imageWidth == 0 || imageheight == 0 || channels == 0 || lineStepOriginal == 0)
            return false;

        try
        {
            fixed (byte* pDst = dst)
            {
                byte* dstPtr = pDst;
                byte* srcPtr = (byte*)src.ToPointer();
                int iRes = IppJpegNative.ConvertTo32Bpp(&srcPtr, &dstPtr, imageWidth, imageheight, channels, lineStepOriginal, lineStepNew);
                return iRes == 0;
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error converting to 32BPP format (-2-)");
            return false;
        }
    }

    /// <summary>
    /// Checks only src for null and has no try block of its own; the forwarded overload validates
    /// dst and the sizes and catches exceptions. The array address stays valid because the
    /// forwarded call completes inside the fixed block.
    /// </summary>
    public static unsafe bool ConvertTo32Bpp(byte[] src, IntPtr dst, int imageWidth, int imageheight, int channels, int lineStepOriginal, int lineStepNew)
    {
        if (src == null)
        {
            return false;
        }

        fixed (byte* psrc = src)
        {
            return ConvertTo32Bpp((IntPtr)psrc, dst, imageWidth, imageheight, channels, lineStepOriginal, lineStepNew);
        }
    }

    /// <summary>
    /// Nothing is pinned here: both buffers are caller-owned unmanaged memory that must stay valid
    /// and large enough for the whole call.
    /// </summary>
    public static unsafe bool ConvertTo32Bpp(IntPtr src, IntPtr dst, int imageWidth, int imageheight, int channels, int lineStepOriginal, int lineStepNew)
    {
        if (src == IntPtr.Zero || dst == IntPtr.Zero || imageWidth == 0 || imageheight == 0 || channels == 0 || lineStepOriginal == 0)
            return false;

        try
        {
            byte* dstPtr = (byte*)dst.ToPointer();
            byte* srcPtr = (byte*)src.ToPointer();

            return IppJpegNative.ConvertTo32Bpp(&srcPtr, &dstPtr, imageWidth, imageheight, channels, lineStepOriginal, lineStepNew) == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error converting to 32BPP format (-2-)");
            return false;
        }
    }

    /// <summary>
    /// No validation and no result: the extent of the native copy comes from width, height and
    /// channels alone, so both buffers must hold at least that much. A null src array pins as a
    /// null pointer.
    /// </summary>
    public static unsafe void CopyImage(byte[] src, IntPtr dst, int width, int height, int channels)
    {
        fixed (byte* pSrc = src)
        {
            IppJpegNative.FastImageCopy(pSrc, (byte*)dst.ToPointer(), width, height, channels);
        }
    }

    public static unsafe void CopyImage(IntPtr src, IntPtr dst, int width, int height, int channels)
    {
        IppJpegNative.FastImageCopy((byte*)src.ToPointer(), (byte*)dst.ToPointer(), width, height, channels);
    }

    /// <summary>
    /// frameLen is copied to a local because a ref parameter's address cannot be taken directly.
    /// The local is passed by address and written back only on success, so on failure the caller's
    /// value is unchanged. Only a native result of -1 counts as failure; any other code returns
    /// true.
    /// </summary>
    public static unsafe bool EncodeJpeg(byte[] imgData, int width, int height, int channels, int stride, byte[] frameData, ref int frameLen, int quality = 50)
    {
        fixed (byte* inBuff = imgData)
        fixed (byte* outBuff = frameData)
        {
            int frameLenLocal = frameLen;
            if (IppJpegNative.EncodeFrameEx(inBuff, width, height, channels, stride, outBuff, &frameLenLocal, quality) == -1)
                return false;
            frameLen = frameLenLocal;
        }
        return true;
    }

    /// <summary>
    /// Passes angle straight to the native rotation; the caller supplies the rotated dimensions and
    /// destination stride.
    /// </summary>
    public static unsafe bool RotateImage(byte[] src, int srcWidth, int srcHeigt, int srcChannels, int srcStride, byte[] dst, int rotatededWidth, int rotatededHeigt, int dstStride, int angle)
    {
        fixed (byte* pSrc = src, pDst = dst)
        {
            return IppJpegNative.RotateFrame(pSrc, srcWidth, srcHeigt, srcChannels, srcStride, pDst, rotatededWidth, rotatededHeigt, dstStride, angle) == 0;
        }
    }

    /// <summary>
    /// Maps the rotation mode to degrees before the native call: NoRotation 0, UpsideDown 180,
    /// LeftSide -90, RightSide 90. A mode outside these four leaves angle at 0. Like the array
    /// overload, it has no validation or exception handling.
    /// </summary>
    public static unsafe bool RotateImage(IntPtr src, int srcWidth, int srcHeight, int srcChannels, int srcStride, IntPtr dst, int rotatedWidth, int rotatedHeight, int dstStride, Gardalor.Config.RotationModes rotationMode)
    {
        int angle = 0;
        switch (rotationMode)
        {
            case Gardalor.Config.RotationModes.NoRotation: //no rotation
                angle = 0;
                break;
            case Gardalor.Config.RotationModes.UpsideDown:
                angle = 180;
                break;//180 degree rotation
            case Gardalor.Config.RotationModes.LeftSide:
                angle = -90;
                break;//minus degree rotation (anticlockwise)
            case Gardalor.Config.RotationModes.RightSide:
                angle = 90;
                break;//plus degree rotation (clockwise)
        }

        return IppJpegNative.RotateFrame((byte*)src.ToPointer(), srcWidth, srcHeight, srcChannels, srcStride, (byte*)dst.ToPointer(), rotatedWidth, rotatedHeight, dstStride, angle) == 0;
    }

    /// <summary>
    /// This scales raw pixel data through the native ScaleBitmap. It pins src and forwards to the
    /// IntPtr overload, which applies offset and validates the sizes.
    /// </summary>
    public static unsafe bool ScaleJpeg(byte[] src, byte[] dst, int offset, int inputWidth, int inputHeight, int inputRow,
        int dstWidth, int dstHeight, int dtsRow, int channelsNum, IppScaleQuality scaleQuality)
    {
        if (src == null || dst == null)
            return false;

        fixed (byte* pSrc = src)
        {
            return ScaleJpeg((IntPtr)pSrc, dst, offset, inputWidth, inputHeight, inputRow,
              dstWidth, dstHeight, dtsRow, channelsNum, scaleQuality);
        }
    }
    public static unsafe bool ScaleJpeg(IntPtr src, byte[] dst, int offset, int inputWidth, int inputHeight, int inputRow,
        int dstWidth, int dstHeight, int dtsRow, int channelsNum, IppScaleQuality scaleQuality)
    {
        // channelsNum and offset are not validated and pass straight to the native call.
        if (src == IntPtr.Zero || dst == null || inputWidth == 0 || inputHeight == 0 || inputRow == 0 || dstWidth == 0 || dstHeight == 0 || dtsRow == 0)
            return false;

        try
        {
            int decodeResult;
            fixed (byte* pDst = dst)
            {
                // offset is a byte count added to the source address: with src at address A and
                // offset 100, scaling reads from A+100.
                byte* srcPtr = (byte*)(src + offset).ToPointer();
                byte* dstPtr = pDst;
                decodeResult = IppJpegNative.ScaleBitmap(&srcPtr, &dstPtr, inputWidth, inputHeight, inputRow, dstWidth,
                    dstHeight, dtsRow, channelsNum, scaleQuality);
            }
            return decodeResult == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error scaling JPEG frame");
            return false;
        }
    }

    public static unsafe bool ScaleJpeg(IntPtr src, IntPtr dst, int offset, int inputWidth, int inputHeight, int inputRow,
                 int dstWidth, int dstHeight, int dstRow, int channelsNum, IppScaleQuality scaleQuality)
    {
        if (src == IntPtr.Zero || dst == IntPtr.Zero || inputWidth == 0 || inputHeight == 0 || inputRow == 0 || dstWidth == 0 || dstHeight == 0 || dstRow == 0)
            return false;

        try
        {
            byte* srcPtr = (byte*)(src + offset).ToPointer();
            byte* dstPtr = (byte*)dst.ToPointer();
            return IppJpegNative.ScaleBitmap(&srcPtr, &dstPtr, inputWidth, inputHeight, inputRow, dstWidth,
               dstHeight, dstRow, channelsNum, scaleQuality) == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error scaling JPEG frame");
            return false;
        }
    }

    /// <summary>
    /// offset is added to the pinned array pointer without being compared with src.Length.
    /// </summary>
    public static unsafe bool ScaleJpeg(byte[] src, IntPtr dst, int offset, int inputWidth, int inputHeight, int inputRow,
                 int dstWidth, int dstHeight, int dstRow, int channelsNum, IppScaleQuality scaleQuality)
    {
        if (src == null || dst == IntPtr.Zero || inputWidth == 0 || inputHeight == 0 || inputRow == 0 || dstWidth == 0 || dstHeight == 0 || dstRow == 0)
            return false;
        try
        {
            int decodeResult;
            fixed (byte* pSrc = src)
            {
                byte* srcPtr = pSrc + offset;
                byte* dstPtr = (byte*)dst.ToPointer();
                decodeResult = IppJpegNative.ScaleBitmap(&srcPtr, &dstPtr, inputWidth, inputHeight, inputRow, dstWidth,
                     dstHeight, dstRow, channelsNum, scaleQuality);
            }
            return decodeResult == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error scaling JPEG frame");
            return false;
        }
    }

    /// <summary>
    /// Pins both arrays, advances the source pointer by offset bytes and calls
    /// ScaleBitmap24_ByRust. dstWidth is not among the values checked for zero, and zero status
    /// means success.
    /// </summary>
    public static unsafe bool ScaleBitmap24(byte[] src, byte[] dst, int offset, int inputWidth, int inputHeight,
                                int channels, int srcWidth, int srcHeight, int dstWidth)
    {
        if (src == null || dst == null || inputWidth == 0 || inputHeight == 0 || channels == 0 || srcWidth == 0 || srcHeight == 0)
            return false;

        try
        {
            int result;
            fixed (byte* pSrc = src)
            fixed (byte* pDst = dst)
            {
                byte* pSrcPtr = pSrc + offset;
                byte* pDstPtr = pDst;
                result = IppJpegNative.ScaleBitmap24_ByRust(&pSrcPtr, &pDstPtr, inputWidth, inputHeight, channels, srcWidth, srcHeight, dstWidth);
            }
            return result == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error scaling JPEG frame");
            return false;
        }
    }
}
