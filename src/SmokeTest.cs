using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Gardalor;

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

            // The file name comes from the executable name and sits in folderForLog.
            _smokeFilePath = Path.Combine(folderForLog, NormalizedSmokeLogFileName);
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
