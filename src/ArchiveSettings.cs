/*
 * Holds recording and archive settings as public fields with no logic of its own. The stop,
 * restart, playback and active flags are volatile, so a write on one thread is seen by reads on
 * another. IsSaveRequested is not volatile.
 */
using System.Windows;
using Gardalor.Config;
    
public class ArchiveSettings
{
    public bool IsRecordingEnabled;
    
    public bool IsArchiveEnabled;

    public bool IsTriggerActive;

    public bool IsLoggingEnabled;
    
    public bool IsAutoStartEnabled;

    public ChannelArchiveModes ArchiveMode;

    public WeekIntervals ArchiveSheduleWeekIntervals;
    
    public bool IsCompressionEnabled;

    public double PreRecordSeconds;

    public double PostRecordSeconds;

    public volatile bool IsStopRequested;

    public bool IsSaveRequested;

    public volatile bool IsRestartRequested;

    public volatile bool IsPlaybackRunning;

    public const int DefaultChannelCount = 1;

    /// <summary>
    /// The three processing switches below start on, while IsFilterEnabled starts off.
    /// </summary>
    public bool IsSilenceDetectionEnabled = true;

    public bool IsDecimationEnabled = true;

    public bool IsHighPassEnabled = true;

    public bool IsFilterEnabled;

    public double SilenceThresholdSeconds = 5;

    public double MaxSilenceSeconds = 10;
	         
    public volatile bool IsActive = true;
            
    public double LowCutoffFrequency;

    /// <summary>
    /// The default is 2500 milliseconds, that is 2.5 seconds.
    /// </summary>
    public double MaxRecordingMilliseconds = 2500;

    public int ReplayCount = 1;

    public bool IsNormalized;  
}
