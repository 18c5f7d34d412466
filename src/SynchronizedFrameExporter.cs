using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Media converter to Gardalor video
/// </summary>
internal abstract class SynchronizedFrameExporter : ArchiveExportFrameSaver
{
    #region Fields

    /// <summary>
    /// Maximum frames per second
    /// </summary>
    private const double MaxFrameRate = 100.0;

    /// <summary>
    /// Frames per second by default (for use when frames per second is unknown)
    /// </summary>
    private const double DefaultFrameRate = 30.0;

    /// <summary>
    /// "Size limit for part (small archive), Bytes"
    /// </summary>
    private const double PartSizeLimit = 681574400;

    /// <summary>
    /// Minimum free disk space, Bytes
    /// </summary>
    private const double MinFreeSpace = 20971520;

    /// <summary>
    /// Count of video frames for prepare to sound detection
    /// </summary>
    private const int SoundSearchFrameCount = 50;

    /// <summary>
    /// Archive
    /// </summary>
    private Mp4ArchiveExporter writer;

    /// <summary>
    /// Sound is present in export
    /// </summary>
    private bool isSoundReady;

    /// <summary>
    /// Create archive counter
    /// </summary>
    private int partCounter;

    /// <summary>
    /// Archive size
    /// </summary>
    private double partSize;

    /// <summary>
    /// not decoded sound frames 
    /// </summary>
    private int undecodedSoundFrames;

    /// <summary>
    /// Consecutive not decoded video frames
    /// </summary>
    private int undecodedVideoFrames;

    /// <summary>
    /// In condition whene sound less than video.
    /// </summary>
    private bool soundGapDetected;

    /// <summary>
    /// In condition whene video less than sound.
    /// </summary>
    private bool videoGapDetected;

    /// <summary>
    /// Current video timeline
    /// </summary>
    private double videoTimeline;

    /// <summary>
    /// Written video time
    /// </summary>
    private double writtenVideoTime;

    /// <summary>
    /// Written sound time
    /// </summary>
    private double writtenSoundTime;

    /// <summary>
    /// Current sound timeline
    /// </summary>
    private double soundTimeline;

    /// <summary>
    /// Sound detection result (null while searching)
    /// </summary>
    private bool? soundDetected;

    /// <summary>
    /// Sound fragment used for filling gaps
    /// </summary>
    private IAudioBuffer fillSoundFragment;

    /// <summary>
    /// Last sound frame wrapper
    /// </summary>
    private RawFrameWrapper _lastSoundFrame;

    /// <summary>
    /// last video frame
    /// </summary>
    private RawFrameWrapper _lastVideoFrame;

    /// <summary>
    /// Output file name
    /// </summary>
    private readonly string outputFileName;

    /// <summary>
    /// Temporary output folder
    /// </summary>
    private readonly string tempDirectory;

    /// <summary>
    /// Decoder wrapper
    /// </summary>
    private readonly IFrameDecoder syncDecoder;

    /// <summary>
    /// Sound fragment provider
    /// </summary>
    private readonly ISoundFragmentProvider soundFragmentProvider;

    /// <summary>
    /// Export type from export parameters
    /// </summary>
    private readonly ExportType exportType;

    /// <summary>
    /// Video frames buffer for search first sound frame
    /// </summary>
    private readonly IList<FrameRef> _videoFramesBufferForSearchSound;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Synchronized frame exporter
    /// </summary>
    /// <param name="syncDecoder">Синхронный декодер</param>
    /// <param name="soundFrameConverter">Sound fragment provider</param>
    /// <param name="archiveExportParameters">Archive export parameters</param>
    /// <param name="onRepresentVideoFrame">Что осуществить, если кадр видеоизображения производит собственное представление</param>
    /// <param name="exportType">Тип экспортируемого видео</param>
    protected SynchronizedFrameExporter(IFrameDecoder syncDecoder,
                                        ISoundFragmentProvider soundFrameConverter,
                                        ArchiveExportOptions archiveExportParameters,
                                        Action<RawFrameWrapper,
                                        Guid,
                                        int,
                                        bool> onRepresentVideoFrame,
                                        ExportType exportType)
        : base(archiveExportParameters, onRepresentVideoFrame)
    {
        this.syncDecoder = syncDecoder;
        soundFragmentProvider = soundFrameConverter;
        this.exportType = exportType;
        // Set frame rate
        FrameRate = archiveExportParameters.ScaleFactor;

        outputFileName = archiveExportParameters.FileNames.First();

        var outputDirectory = Path.GetDirectoryName(outputFileName);
        // The output path must contain a directory, because the temporary folder is created next
        // to the output file under a new GUID name.
        if (string.IsNullOrWhiteSpace(outputDirectory))
            throw new ArgumentException("Output file names");

        var outputFolderName = Guid.NewGuid().ToString();
        tempDirectory = Path.Combine(outputDirectory, outputFolderName);

        Writer = new Mp4ArchiveExporter(tempDirectory,
                                        this.exportType,
                                        archiveExportParameters.IncludeHeader,
                                        archiveExportParameters.NameFormat);
        _videoFramesBufferForSearchSound = new List<FrameRef>();
    }

    #endregion Constructors

    #region Members

    #region Properties

    /// <summary>
    /// Archive
    /// </summary>
    protected Mp4ArchiveExporter Writer
    {
        get => writer;
        private set => writer = value;
    }

    /// <summary>
    /// Temporary output folder
    /// </summary>
    protected string TempDirectory =>
        tempDirectory;

    /// <summary>
    /// Sound is present in export
    /// </summary>
    protected bool IsSoundReady
    {
        get => isSoundReady;
        private set => isSoundReady = value;
    }

    /// <summary>
    /// Frames per second, by default  = DefaultFrameRate
    /// </summary>
    protected double FrameRate
    {
        get => frameRate;
        set
        {
            frameRate = value;
            // Rates above 100 fps are clamped, so frameDuration is never below 10 ms. For example,
            // 30 fps gives 33.33 ms.
            if (frameRate > MaxFrameRate)
                frameRate = MaxFrameRate;
            frameDuration = 1_000.0 / frameRate;
        }
    }

    /// <summary>
    /// This is first video frame of the part
    /// </summary>
    protected bool isFirstVideoFrame = true;

    /// <summary>
    /// This es first frame
    /// </summary>
    protected bool isFirstSoundFrame = true;

    #endregion Properties

    #region Fields

    /// <summary>
    /// frame duration in milliseconds (for 30fps = 1000ms/30 = 33.3333ms))
    /// </summary>
    private double frameDuration = 1000.0 / DefaultFrameRate;

    /// <summary>
    /// Frame per Second
    /// </summary>
    private double frameRate = DefaultFrameRate;

    /// <summary>
    /// sound duration per frame
    /// </summary>
    private double soundFrameDuration = 40.0;

    /// <summary>
    /// fill sound fragment duration
    /// </summary>
    private double fillFragmentDuration = 40.0;

    private readonly TimeSpan maxGap = TimeSpan.FromSeconds(3);

    #endregion Fields

    #endregion Members

    #region Methods

    /// <summary>
    /// Release resources
    /// </summary>
    /// <param name="disposing"></param>
    protected override void ReleaseResources(bool disposing)
    {
        // If parts were already split, the final part takes the next number. If no split happened,
        // partCounter stays 0 and the original file name is used.
        if (partCounter > 0)
            partCounter += 1;

        // Buffered frames must reach the writer before the last part is closed, or they would be
        // lost.
        FlushSearchBuffer();

        var fileName = GetPartFileName();
        StartNewPart(fileName);

        try
        {
            // The temporary folder is deleted even if it is missing or locked, and failures are
            // ignored so the base release always runs.
            Directory.Delete(tempDirectory, true);
        }
        catch (Exception)
        {
        }

        base.ReleaseResources(disposing);
    }

    #region Abstract methods

    /// <summary>
    /// Export compile video frame
    /// </summary>
    /// <param name="frame"></param>
    /// <returns></returns>
    protected abstract SaveFrameStatus ExportVideoFrameInternal(FrameRef frame);

    /// <summary>
    /// Export compile sound frame
    /// </summary>
    /// <param name="frame"></param>
    /// <returns></returns>
    protected abstract SaveFrameStatus ExportSoundFrameInternal(FrameRef frame);

    /// <summary>
    /// Define output file name
    /// </summary>
    /// <param name="outputFileName"></param>
    protected abstract void StartNewPart(string outputFileName);

    /// <summary>
    /// Duplicate last video frame
    /// </summary>
    protected abstract void DuplicateVideoFrame();

    /// <summary>
    /// Represent current video frame
    /// </summary>
    protected abstract void RepresentVideoFrame();

    #endregion Abstract methods

    #region Abstract methods : Realization

    /// <summary>
    /// Execute frame export to file
    /// </summary>
    /// <param name="frame"></param>
    /// <returns></returns>
    protected sealed override SaveFrameStatus ExportVideoFrame(FrameRef frame)
    {
        // Free space is checked only on every 100th video frame, including the very first, because
        // a drive query per frame would be costly. A drive query that fails or has no root counts
        // as enough space, so export carries on.
        if (videoFramesSaved % 100 == 0 && IsLowDiskSpace(outputFileName, MinFreeSpace)) //вычислять не то свободное место, а нечто "с запасом"
            return SaveFrameStatus.NotEnoughSpace;

        videoFramesSaved = VideoFramesSaved + 1;
        partSize += frame.FrameWrapper.UndecodedRefData.Length;
        if (soundDetected != null)
        {
            FlushSearchBuffer();
            return ExportVideoFrameInternal(frame);
        }

        // Until a sound frame arrives or SoundSearchFrameCount (50) video frames have been
        // buffered, video frames are held as copies. Buffering lets IsSoundReady be known before
        // any video is written, so the writer's HasSound flag is set correctly.
        _videoFramesBufferForSearchSound.Add(frame.GetCopy());

        // After 50 buffered frames with no sound, the export is treated as video-only. The buffer
        // is written out on the next video frame, or when resources are released.
        if (_videoFramesBufferForSearchSound.Count >= SoundSearchFrameCount)
            soundDetected = false;

        return SaveFrameStatus.Success;
    }

    /// <summary>
    /// Export executed sound frame to file
    /// </summary>
    /// <param name="frame"></param>
    /// <returns></returns>
    protected sealed override SaveFrameStatus ExportSoundFrame(FrameRef frame)
    {
        // Any sound frame settles detection as true, even after it had been set to false. The
        // buffered video is written before this sound frame, so buffered pictures come first in
        // the output.
        soundDetected = true;
        FlushSearchBuffer();
        return ExportSoundFrameInternal(frame);
    }

    /// <summary>
    /// Decode sound frame and write it to archive
    /// </summary>
    /// <param name="frame"></param>
    /// <returns></returns>
    protected SaveFrameStatus ProcessSoundFrameInternal(FrameRef frame)
    {
        using (var decodedFrame = syncDecoder.DecodeSoundFrame(frame))
        {
            if (decodedFrame != null)
            {
                undecodedSoundFrames = 0;
                if (isFirstSoundFrame)
                {
                    isFirstSoundFrame = false;
                    InitSoundParameters(decodedFrame);
                }
                else
                    UpdateSoundParameters(decodedFrame);

                if (_lastSoundFrame != null)
                {
                    CheckAndCorrectSoundVideoDiff(frame);

                    writtenSoundTime += soundFrameDuration;
                    Writer.AddAudioFrame(decodedFrame);
                }
                else
                {
                    writtenSoundTime += soundFrameDuration;
                    Writer.AddAudioFrame(decodedFrame);
                }

                partSize += decodedFrame.Data.Length;
                _lastSoundFrame = frame.FrameWrapper;
                return SaveFrameStatus.Success;
            }

            undecodedSoundFrames += 1;

            // The count resets on each decoded sound frame. Only more than 350 failures in a row
            // abort the export; single failures just return Error.
            if (undecodedSoundFrames > 350)
                throw new GardalorException(
                   $"I can not make conversion, becauseI can not proceed more than 350 consecutive sound personnel.");

            return SaveFrameStatus.Error;
        }
    }

    /// <summary>
    /// Synchronize and write video frame
    /// </summary>
    /// <param name="frame"></param>
    /// <returns></returns>
    protected SaveFrameStatus ProcessVideoFrameInternal(FrameRef frame)
    {
        if (_lastVideoFrame != null)
        {
            var video_diff = (frame.FrameWrapper.TimeStamp - _lastVideoFrame.TimeStamp).TotalMilliseconds;

            //Define timeline
            if (video_diff > maxGap.TotalMilliseconds)
            {
                //Смысл алгоритма заключается в том, чтобы насильно собирать звук присутствия в видеопотоке,
                //если звука нет.
                if (soundGapDetected)
                    SynchronizeTimelines();
                else
                    videoGapDetected = true;
                videoTimeline += frameDuration;
            }
            else
            {
                // A normal step clears any pending sound gap. The real timestamp difference is
                // added, so irregular frame spacing is kept.
                soundGapDetected = false;
                videoTimeline += video_diff;
            }

            // Frames are repeated only when the timeline leads the written time by more than one
            // frame. Small jitter is tolerated. For example, at 30 fps, a 100 ms step after 33.3
            // ms of lag repeats frames until the written time catches up.
            if (videoTimeline > writtenVideoTime + frameDuration)
                while (videoTimeline > writtenVideoTime)
                {
                    writtenVideoTime += frameDuration;
                    DuplicateVideoFrame();
                }

            // If sound is ahead of video by more than 3000 ms, video is padded with repeated
            // frames up to the sound time. This keeps long sound-only stretches from drifting out
            // of step.
            if (writtenVideoTime + 3000.0 < writtenSoundTime)
                while (writtenVideoTime < writtenSoundTime)
                {
                    writtenVideoTime += frameDuration;
                    DuplicateVideoFrame();
                }

            writtenVideoTime += frameDuration;
            RepresentVideoFrame();
        }
        else
        {
            writtenVideoTime += frameDuration;
            RepresentVideoFrame();
        }

        _lastVideoFrame = frame.FrameWrapper;
        return SaveFrameStatus.Success;
    }

    /// <summary>
    /// Execute frame decode
    /// </summary>
    /// <param name="frameRef"></param>
    /// <returns></returns>
    protected IDecodedFrame DecodeVideoFrame(FrameRef frameRef)
    {
        var decodedFrame = syncDecoder.DecodeVideoFrame(frameRef, true);
        if (decodedFrame == null)
        {
            undecodedVideoFrames += 1;
            // Consecutive video decode failures are limited the same way. The counter resets on
            // each successful decode, and a failed frame returns null.
            if (undecodedVideoFrames > 350)
                throw new GardalorException(
                       $"I can not make conversion, becauseI can not care for more than 350 contracts of rewarding frames.");
            return null;
        }
        undecodedVideoFrames = 0;
        return decodedFrame;
    }

    /// <summary>
    /// Check and create new archive, if video frames count is maximum
    /// </summary>
    /// <returns>Is new exporter created</returns>
    protected bool TryStartNewPart()
    {
        // partSize counts raw video bytes plus decoded sound bytes. A new part starts once it
        // reaches PartSizeLimit (681574400 bytes, 650 MiB).
        if (partSize < PartSizeLimit)
            return false;

        partCounter += 1;
        partSize = 0;

        var outputFile = GetPartFileName();
        // The finished part is closed under the name for the new counter value. Counter 1 gives
        // "name_1.ext", and the first part keeps the original file name.
        StartNewPart(outputFile);
        isFirstVideoFrame = true;
        isFirstSoundFrame = true;//первый кадр определен

        Writer = new Mp4ArchiveExporter(tempDirectory,
                                        exportType,
                                        exportParameters.IncludeHeader,
                                        exportParameters.NameFormat);
        // Each part starts with its own sound detection, so the next 50 video frames are buffered
        // again.
        soundDetected = null;
        return true;
    }

    /// <summary>
    /// Create new archive
    /// </summary>
    protected void ResetWriter()
    {
        Writer = new Mp4ArchiveExporter(tempDirectory,
                                        exportType,
                                        exportParameters.IncludeHeader,
                                        exportParameters.NameFormat);
        soundDetected = null;
    }

    /// <summary>
    /// Determine disk free space
    /// </summary>
    /// <param name="path"></param>
    /// <param name="minFreeSpace"></param>
    /// <returns></returns>
    private bool IsLowDiskSpace(string path, double minFreeSpace)
    {
        try
        {
            var pathRoot = Path.GetPathRoot(path);
            if (string.IsNullOrWhiteSpace(pathRoot))
                return false;

            var di = new DriveInfo(pathRoot);
            return di.AvailableFreeSpace <= minFreeSpace;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Determine output filenames
    /// </summary>
    /// <returns></returns>
    private string GetPartFileName()
    {
        if (partCounter == 0) //если лимит экспорта в файл не был достигнут, то экспорт производится в исходный файл.
            return outputFileName;

        //Если экспортируемый файл все же достиг лимита, то определеяется новое имя файла.
        var suffix = partCounter > 0
            ? $"_{partCounter}"
            : string.Empty;

        var outputFile = outputFileName;

        var fileNameWithOutExtension =
            Path.GetFileNameWithoutExtension(outputFile);

        var extension =
            Path.GetExtension(outputFile);

        // A root path may have a null directory name, which is why string.Empty is used as the
        // fallback.
        return Path.Combine(Path.GetDirectoryName(outputFile) ?? string.Empty,
            fileNameWithOutExtension + suffix + extension);
    }

    /// <summary>
    /// Set sound parameters
    /// </summary>
    /// <param name="soundFrame"></param>
    private void InitSoundParameters(IAudioBuffer soundFrame)
    {
        // Sound statistics
        soundFrameDuration = soundFrame.GetDurationSeconds() * 1000.0;
        fillSoundFragment = soundFragmentProvider.CreateSilentFragment(soundFrame, soundFrame.GetDurationSeconds());
        fillFragmentDuration = fillSoundFragment.GetDurationSeconds() * 1000.0;
        // A fragment of zero or negative length would make the fill loops never end, so it is
        // replaced with a fixed 120.
        if (fillFragmentDuration <= 0)
            fillFragmentDuration = 120;

        Writer.HasSound = IsSoundReady;

        Writer.SetSoundFormat(soundFrame.BitDepth, soundFrame.Channels, soundFrame.SampleRate);
    }

    /// <summary>
    /// Проверяем на наличие разверстки видиоизображения, относительно разверстки звукового канала.
    /// </summary>
    /// <param name="frame"></param>
    private void CheckAndCorrectSoundVideoDiff(FrameRef frame)
    {
        //Разница во времени (мс) между этим фреймом и предыдущим
        var sound_diff = (frame.FrameWrapper.TimeStamp - _lastSoundFrame.TimeStamp).TotalMilliseconds;
        // This mirrors the video gap logic. A gap longer than 3 s advances the sound timeline by
        // one frame's duration. If video has flagged a gap, both timelines are synchronized;
        // otherwise the sound gap is flagged.
        if (sound_diff > maxGap.TotalMilliseconds)
        {
            if (videoGapDetected)
                SynchronizeTimelines();
            else
                soundGapDetected = true;
            soundTimeline += soundFrameDuration;
        }
        else
        {
            videoGapDetected = false;
            soundTimeline += sound_diff;
        }

        var transmitDelay = 200.0;
        // There is a 200 ms tolerance before silence is inserted. When sound falls behind its own
        // timeline or behind written video by more than this, silent fragments of
        // fillFragmentDuration are added until it catches up.
        if (soundTimeline > writtenSoundTime + transmitDelay)
            while (soundTimeline > writtenSoundTime)
            {
                writtenSoundTime += fillFragmentDuration;
                Writer.AddAudioFrame(fillSoundFragment);
            }

        if (writtenSoundTime + transmitDelay < writtenVideoTime)
            while (writtenSoundTime < writtenVideoTime)
            {
                writtenSoundTime += fillFragmentDuration;
                Writer.AddAudioFrame(fillSoundFragment);
            }
    }

    /// <summary>
    /// Set sound parameters
    /// </summary>
    /// <param name="soundFrame"></param>
    private void UpdateSoundParameters(IAudioBuffer soundFrame)
    {
        // The silent fill fragment is rebuilt only when the frame duration changes by more than
        // 0.01. This avoids recreating it for every sound frame.
        if (Math.Abs(soundFrame.GetDurationSeconds() - soundFrameDuration / 1000.0) > 0.01)
        {
            soundFrameDuration = soundFrame.GetDurationSeconds() * 1000.0;
            fillSoundFragment = soundFragmentProvider.CreateSilentFragment(soundFrame, soundFrame.GetDurationSeconds());
            fillFragmentDuration = fillSoundFragment.GetDurationSeconds() * 1000.0;
            if (fillFragmentDuration <= 0)
                fillFragmentDuration = 120;
        }
    }

    /// <summary>
    /// Заполняет видео фреймы до такого состояния, чтобы они соответствовали звуковым фреймам по времени отображения
    /// </summary>
    private void SynchronizeTimelines()
    {
        while (videoTimeline > writtenVideoTime)
        {
            writtenVideoTime += frameDuration;
            DuplicateVideoFrame();
        }

        // This path uses a 500 ms tolerance, wider than the 200 ms used per frame. Video is always
        // padded up to its timeline and then to the sound time. Silence is added only when the lag
        // exceeds 500 ms.
        if (soundTimeline > writtenSoundTime + 500)
            while (soundTimeline > writtenSoundTime)
            {
                writtenSoundTime += fillFragmentDuration;
                Writer.AddAudioFrame(fillSoundFragment);
            }

        while (writtenVideoTime < writtenSoundTime)
        {
            writtenVideoTime += frameDuration;
            DuplicateVideoFrame();
        }

        // Silence is added to match video only if some sound was already written. A video-only
        // export therefore never gets silent audio.
        if (writtenSoundTime > 0 && writtenSoundTime + 500 < writtenVideoTime)
            while (writtenSoundTime > 0 && writtenSoundTime < writtenVideoTime)
            {
                writtenSoundTime += fillFragmentDuration;
                Writer.AddAudioFrame(fillSoundFragment);
            }
    }

    /// <summary>
    /// Export video frames from buffer
    /// </summary>
    private void FlushSearchBuffer()
    {
        // IsSoundReady is refreshed on every flush, including an empty one. While detection is
        // still null (no sound, fewer than 50 frames), it is false.
        IsSoundReady = soundDetected == true;
        if (!_videoFramesBufferForSearchSound.Any())
            return;

        foreach (var videoFrame in _videoFramesBufferForSearchSound)
        {
            ExportVideoFrameInternal(videoFrame);
            try
            {
                // Buffered entries are copies owned by this buffer, so they are disposed here. A
                // dispose failure is only logged, so the other frames are still exported and the
                // buffer still gets cleared.
                videoFrame.Dispose();
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Error while dispose video frame from export buffer");
            }
        }

        _videoFramesBufferForSearchSound.Clear();
    }

    #endregion Abstract methods : Realization

    #endregion Methods
}
