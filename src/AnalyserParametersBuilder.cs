/*
 * Turns one channel's configuration plus a few server-wide flags into a new ArchiveSettings object
 * for that channel. CreateParams combines the channel flags, clamps the record and threshold times
 * into fixed ranges, and then passes the half-built settings to
 * CreateAnalyserDetermineAnalyzeTemp, which sets UseOnlyKeyFrames and MaxSilenceSeconds. That
 * helper reads values CreateParams has already set, so it must run last.
 */
using System;

using Gardalor.Config;

internal class AnalyserParametersBuilder
{
    public ArchiveSettings CreateParams(
        SecChannel chDef,
        IEventArchiveWriter archiveWriter,
        bool isReserved,
        bool isVideoAnalyticsServer,
        bool hasServerAnalysts,
        bool useFullDecodingForAnalysts,
        TimeSpan analystsWantMaxTimeBetweenFrames)
    {
        // Decimation is on only when the channel's motion detector is enabled and camera-side MD
        // is not; silence detection copies that value just below.
        var parameters = new ArchiveSettings()
        {
            ReplayCount = 1,
            IsAutoStartEnabled = chDef.IsCamMDEnabled,
            IsDecimationEnabled = chDef.IsMotionDetectorEnabled && !chDef.IsCamMDEnabled,
        };
        parameters.IsSilenceDetectionEnabled = parameters.IsDecimationEnabled;
        parameters.IsRecordingEnabled = hasServerAnalysts && useFullDecodingForAnalysts;
        // Archiving and the trigger both need a non-null archive writer, and both are off on a
        // video analytics server whatever the channel flags say.
        parameters.IsArchiveEnabled = chDef.ArchiveEnabled && archiveWriter != null && !isVideoAnalyticsServer;
        parameters.IsTriggerActive = chDef.IsSoundRecOn && archiveWriter != null && !isVideoAnalyticsServer;
        parameters.IsLoggingEnabled = !isReserved && chDef.IsInteractiveSearchEnabled && !chDef.IsCamMDEnabled;
        parameters.IsHighPassEnabled = !isVideoAnalyticsServer;

        parameters.ArchiveMode = chDef.ArchiveMode;
        if (chDef.ArchiveSheduleWeekIntervals != null)
        {
            parameters.ArchiveSheduleWeekIntervals = ObjectCloner.DeepClone<WeekIntervals>(chDef.ArchiveSheduleWeekIntervals);
        }

        // Pre- and post-record times are raised to at least 1 second; a configured 0 becomes 1,
        // and larger values pass unchanged.
        parameters.PostRecordSeconds = chDef.ArcPostMDRecTime;
        if (parameters.PostRecordSeconds < 1)
        {
            parameters.PostRecordSeconds = 1;
        }

        parameters.PreRecordSeconds = chDef.ArcPreMDRecTime;
        if (parameters.PreRecordSeconds < 1)
        {
            parameters.PreRecordSeconds = 1;
        }

        parameters.IsStopRequested = chDef.ArcRecTempEnabled;
        // ArcRecTemp is clamped into 1..200 for SilenceThresholdSeconds, so 0 gives 1 and 250
        // gives 200.
        if (chDef.ArcRecTemp < 1)
        {
            parameters.SilenceThresholdSeconds = 1;
        }
        else if (chDef.ArcRecTemp > 200)
        {
            parameters.SilenceThresholdSeconds = 200;
        }
        else
        {
            parameters.SilenceThresholdSeconds = chDef.ArcRecTemp;
        }

        // True only when stream changing is allowed, alternative streams are in use and the
        // archive stream is not Main.
        parameters.IsNormalized = chDef.AllowChangeArchiveStream && chDef.UseAlternativeStreams && chDef.ArchiveStreamType != StreamTypes.Main;

        parameters.IsPlaybackRunning = chDef.IsUseOprimizedAnalyzeTemp && !hasServerAnalysts;
        parameters.IsSoundDetectionEnabled = chDef.SoundDetectorEnable && chDef.IsSoundOn;
        parameters.LowCutoffFrequency = chDef.SoundDetectorSettings.DetectionLevel;

        if (parameters.IsPlaybackRunning && !chDef.IsCamMDEnabled && chDef.IsMotionDetectorEnabled && hasServerAnalysts)
        {
            parameters.IsPlaybackRunning = false;
        }

        // Must stay after the lines above: it reads the clamped times and IsPlaybackRunning, and
        // it may raise PreRecordSeconds and PostRecordSeconds.
        CreateAnalyserDetermineAnalyzeTemp(chDef, parameters, analystsWantMaxTimeBetweenFrames);

        return parameters;
    }

    private static void CreateAnalyserDetermineAnalyzeTemp(SecChannel chDef, ArchiveSettings parameters, TimeSpan analystsWantMaxTimeBetweenFrames)
    {
        if (parameters.IsPlaybackRunning)
        {
            if (chDef.MdConfigMode == MdConfigModes.Expert)
            {
                parameters.UseOnlyKeyFrames = chDef.UseOnlyIFrame;
            }

            // With key frames only, pre- and post-record are raised to at least 4 seconds, so 1
            // becomes 4 while 6 stays 6.
            if (parameters.UseOnlyKeyFrames)
            {
                if (parameters.PreRecordSeconds < 4)
                {
                    parameters.PreRecordSeconds = 4;
                }

                if (parameters.PostRecordSeconds < 4)
                {
                    parameters.PostRecordSeconds = 4;
                }
            }

            parameters.MaxSilenceSeconds = 5;
        }
        else
        {
            parameters.UseOnlyKeyFrames = false;
            if (chDef.IsUseAnalyzeTemp)
            {
                parameters.MaxSilenceSeconds = chDef.AnalyzeTemp;
            }
            else
            {
                // Uses SilenceThresholdSeconds capped at 10, or 10 outright when ArcRecTempEnabled
                // is off: threshold 25 gives 10, and threshold 6 gives 6 when enabled but 10 when
                // disabled.
                parameters.MaxSilenceSeconds = parameters.SilenceThresholdSeconds;
                if (parameters.MaxSilenceSeconds > 10 || !chDef.ArcRecTempEnabled)
                {
                    parameters.MaxSilenceSeconds = 10;
                }
            }
        }

        bool hasAnyAnalyst = chDef.IsAttachedAnyAnalyst();
        // Halved when the guard is enabled and no analyst is attached, so 10 becomes 5.
        if (EnvironmentHelper.IsGuardEnabled() && !hasAnyAnalyst)
        {
            parameters.MaxSilenceSeconds /= 2;
        }

        // TimeSpan.MaxValue means no analyst asked for a frame interval. Otherwise the interval is
        // turned into frames per second and used as a lower bound: 200 ms gives 5.0, which lifts a
        // value of 3 to 5.
        if (analystsWantMaxTimeBetweenFrames != TimeSpan.MaxValue)
        {
            var fpsAnalystWantMax = 1000.0 / analystsWantMaxTimeBetweenFrames.TotalMilliseconds;
            if (fpsAnalystWantMax > parameters.MaxSilenceSeconds)
            {
                parameters.MaxSilenceSeconds = fpsAnalystWantMax;
            }

            parameters.IsSaveRequested = true;
        }

        // This final clamp into 1..200 covers every branch above, including a halved value that
        // drops below 1.
        if (parameters.MaxSilenceSeconds < 1)
        {
            parameters.MaxSilenceSeconds = 1;
        }
        else if (parameters.MaxSilenceSeconds > 200)
        {
            parameters.MaxSilenceSeconds = 200;
        }
    }
}
