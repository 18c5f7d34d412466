/*
 * Drives a native H.264 encoder through P/Invoke using an unmanaged handle. GetFrame passes one
 * input frame to the native encoder. Finish releases the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace ActiveDirectoryAuthentication
{
  public class H264Encoder : VideoEncoderBase
  {
    public override bool GetFrame(IntPtr frame, out IntPtr streamData, out int buffSize, out int framePositionHertz)
    {
      // The native call signals failure only with -1, and any other return value counts as
      // success. The out values are passed straight through.
      return !(EncoderGetFrame(_encoderHandle, frame, out streamData, out buffSize, out framePositionHertz) == -1);
    }

    public override bool Finish()
    {
      var handle = _encoderHandle;
      _encoderHandle = IntPtr.Zero;
      // The field is cleared before finalizing, so a repeated Finish sees Zero and returns true
      // without calling native code again.
      return handle == IntPtr.Zero || EncoderFinalize(handle) == 0;
    }

    [DllImport("ippMpeg4Encoder", EntryPoint = "encoder_init_h264", CallingConvention = CallingConvention.Cdecl)]
    private static extern IntPtr EncoderInit(int width, int height, double fps, int maxBitRate);

    [DllImport("ippMpeg4Encoder", EntryPoint = "encoder_getframe_h264", CallingConvention = CallingConvention.Cdecl)]
    private static extern int EncoderGetFrame(IntPtr encoderP, IntPtr inFrame, out IntPtr outFrame, out int outFrameSize, out int isKeyFrame);

    [DllImport("ippMpeg4Encoder", EntryPoint = "encoder_finalize_h264", CallingConvention = CallingConvention.Cdecl)]
    private static extern int EncoderFinalize(IntPtr encoderP);

    private IntPtr _encoderHandle = IntPtr.Zero;
  }
}
