/*
 * Wraps native FFmpeg color conversion and scaling, maps the program's format enums to FFmpeg's,
 * and defines a base class for read-only video frame data. FFmpegConvertor is the entry point.
 * Each Convert call checks its cached FFmpegUnsafeImageConvertor against the requested sizes and
 * pixel formats, and rebuilds it only when one of them changes. Frames of the same shape therefore
 * share one native context. That context is owned by the unsafe convertor until Dispose or its
 * finalizer frees it. ReadonlyImageData makes its property getters throw once the object is
 * disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.PlatformInvoke;



#region Unsafe FFmpeg images converot

/// <summary>
/// Owns one native context fixed to a single pair of sizes and pixel formats. It must be disposed
/// to release that context; the finalizer is only a fallback.
/// </summary>
internal class FFmpegUnsafeImageConvertor : IDisposable {
   private bool _disposed = false;

   private readonly Int32Size _srcSize;
   private readonly Int32Size _dstSize;
   private readonly McPixelFormats _srcPixelFormat;
   private readonly McPixelFormats _dstPixelFormat;

   /// <summary>
   /// Filled by CreateColorConvertor and set back to zero after it is freed.
   /// </summary>
   private IntPtr _swsContext = IntPtr.Zero;

   /// <summary>
   /// Runs only when Dispose was not called. Exceptions are logged rather than rethrown, because an
   /// exception escaping a finalizer ends the process.
   /// </summary>
   ~FFmpegUnsafeImageConvertor() {
      try {
         Dispose(false);
      }
      catch(Exception exception) {
         ErrorLogger.LogException(exception, "~FFmpegUnsafeImageConvertor");
      }
   }

   public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
   }

   /// <summary>
   /// The fields are assigned first because SwsFlagsValue reads them. Pixel formats outside the
   /// five mapped ones throw from ToFFmpegPixelFormat.
   /// </summary>
   public FFmpegUnsafeImageConvertor(Int32Size srcSize, McPixelFormats srcPixelFormat,
                              Int32Size dstSize, McPixelFormats dstPixelFormat,
                              bool accurateRound) {
      _dstPixelFormat = dstPixelFormat;
      _srcPixelFormat = srcPixelFormat;
      _dstSize = dstSize;
      _srcSize = srcSize;

      var swsFlags = SwsFlagsValue(accurateRound);

      NativeColorConvertor.CreateColorConvertor(ref _swsContext,
                                  _srcPixelFormat.ToFFmpegPixelFormat(), _srcSize.Width, _srcSize.Height,
                                  _dstPixelFormat.ToFFmpegPixelFormat(), _dstSize.Width, _dstSize.Height,
                                  swsFlags);
   }

   /// <summary>
   /// FFmpegConvertor calls this to decide whether the context can be reused; all four values must
   /// be equal.
   /// </summary>
   public bool Matches(Int32Size srcSize, McPixelFormats srcPixelFormat,
                           Int32Size dstSize, McPixelFormats dstPixelFormat) {
      return _srcSize.Equals(srcSize) && _dstSize.Equals(dstSize) && _srcPixelFormat.Equals(srcPixelFormat) && _dstPixelFormat.Equals(dstPixelFormat);
   }

   /// <summary>
   /// Every frame reuses this context, so the buffers behind both pointers must match the sizes and
   /// formats given at construction.
   /// </summary>
   public void Convert(IntPtr srcPtrArray, IntPtr dstPtrArray) {
      NativeColorConvertor.Convert(ref _swsContext, srcPtrArray, 0u, dstPtrArray, 0u);
   }

   /// <summary>
   /// Starts from Bilinear when accurateRound is set, otherwise FastBilinear. AccurateRnd is added
   /// only for a pure format change (equal sizes, different formats) whose destination width or
   /// height is not a multiple of 8. Example: 640x482 Yuv12 to Bgr24 gets it because 482 % 8 is 2,
   /// while 640x480 does not; any resize skips this step.
   /// </summary>
   private FFmpeg.SwsFlags SwsFlagsValue(bool accurateRound) {
      var result = accurateRound ? FFmpeg.SwsFlags.Bilinear : FFmpeg.SwsFlags.FastBilinear;
      if(!(_srcSize == _dstSize && _srcPixelFormat != _dstPixelFormat)) {
         return result;
      }
      if(_dstSize.Width%8 != 0 || _dstSize.Height%8 != 0) {
         result |= FFmpeg.SwsFlags.AccurateRnd;
      }
      return result;
   }

   private void CheckDisposed() {
      if(_disposed) {
         throw new ObjectDisposedException("FFmpegUnsafeImageConvertor");
      }
   }

   /// <summary>
   /// Repeat calls return at once. The flag is set before freeing, so the object stays marked
   /// disposed even if the native call throws.
   /// </summary>
   private void Dispose(bool disposing) {
      if(_disposed) {
         return;
      }
      _disposed = true;

      FreeContext();

      GC.SuppressFinalize(this);
   }

   private void FreeContext() {
      NativeColorConvertor.FreeColorConvertor(ref _swsContext);
      _swsContext = IntPtr.Zero;
   }
}

/// <summary>
/// Caches one native convertor and replaces it when the frame shape changes. accurateRound is fixed
/// for this object's lifetime and passed to every convertor it creates.
/// </summary>
public class FFmpegConvertor : IDisposable {
   private readonly bool _accurateRound;
   private FFmpegUnsafeImageConvertor _imageConverter = null;
   private bool _disposed = false;

   public FFmpegConvertor(bool accurateRound = false) {
      _accurateRound = accurateRound;
   }

   /// <summary>
   /// Example: the first 1920x1080 call creates a context. A switch to 1280x720 disposes it and
   /// builds a new one, which later 1280x720 calls reuse.
   /// </summary>
   public void Convert(IntPtr srcPtrArray, Int32Size srcSize, McPixelFormats srcFormat,
                       IntPtr dstPtrArray, Int32Size dstSize, McPixelFormats dstFormat) {
      if(_disposed) {
         throw new ObjectDisposedException("FFmpegConvertor->Convert");
      }
      // The mismatched convertor is disposed before a new one is created, so at most one native
      // context is held.
      if(_imageConverter != null && !_imageConverter.Matches(srcSize, srcFormat, dstSize, dstFormat)) {
         _imageConverter.Dispose();
         _imageConverter = null;
      }
      if(_imageConverter == null) {
         _imageConverter = new FFmpegUnsafeImageConvertor(srcSize, srcFormat, dstSize, dstFormat, _accurateRound);
      }
      _imageConverter.Convert(srcPtrArray, dstPtrArray);
   }

   /// <summary>
   /// Later Convert calls will throw, and the cached native context is released if one was created.
   /// </summary>
   public void Dispose() {
      _disposed = true;

      if(_imageConverter != null) {
         _imageConverter.Dispose();
      }
   }
}

/// <summary>
/// Maps four stream formats to FFmpeg codec ids; any other value falls out of the switch and
/// throws.
/// </summary>
public static class VideoStreamFormatExtensions {
   public static FFmpeg.FFmpegCodecId ToAvCodecId(this VideoStreamFormats videoStreamFormats) {
      switch(videoStreamFormats) {
         case VideoStreamFormats.H264:
            return FFmpeg.FFmpegCodecId.H264;
         case VideoStreamFormats.Mpeg4:
            return FFmpeg.FFmpegCodecId.Mpeg4;
         case VideoStreamFormats.H265:
            return FFmpeg.FFmpegCodecId.Hevc;
         case VideoStreamFormats.MxPeg:
            return FFmpeg.FFmpegCodecId.MxPeg;
      }
      throw new ArgumentOutOfRangeException("videoStreamFormats", videoStreamFormats, null);
   }
}

/// <summary>
/// These two mappings are inverses over the same five pixel formats. A case added to one switch
/// needs its counterpart in the other, or round trips will throw.
/// </summary>
public static class PixelFormatExtensions2 {
   public static FFmpeg.FFmpegPixelFormat ToFFmpegPixelFormat(this McPixelFormats mcPixelFormats) {
      switch(mcPixelFormats) {
         case McPixelFormats.Yuv24:
            return FFmpeg.FFmpegPixelFormat.AvPixFmtYuv444P;
         case McPixelFormats.Yuv12:
            return FFmpeg.FFmpegPixelFormat.AvPixFmtYuv420P;
         case McPixelFormats.Bgr24:
            return FFmpeg.FFmpegPixelFormat.AvPixFmtBgr24;
         case McPixelFormats.Bgr32:
            return FFmpeg.FFmpegPixelFormat.AvPixFmtBgra;
         case McPixelFormats.Gray8:
            return FFmpeg.FFmpegPixelFormat.AvPixFmtGray8;
         default:
            throw new ArgumentOutOfRangeException("mcPixelFormats", mcPixelFormats, null);
      }
   }

   public static McPixelFormats ToMcPixelFormat(this FFmpeg.FFmpegPixelFormat pixelFormat) {
      switch(pixelFormat) {
         case FFmpeg.FFmpegPixelFormat.AvPixFmtYuv444P:
            return McPixelFormats.Yuv24;
         case FFmpeg.FFmpegPixelFormat.AvPixFmtYuv420P:
            return McPixelFormats.Yuv12;
         case FFmpeg.FFmpegPixelFormat.AvPixFmtBgr24:
            return McPixelFormats.Bgr24;
         case FFmpeg.FFmpegPixelFormat.AvPixFmtBgra:
            return McPixelFormats.Bgr32;
         case FFmpeg.FFmpegPixelFormat.AvPixFmtGray8:
            return McPixelFormats.Gray8;
         default:
            throw new ArgumentOutOfRangeException("pixelFormat", pixelFormat, null);
      }
   }
}

public static class ScaleQualityExtensions {
   /// <summary>
   /// Higher quality picks costlier interpolation: High gives Bicubic, Middle gives Bilinear and
   /// Low gives FastBilinear; other values throw.
   /// </summary>
   public static FFmpeg.SwsFlags ToSwsFlags(this IppScaleQuality ippScaleQuality) {
      switch(ippScaleQuality) {
         case IppScaleQuality.High:
            return FFmpeg.SwsFlags.Bicubic;
         case IppScaleQuality.Middle:
            return FFmpeg.SwsFlags.Bilinear;
         case IppScaleQuality.Low:
            return FFmpeg.SwsFlags.FastBilinear;
         default:
            throw new ArgumentOutOfRangeException("ippScaleQuality", ippScaleQuality, null);
      }
   }
}

/// <summary>
/// Абстрактный класс данных кадра видео.
/// </summary>
public abstract class ReadonlyImageData : IDisposable, IReferencedData, IReferencedImage {
   private readonly DateTime _timestamp;
   private readonly Size _videoFrameSize;
   private readonly int _pixelsPerMeterX;
   private readonly int _pixelsPerMeterY;

   /// <summary>
   /// Volatile so a Dispose on one thread is seen by getters running on another.
   /// </summary>
   private volatile bool _disposed = false;

   /// <summary>Абстрактный метод TryGetUnsafeBytes().</summary>
   public abstract IUnsafeBytes TryGetUnsafeBytes();

   public abstract IReferencedData CreateReferencedCopy();

   public DateTime Timestamp {
      get {
         CheckDisposed();
         return _timestamp;
      }
   }

   public Size ImageSize {
      get {
         CheckDisposed();
         return _videoFrameSize;
      }
   }

   public int Width {
      get {
         CheckDisposed();
         return _pixelsPerMeterX;
      }
   }

   public int PixelsPerMeterY {
      get {
         CheckDisposed();
         return _pixelsPerMeterY;
      }
   }

   protected ReadonlyImageData(DateTime timestamp, Size videoFrameSize, int pixelsPerMeterX, int pixelsPerMeterY) {
      _timestamp = timestamp;
      _videoFrameSize = videoFrameSize;
      _pixelsPerMeterX = pixelsPerMeterX;
      _pixelsPerMeterY = pixelsPerMeterY;
   }

   /// <summary>
   /// The base only sets the flag, so overrides must call it for the getters to start throwing.
   /// </summary>
   public virtual void Dispose() {
      _disposed = true;
   }

   /// <summary>
   /// Shared by every property getter; after Dispose each getter throws ObjectDisposedException.
   /// </summary>
   private void CheckDisposed() {
      if(_disposed) {
         throw new ObjectDisposedException("ReadonlyImageData");
      }
   }
}
#endregion
