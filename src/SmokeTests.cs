/*
 * Writes each smoke marker at most once to a per-executable log file, and calls a message writer
 * once a given set of markers has all been logged. Initialize must succeed first; until then every
 * Mark call returns at once.
 */
using System.Collections.Generic;

/// <summary>
/// Смоук-логирование: создается файл с расширением *.smoke, туда 
/// пишутся все маркеры.
/// </summary>
public static class SmokeTests
{
    public const string DashSuffix = "-smoke";
    public const string Extension = ".smoke";
    public static readonly string LogFileNameFormat = "Log{0}" + Extension;
    /// <summary>
    /// For an executable named App the file is LogApp.smoke, placed in the folder given to
    /// Initialize.
    /// </summary>
    private static readonly string _logFileName = string.Format(LogFileNameFormat, AppEnvironment.ExecutableName);
    private const int WriteTimeoutMs = 30000;
    private static readonly List<int> _markedCodes = new List<int>();
    private static readonly object _syncRoot = new object();
    private static bool _initialized;
    private static bool _isEnabled;
    private static string _logFilePath;
    private static IMessageWriter _appTerminator;

    public static bool IsEnabled {
        get { return _isEnabled; }
    }

    /// <summary>
    /// Quietly ignores markers that came earlier.
    /// </summary>
    public static void Mark(SmokeMarker marker) {
        // The enabled check comes before the null check, so a null marker is ignored while logging
        // is off.
        if (!_isEnabled) return;

        if (marker == null) {
            throw new System.ArgumentNullException("marker");
        }

        lock (_syncRoot) {
            // Markers are remembered by the hash of their code, so a marker whose code hashes like
            // an earlier one is skipped.
            if (_markedCodes.Contains(marker.Code.GetHashCode())) {
                return;
            }

            _markedCodes.Add(marker.Code.GetHashCode());

            // The write happens inside the lock, so a slow retry in WriteMark can hold up other
            // callers for up to 30 seconds.
            WriteMark(marker.Code + ":" + marker.Message);
        }
    }

    public static void Mark() {
        // With no markers Any finds nothing unlogged, so the writer is called whenever logging is
        // enabled.
        Mark(System.Array.Empty<SmokeMarker>());
    }

    public static void Mark(params SmokeMarker[] markers) {
        if (!_isEnabled) return;

        lock (_syncRoot) {
            // Returns unless every listed marker was already logged; for example, with only
            // AppStarted logged, passing AppStarted and AppFinished returns here.
            if (System.Linq.Enumerable.Any<SmokeMarker>(markers, needsMarker => !_markedCodes.Contains(needsMarker.Code.GetHashCode()))) {
                return;
            }
            _appTerminator.WriteMessage(0, "");
        }
    }

    internal static void Initialize(string folderForLog, IMessageWriter appTerminator) {
        // Argument checks run before _initialized is set, so a call that fails validation may be
        // retried, but one that fails while creating the file may not.
        if (_initialized) {
            throw new Gardalor.GardalorException("Repeated initialization of smoke tests.");
        }
        if (string.IsNullOrWhiteSpace(folderForLog)) {
            throw new System.ArgumentException("folderForLog");
        }
        if (appTerminator == null) {
            throw new System.ArgumentNullException("appTerminator");
        }

        _initialized = true;
        _appTerminator = appTerminator;

        lock (_syncRoot) {
            try {
                _isEnabled = true;
                _logFilePath = System.IO.Path.Combine(folderForLog, _logFileName);

                // Any earlier log is deleted and an empty file created; any failure turns logging
                // back off and is rethrown wrapped.
                if (System.IO.File.Exists(_logFilePath)) {
                    System.IO.File.Delete(_logFilePath);
                }

                using (System.IO.FileStream stream = System.IO.File.Create(_logFilePath)) {
                    stream.Close();
                }

                if (!System.IO.File.Exists(_logFilePath)) {
                    throw new Gardalor.GardalorException("Failed to create a file for flue logging.");
                }
            } catch (System.Exception ex) {
                _isEnabled = false;
                throw new Gardalor.GardalorException("Error during the initialization of smoke logging.", ex);
            }
        }
    }

    private static void WriteMark(string line) {
        try {
            var written = false;
            var startTime = System.DateTime.Now;
            System.Exception lastError = null;
            // Retries the append until it succeeds or 30,000 ms pass, sleeping one second after
            // each failure, which allows about thirty attempts.
            while (!written && ElapsedMilliseconds(startTime) < WriteTimeoutMs) {
                try {
                    using (var writer = new System.IO.StreamWriter(_logFilePath, true)) {
                        writer.WriteLine(line);
                        written = true;
                        writer.Close();
                    }
                } catch (System.Exception ex) {
                    lastError = ex;
                    System.Threading.Thread.Sleep(1000);
                }
            }

            if (!written) {
                if (lastError != null) {
                    throw lastError;
                }
                throw new Gardalor.GardalorException("Unknown error while writing the smoke mark.");
            }
        } catch (System.Exception ex) {
            // Every error ends here and is only logged, so a failed write never reaches the caller
            // of Mark.
            LogHost.LogException(ex, "!!! Failed to write a smoke brand !!!");
        }
    }

    private static int ElapsedMilliseconds(System.DateTime since) {
        return (int)(System.DateTime.Now - since).TotalMilliseconds;
    }
}
