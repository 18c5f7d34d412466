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

/// <summary>
/// Named one-time marker for the smoke log. Each is written as "code:message", and the code is what
/// tells markers apart when checking for duplicates.
/// </summary>
public class LogMarker {
   private readonly string _code;
   private readonly string _message;

   public string Code {
      get { return _code; }
   }

   public string Message {
      get { return _message; }
   }

   /// <summary>
   /// Private, so the only markers are the static instances below. Code and message must be
   /// non-blank, and the code must be exactly 8 characters.
   /// </summary>
   private LogMarker(string code, string message) {
      if(string.IsNullOrWhiteSpace(code)) {
         throw new ArgumentException("code");
      }
      if(string.IsNullOrWhiteSpace(message)) {
         throw new ArgumentException("message");
      }
      if(code.Length != 8) {
         throw new ArgumentException("code length != 8");
      }
      _code = code;
      _message = message;
   }

   public static LogMarker AppStarted {
      get { return _applicationStarted; }
   }

   private static readonly LogMarker _applicationStarted = new LogMarker("Nz2isoBr", "app started");

   public static LogMarker ApplicationFinished {
      get { return _applicationFinished; }
   }

   private static readonly LogMarker _applicationFinished = new LogMarker("ArGNz36y", "app finished");

   public static class AuthMarkers {
      public static LogMarker AuthorizationEnd {
         get { return _authorizationEnd; }
      }

      private static readonly LogMarker _authorizationEnd = new LogMarker("eHJXPe4K", "authorization end");

      public static LogMarker ConnectedToDemoServer {
         get { return _connectedToDemoServer; }
      }

      private static readonly LogMarker _connectedToDemoServer = new LogMarker("4Kdka2Zp", "connected to demo server");
   }

   public static class PortMarkers {
      public static LogMarker PortOpened {
         get { return _portSuccessfullyOpened; }
      }

      private static readonly LogMarker _portSuccessfullyOpened = new LogMarker("feRPxUMb", "port successfully opened");

      public static LogMarker CommonConfigSent {
         get { return _commonConfigSendedByRequest; }
      }

      private static readonly LogMarker _commonConfigSendedByRequest = new LogMarker("2BfUFCQK", "CommonConfig sended by request");
   }

   public static class Configurator {
      public static LogMarker ConfigNotNull { get; } = new LogMarker("yUVwCRJF", "recived config not null");

      public static LogMarker Connected { get; } = new LogMarker("tafrgkwt", "connected to demo server");
   }

   public static class McmVideo {
      public static LogMarker McmVideoLoaded {
         get { return _videoLoaded; }
      }

      private static readonly LogMarker _videoLoaded = new LogMarker("hdPz9xSq", "mcm video loaded");
   }

   public static class RenderMarkers {
      public static LogMarker FirstFrameRendered {
         get { return _fisrtFrameRendered; }
      }

      private static readonly LogMarker _fisrtFrameRendered = new LogMarker("Vo8a4UvD", "first frame rendered");
   }
}

public static class SmokeTest {
   public const string DashSmokeSuffix = "-smoke";
   public const string SmokeExtension = ".smoke";

   private const int WriteTimeoutMs = 30 * 1000;

   private static bool _initialized = false;
   private static bool _isEnabled = false;
   private static string _smokeFilePath;

   public static readonly string LogFileNameFormat = "Log{0}.smoke";

   private static readonly string NormalizedSmokeLogFileName = string.Format(LogFileNameFormat, AppEnvironment.ExecutableName);

   private static readonly List<int> MarkerHashCodesList = new List<int>();

   private static readonly object LockObject = new object();

   private static IMessageSender _terminator;

   public static bool IsEnabled {
      get { return _isEnabled; }
   }

   /// <summary>
   /// Does nothing until Initialize has enabled smoke logging, so calls made earlier are dropped
   /// and never recorded.
   /// </summary>
   public static void Mark(LogMarker smokeMarker) {
      if(!_isEnabled) {
         return;
      }

      if(smokeMarker == null) {
         throw new ArgumentNullException("marker");
      }

      // Each code is written at most once per run. Duplicates are detected by the hash of the
      // code, so two different codes with equal hashes would also count as duplicates.
      lock(LockObject) {
         if(MarkerHashCodesList.Contains(smokeMarker.Code.GetHashCode())) {
            return;
         }
         MarkerHashCodesList.Add(smokeMarker.Code.GetHashCode());

         // The file write runs inside the lock and can retry for up to 30 s, so other Mark and
         // TerminateIfAllLogged callers wait on it.
         WriteAppErrors(string.Format("{0}:{1}", smokeMarker.Code, smokeMarker.Message));
      }
   }

   /// <summary>
   /// With no markers required the Any check below is false, so this sends the terminate message
   /// whenever smoke logging is enabled.
   /// </summary>
   public static void TryTerminate() {
      TerminateIfAllLogged(new LogMarker[] { });
   }

   /// <summary>
   /// Sends the terminate message only when every given marker has already been marked. A null
   /// element throws on its Code.
   /// </summary>
   public static void TerminateIfAllLogged(params LogMarker[] markers) {
      if(!_isEnabled) {
         return;
      }

      lock(LockObject) {
         if(markers.Any((needsMarker) => !MarkerHashCodesList.Contains(needsMarker.Code.GetHashCode()))) {
            return;
         }
         // Message 0 with an empty text goes to the sender given at Initialize. It can be sent
         // again on every later call once the markers are all present.
         _terminator.SendMessage(0, "");
      }
   }

   /// <summary>
   /// May be called only once per process, even if the first call failed. A second call throws
   /// before any argument check.
   /// </summary>
   internal static void Initialize(string folderForLog, IMessageSender appTerminator) {
      if(_initialized) {
         throw new GardalorException("Повторная инициализация дымовых тестов.");
      }
      if(string.IsNullOrWhiteSpace(folderForLog)) {
         throw new ArgumentException("folderForLog");
      }
      if(appTerminator == null) {
         throw new ArgumentNullException("appTerminator");
      }
      // The flag is set before file setup, so a failed setup cannot be retried. It leaves logging
      // disabled.
      _initialized = true;
      _terminator = appTerminator;
      lock(LockObject) {
         try {
            _isEnabled = true;

            // The file name comes from the executable name and sits next to the executable, not in
            // folderForLog.
            _smokeFilePath = Path.Combine(AppEnvironment.ExecutableDirectory, NormalizedSmokeLogFileName);
            // Any file from a previous run is deleted and an empty one created, so the log holds
            // only this run's markers.
            if(File.Exists(_smokeFilePath)) {
               File.Delete(_smokeFilePath);
            }
            using(var stream = File.Create(_smokeFilePath)) {
               stream.Close();
            }
            if(!File.Exists(_smokeFilePath)) {
               throw new GardalorException("Не удалось создать файл для дымового логирования.");
            }
         }
         catch(Exception e) {
            // Turns logging off so later Mark calls do nothing instead of writing to a file that
            // does not exist.
            _isEnabled = false;
            throw new GardalorException("Ошибка во время инициализации дымового логирования.", e);
         }
      }
   }

   /// <summary>
   /// Keeps retrying the append about once a second until it succeeds or 30 s have passed. A final
   /// failure is logged and never thrown, so a smoke mark cannot crash the caller.
   /// </summary>
   private static void WriteAppErrors(string message) {
      try {
         var writed = false;
         var startTime = DateTime.Now;
         Exception exception = null;
         // Elapsed time is measured with the local clock, so a clock change during the retries can
         // lengthen or shorten the wait.
         while(!writed && GetTimeoutMs(startTime) < WriteTimeoutMs) {
            try {
               using(var stream = new StreamWriter(_smokeFilePath, true)) {
                  stream.WriteLine(message);
                  writed = true;
                  stream.Close();
               }
            }
            catch(Exception issue) {
               exception = issue;
               Thread.Sleep(1000);
            }
         }
         if(!writed) {
            if(exception != null) {
               throw exception;
            } else {
               throw new GardalorException("Unknown error while writing the smoke mark.");
            }
         }
      }
      catch(Exception e) {
         ErrorLogger.LogException(e, "!!!Не удалось записать дымовую марку!!!");
      }
   }

   private static int GetTimeoutMs(DateTime startTime) {
      return (int)(DateTime.Now - startTime).TotalMilliseconds;
   }
}

#region Unsafe FFmpeg images converot

/// <summary>
/// Wraps one native scaling context built for a fixed source and destination size and pixel format.
/// Use Matches to decide whether it can be reused.
/// </summary>
internal class FFmpegUnsafeImageConvertor : IDisposable {
   private bool _disposed = false;

   private readonly Int32Size _srcSize;
   private readonly Int32Size _dstSize;
   private readonly McPixelFormats _srcPixelFormat;
   private readonly McPixelFormats _dstPixelFormat;

   private IntPtr _swsContext = IntPtr.Zero;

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

   public FFmpegUnsafeImageConvertor(Int32Size srcSize, McPixelFormats srcPixelFormat,
                              Int32Size dstSize, McPixelFormats dstPixelFormat,
                              bool accurateRound) {
      _dstPixelFormat = dstPixelFormat;
      _srcPixelFormat = srcPixelFormat;
      _dstSize = dstSize;
      _srcSize = srcSize;

      var swsFlags = SwsFlagsValue(accurateRound);

      // The context is created once here and freed in Dispose or the finalizer.
      NativeColorConvertor.CreateColorConvertor(ref _swsContext,
                                  _srcPixelFormat.ToFFmpegPixelFormat(), _srcSize.Width, _srcSize.Height,
                                  _dstPixelFormat.ToFFmpegPixelFormat(), _dstSize.Width, _dstSize.Height,
                                  swsFlags);
   }

   public bool Matches(Int32Size srcSize, McPixelFormats srcPixelFormat,
                           Int32Size dstSize, McPixelFormats dstPixelFormat) {
      return _srcSize.Equals(srcSize) && _dstSize.Equals(dstSize) && _srcPixelFormat.Equals(srcPixelFormat) && _dstPixelFormat.Equals(dstPixelFormat);
   }

   public void Convert(IntPtr srcPtrArray, IntPtr dstPtrArray) {
      NativeColorConvertor.Convert(ref _swsContext, srcPtrArray, 0u, dstPtrArray, 0u);
   }

   /// <summary>
   /// Bilinear is used when accurateRound is set, otherwise FastBilinear. AccurateRnd is added only
   /// for a pure format change at the same size when a destination side is not a multiple of 8; for
   /// example, 1920x1080 gets no flag and 1920x1082 does.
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
   /// Runs only once, whether it is reached from Dispose or from the finalizer, so the native
   /// context is never freed twice.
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
/// Caches one native converter and rebuilds it only when a size or format changes, so repeated
/// frames of the same shape share one context.
/// </summary>
public class FFmpegConvertor : IDisposable {
   private readonly bool _accurateRound;
   private FFmpegUnsafeImageConvertor _imageConverter = null;
   private bool _disposed = false;

   public FFmpegConvertor(bool accurateRound = false) {
      _accurateRound = accurateRound;
   }

   public void Convert(IntPtr srcPtrArray, Int32Size srcSize, McPixelFormats srcFormat,
                       IntPtr dstPtrArray, Int32Size dstSize, McPixelFormats dstFormat) {
      if(_disposed) {
         throw new ObjectDisposedException("FFmpegConvertor->Convert");
      }
      // A converter whose sizes or formats no longer match is freed before a new one is created,
      // so at most one native context is held at a time.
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
   /// Calling this more than once disposes the cached converter again, which does nothing because
   /// its own dispose runs only once.
   /// </summary>
   public void Dispose() {
      _disposed = true;

      if(_imageConverter != null) {
         _imageConverter.Dispose();
      }
   }
}

public static class VideoStreamFormatExtensions {
   /// <summary>
   /// Only these four formats are supported; any other value throws.
   /// </summary>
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

   /// <summary>
   /// The inverse of ToFFmpegPixelFormat for the same five formats; any other format throws.
   /// </summary>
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
         // Returns the horizontal pixels-per-meter value, not the pixel width of the image.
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
   /// After this call every property throws ObjectDisposedException. The field is volatile so other
   /// threads see the change.
   /// </summary>
   public virtual void Dispose() {
      _disposed = true;
   }

   private void CheckDisposed() {
      if(_disposed) {
         throw new ObjectDisposedException("ReadonlyImageData");
      }
   }
}
#endregion
