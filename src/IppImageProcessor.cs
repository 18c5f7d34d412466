/*
 * Thin managed wrappers over native image routines in JpegDecoderNative: gray and 32-bpp
 * conversion, copying, JPEG encoding, rotation and scaling. Overloads accept managed arrays, raw
 * pointers or a mix. Arrays are pinned with fixed only for the duration of the native call. Local
 * pointer variables are passed by address because the native signatures take byte**. Most wrappers
 * reject null or zero arguments, log any exception, and return false on failure, treating a native
 * status of 0 as success; the copy, encode and rotate wrappers have no such guards.
 */
using System;
using Gardalor;
using Gardalor.Config;

public class IppImageProcessor
{
    /// <summary>
    /// Only zero is rejected: negative sizes or steps pass the guard and reach native code
    /// unchanged.
    /// </summary>
    public unsafe static bool ConvertToGray(byte[] source, byte[] destination, int width, int height, int sourceStep, int destinationStep, int mode)
    {
        if (source == null || destination == null || width == 0 || height == 0 || sourceStep == 0 || destinationStep == 0)
        {
            return false;
        }
        try
        {
            int status;
            // Both arrays stay pinned until the native call returns, so the garbage collector
            // cannot move them while native code holds the pointers.
            fixed (byte* sourcePtr = source)
            {
                fixed (byte* destinationPtr = destination)
                {
                    byte* src = sourcePtr;
                    byte* dst = destinationPtr;
                    // The local pointers are passed by address to match the byte** parameters; any
                    // change the native side makes to them is discarded when the block ends.
                    status = JpegDecoderNative.ConvertToGray(&src, &dst, width, height, sourceStep, destinationStep, mode);
                }
            }
            // A nonzero native status becomes false without logging; only managed exceptions are
            // logged.
            return status == 0;
        }
        catch (Exception ex)
        {
            // Exceptions raised by the interop call, such as a missing native library, are logged
            // here and turned into a false result instead of propagating.
            LogHost.LogException(ex, "Ошибка при конвертировании в формат Gray (-1-)");
            return false;
        }
    }

    public unsafe static bool ConvertTo32Bpp(byte[] source, byte[] destination, int width, int height, int sourceStep, int destinationStep, int mode)
    {
        if (source == null || destination == null || width == 0 || height == 0 || sourceStep == 0 || destinationStep == 0)
        {
            return false;
        }
        try
        {
            int status;
            fixed (byte* sourcePtr = source)
            {
                fixed (byte* destinationPtr = destination)
                {
                    byte* src = sourcePtr;
                    byte* dst = destinationPtr;
                    status = JpegDecoderNative.ConvertTo32Bpp(&src, &dst, width, height, sourceStep, destinationStep, mode);
                }
            }
            return status == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при конвертировании в формат 32bpp (-1-)");
            return false;
        }
    }

    /// <summary>
    /// Source is unmanaged memory that the caller must keep valid for the call; only the
    /// destination array needs pinning.
    /// </summary>
    public unsafe static bool ConvertTo32Bpp(IntPtr source, byte[] destination, int width, int height, int sourceStep, int destinationStep, int mode)
    {
        if (source == IntPtr.Zero || destination == null || width == 0 || height == 0 || sourceStep == 0 || destinationStep == 0)
        {
            return false;
        }
        try
        {
            fixed (byte* destinationPtr = destination)
            {
                byte* dst = destinationPtr;
                byte* src = (byte*)(void*)source;
                // Returning from inside fixed is fine: the pin is released as control leaves the
                // block.
                return JpegDecoderNative.ConvertTo32Bpp(&src, &dst, width, height, sourceStep, destinationStep, mode) == 0;
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при конвертировании в формат 32bpp (-2-)");
            return false;
        }
    }

    /// <summary>
    /// Only a null source is checked here; the pointer overload it delegates to performs the
    /// zero-argument and IntPtr.Zero checks and logs any exception.
    /// </summary>
    public unsafe static bool ConvertTo32Bpp(byte[] source, IntPtr destination, int width, int height, int sourceStep, int destinationStep, int mode)
    {
        if (source == null)
        {
            return false;
        }
        // The array stays pinned for the whole delegated call, so the IntPtr built from it stays
        // valid until that call returns.
        fixed (byte* sourcePtr = source)
        {
            return ConvertTo32Bpp(new IntPtr(sourcePtr), destination, width, height, sourceStep, destinationStep, mode);
        }
    }

    /// <summary>
    /// Both buffers are caller-owned unmanaged memory; nothing is pinned here.
    /// </summary>
    public unsafe static bool ConvertTo32Bpp(IntPtr source, IntPtr destination, int width, int height, int sourceStep, int destinationStep, int mode)
    {
        if (source == IntPtr.Zero || destination == IntPtr.Zero || width == 0 || height == 0 || sourceStep == 0 || destinationStep == 0)
        {
            return false;
        }
        try
        {
            byte* dst = (byte*)(void*)destination;
            byte* src = (byte*)(void*)source;
            return JpegDecoderNative.ConvertTo32Bpp(&src, &dst, width, height, sourceStep, destinationStep, mode) == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при конвертировании в формат 32bpp (-2-)");
            return false;
        }
    }

    /// <summary>
    /// There are no argument checks or exception handling here, so interop exceptions reach the
    /// caller; one stride value is given for both buffers.
    /// </summary>
    public unsafe static void FastImageCopy(byte[] source, IntPtr destination, int width, int height, int stride)
    {
        fixed (byte* sourcePtr = source)
        {
            JpegDecoderNative.FastImageCopy(sourcePtr, (byte*)destination.ToPointer(), width, height, stride);
        }
    }

    /// <summary>
    /// Pointer-only variant of the copy; both buffers are caller-owned unmanaged memory.
    /// </summary>
    public unsafe static void FastImageCopy(IntPtr source, IntPtr destination, int width, int height, int stride)
    {
        JpegDecoderNative.FastImageCopy((byte*)(void*)source, (byte*)(void*)destination, width, height, stride);
    }

    /// <summary>
    /// destinationLength is in/out. Its value goes to the encoder through a pointer, and on success
    /// it takes whatever length the encoder writes back. Quality defaults to 50 when omitted.
    /// </summary>
    public unsafe static bool EncodeFrameWithQuality(byte[] source, int width, int height, int channels, int stride, byte[] destination, ref int destinationLength, int quality = 50)
    {
        fixed (byte* sourcePtr = source)
        {
            fixed (byte* destinationPtr = destination)
            {
                // A local copy is passed by address so that the ref argument changes only when
                // encoding succeeds.
                int encodedLength = destinationLength;
                // Only -1 counts as failure here; any other status, including other negative
                // values, returns true.
                if (JpegDecoderNative.EncodeFrameEx(sourcePtr, width, height, channels, stride, destinationPtr, &encodedLength, quality) == -1)
                {
                    return false;
                }
                destinationLength = encodedLength;
            }
        }
        return true;
    }

    /// <summary>
    /// Status 0 means success; there are no guards or exception handling, so arguments go to native
    /// code as given.
    /// </summary>
    public unsafe static bool RotateFrame(byte[] source, int width, int height, int channels, int stride, byte[] destination, int rotatedWidth, int rotatedHeight, int destinationStride, int angle)
    {
        fixed (byte* sourcePtr = source)
        {
            fixed (byte* destinationPtr = destination)
            {
                return JpegDecoderNative.RotateFrame(sourcePtr, width, height, channels, stride, destinationPtr, rotatedWidth, rotatedHeight, destinationStride, angle) == 0;
            }
        }
    }

    /// <summary>
    /// Maps the rotation enum onto the signed angle the native routine takes: None gives 0,
    /// Rotation180 gives 180, Rotation90 gives -90, and Rotation270 gives 90.
    /// </summary>
    public unsafe static bool RotateImage(IntPtr src, int srcWidth, int srcHeight, int srcChannels, int srcStride, IntPtr dst, int rotatedWidth, int rotatedHeight, int dstStride, RotationModes rotationMode)
    {
        // Stays 0 for None and for any enum value the switch does not list.
        int angle = 0;
        switch (rotationMode)
        {
            case RotationModes.None:
                angle = 0;
                break;
            case RotationModes.Rotation180:
                angle = 180;
                break;
            case RotationModes.Rotation90:
                angle = -90;
                break;
            case RotationModes.Rotation270:
                angle = 90;
                break;
        }
        // The rotated width, height and stride come from the caller unchanged; both pointers are
        // used with no zero check and no exception handling.
        return JpegDecoderNative.RotateFrame((byte*)(void*)src, srcWidth, srcHeight, srcChannels, srcStride, (byte*)(void*)dst, rotatedWidth, rotatedHeight, dstStride, angle) == 0;
    }

    /// <summary>
    /// Only nulls are checked here; the IntPtr-source overload it calls does the zero checks while
    /// the array stays pinned.
    /// </summary>
    public unsafe static bool ScaleBitmap(byte[] source, byte[] destination, int sourceOffset, int sourceWidth, int sourceHeight, int sourceStride, int destinationWidth, int destinationHeight, int destinationStride, int channels, IppScaleQuality quality)
    {
        if (source == null || destination == null)
        {
            return false;
        }
        fixed (byte* sourcePtr = source)
        {
            return ScaleBitmap(new IntPtr(sourcePtr), destination, sourceOffset, sourceWidth, sourceHeight, sourceStride, destinationWidth, destinationHeight, destinationStride, channels, quality);
        }
    }

    /// <summary>
    /// sourceOffset is a byte offset into the source buffer and is not range-checked. For example,
    /// source address 0x1000 with offset 100 starts reading at 0x1064.
    /// </summary>
    public unsafe static bool ScaleBitmap(IntPtr source, byte[] destination, int sourceOffset, int sourceWidth, int sourceHeight, int sourceStride, int destinationWidth, int destinationHeight, int destinationStride, int channels, IppScaleQuality quality)
    {
        // channels and quality are not checked; the zero checks cover only sizes and strides.
        if (source == IntPtr.Zero || destination == null || sourceWidth == 0 || sourceHeight == 0 || sourceStride == 0 || destinationWidth == 0 || destinationHeight == 0 || destinationStride == 0)
        {
            return false;
        }
        try
        {
            int status;
            fixed (byte* destinationPtr = destination)
            {
                // IntPtr + int adds the offset in bytes before the cast to a byte pointer.
                byte* ptr = (byte*)(void*)(source + sourceOffset);
                byte* dst = destinationPtr;
                status = JpegDecoderNative.ScaleBitmap(&ptr, &dst, sourceWidth, sourceHeight, sourceStride, destinationWidth, destinationHeight, destinationStride, channels, quality);
            }
            return status == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при масштабировании кадра JPEG");
            return false;
        }
    }

    /// <summary>
    /// Both buffers are unmanaged memory owned by the caller; the offset is applied the same way as
    /// in the other overloads.
    /// </summary>
    public unsafe static bool ScaleBitmap(IntPtr source, IntPtr destination, int sourceOffset, int sourceWidth, int sourceHeight, int sourceStride, int destinationWidth, int destinationHeight, int destinationStride, int channels, IppScaleQuality quality)
    {
        if (source == IntPtr.Zero || destination == IntPtr.Zero || sourceWidth == 0 || sourceHeight == 0 || sourceStride == 0 || destinationWidth == 0 || destinationHeight == 0 || destinationStride == 0)
        {
            return false;
        }
        try
        {
            byte* ptr = (byte*)(void*)(source + sourceOffset);
            byte* dst = (byte*)(void*)destination;
            return JpegDecoderNative.ScaleBitmap(&ptr, &dst, sourceWidth, sourceHeight, sourceStride, destinationWidth, destinationHeight, destinationStride, channels, quality) == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при масштабировании кадра JPEG");
            return false;
        }
    }

    /// <summary>
    /// Unlike the array-to-array overload, this one checks the full argument set itself, since it
    /// pins the array directly rather than delegating.
    /// </summary>
    public unsafe static bool ScaleBitmap(byte[] source, IntPtr destination, int sourceOffset, int sourceWidth, int sourceHeight, int sourceStride, int destinationWidth, int destinationHeight, int destinationStride, int channels, IppScaleQuality quality)
    {
        if (source == null || destination == IntPtr.Zero || sourceWidth == 0 || sourceHeight == 0 || sourceStride == 0 || destinationWidth == 0 || destinationHeight == 0 || destinationStride == 0)
        {
            return false;
        }
        try
        {
            int status;
            fixed (byte* sourcePtr = source)
            {
                // Byte-pointer arithmetic, so the offset counts bytes, not pixels.
                byte* ptr = sourcePtr + sourceOffset;
                byte* dst = (byte*)(void*)destination;
                status = JpegDecoderNative.ScaleBitmap(&ptr, &dst, sourceWidth, sourceHeight, sourceStride, destinationWidth, destinationHeight, destinationStride, channels, quality);
            }
            return status == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при масштабировании кадра JPEG");
            return false;
        }
    }

    /// <summary>
    /// Takes no channels or quality argument and calls the 24-bit entry point directly, pinning
    /// both arrays and applying the byte offset to the source.
    /// </summary>
    public unsafe static bool ScaleBitmap24ByRust(byte[] source, byte[] destination, int sourceOffset, int sourceWidth, int sourceHeight, int sourceStride, int destinationWidth, int destinationHeight, int destinationStride)
    {
        if (source == null || destination == null || sourceWidth == 0 || sourceHeight == 0 || sourceStride == 0 || destinationWidth == 0 || destinationHeight == 0)
        {
            return false;
        }
        try
        {
            int status;
            fixed (byte* sourcePtr = source)
            {
                fixed (byte* destinationPtr = destination)
                {
                    byte* src = sourcePtr + sourceOffset;
                    byte* dst = destinationPtr;
                    status = JpegDecoderNative.ScaleBitmap24ByRust(&src, &dst, sourceWidth, sourceHeight, sourceStride, destinationWidth, destinationHeight, destinationStride);
                }
            }
            return status == 0;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Ошибка при масштабировании кадра JPEG");
            return false;
        }
    }
}
