/*
 * Wraps a native H.264 encoder behind an abstract base that works in managed byte arrays. The base
 * pins the input frame, calls the subclass's pointer-level Encode, and copies the native output
 * into a new array. NativeH264Encoder keeps a single native handle: Initialize creates it, Encode
 * uses it, and Close or Dispose finalizes and clears it, so Initialize must run before Encode.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Gardalor;

// ReSharper disable once CheckNamespace
public abstract class VideoEncoderBase:IDisposable
{
    protected uint FrameCount;
    public void Dispose()
    {
        Close();
    }

    /// <summary>
    /// Returns false with encoded set to null when encoding fails, returns zero bytes, or returns a
    /// null pointer. isKeyFrame is then left true. The output is copied out because its native
    /// memory belongs to the encoder.
    /// </summary>
    public bool Encode(byte[] frame, out byte[] encoded, out bool isKeyFrame) // VideoEncode
    {
        unsafe
        {
            fixed (byte* ptr = frame)
            {
                encoded = null;
                isKeyFrame = true;
                IntPtr encodedFrame;
                int encodedSize;
                int keyFrameFlag;
                if (Encode((IntPtr)ptr, out encodedFrame, out encodedSize, out keyFrameFlag) && encodedSize > 0 && encodedFrame != IntPtr.Zero)
                {
                    encoded = new byte[encodedSize];
                    Marshal.Copy(encodedFrame, encoded, 0, encodedSize);
                    isKeyFrame = keyFrameFlag != 0;
                    return true;
                }
                return false;
            }
        }
    }
    public abstract bool Initialize(int width, int height, double fps, int maxBitRate);
    public abstract bool Encode(IntPtr inFrame, out IntPtr outFrame, out int outFrameSize, out int isKeyFrame);
    public abstract bool Close();
}

public class NativeH264Encoder:VideoEncoderBase // CVideoEncoderH264
{
    /// <summary>
    /// A zero value means not initialized or already closed.
    /// </summary>
    private IntPtr encoderHandle = IntPtr.Zero;

    private const string LibraryName = "ippMpeg4Encoder";

    [DllImport("ippMpeg4Encoder", EntryPoint = "encoder_init_h264", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr EncoderInit(int width, int height, double fps, int maxBitRate);

    [DllImport("ippMpeg4Encoder", EntryPoint = "encoder_getframe_h264", CallingConvention = CallingConvention.Cdecl)]
    private static extern int EncoderGetFrame(IntPtr encoderP, IntPtr inFrame, out IntPtr outFrame,
        out int outFrameSize, out int isKeyFrame);


    [DllImport("ippMpeg4Encoder", EntryPoint = "encoder_finalize_h264", CallingConvention = CallingConvention.Cdecl)]
    private static extern int EncoderFinalize(IntPtr encoderP);

    public override bool Initialize(int width, int height, double fps, int maxBitRate)
    {
        encoderHandle = EncoderInit(width, height, fps, maxBitRate);
        return encoderHandle != IntPtr.Zero;
    }

    public override bool Encode(IntPtr inFrame, out IntPtr outFrame, out int outFrameSize, out int isKeyFrame)
    {
        // Only -1 from the native call counts as failure, so any other result is reported as
        // success.
        return -1 != EncoderGetFrame(encoderHandle, inFrame, out outFrame, out outFrameSize, out isKeyFrame);
    }

    public override bool Close()
    {
        // The field is cleared before finalizing, so a second Close or Dispose finds a zero handle
        // and returns true without calling EncoderFinalize again.
        var handle = encoderHandle;
        encoderHandle = IntPtr.Zero;
        return handle == IntPtr.Zero || EncoderFinalize(handle) == 0;
    }
}
