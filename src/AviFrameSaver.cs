/*
 * Writes archive frames to an AVI file and keeps video and sound aligned on a shared timeline. The
 * first decoded video frame fixes the frame size and opens the video stream. The first decoded
 * sound frame fixes the sound format and the filler clip and opens the sound stream. Each stream
 * tracks a timeline built from frame timestamps and a written length in milliseconds, and a
 * lagging stream is padded with the last bitmap or with filler sound. A gap longer than the retry
 * interval is marked pending, and AlignStreams evens out both streams once the other stream also
 * gaps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Gardalor;
using Gardalor.Avi;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using ArchiveExport = Gardalor.Archiving.ArchiveExport;

internal class AviExportFrameSaver : ArchiveExportFrameSaver
{
    /// <summary>
    /// Bounds enforced by the FrameRate setter; the 30 fps default gives an interval of 1000/30,
    /// about 33.3 ms.
    /// </summary>
    private const double DefaultFrameRate = 30.0;
    private const double MinFrameRate = 1.0;
    private const double MaxFrameRate = 100.0;
    private double _frameRate = DefaultFrameRate;
    /// <summary>
    /// Milliseconds that each written video frame adds to _videoWrittenMs; the FrameRate setter
    /// recomputes it.
    /// </summary>
    private double _videoFrameInterval = 1000.0 / DefaultFrameRate;
    /// <summary>
    /// Size limit in bytes, checked before every frame; 681574400 bytes is 650 MiB.
    /// </summary>
    private const uint MaxFileSize = 681574400;
    private readonly IFrameDecoder _frameDecoder = ApplicationHost.PluginManager.GetService<IFrameFactory>().CreateFrameBuffer(false);
    private readonly ISoundFragmentProvider _soundFragmentProvider = ApplicationHost.PluginManager.GetService<IFrameFactory>().CreateEncoderFactory();
    private AviVideoFormat _aviVideoFormat;
    private AviVideoCodecSettings _videoCodecSettings;
    /// <summary>
    /// Durations in milliseconds of the current sound frame and of the filler clip, replaced when
    /// the first sound frame is decoded.
    /// </summary>
    private double _soundFrameDuration = 40;
    private double _fillerSoundDuration = 40;
    private AviVideoStream _aviVideoStream;
    private AviWriter _aviWriter;
    private bool _isFirstVideoFrame = true;
    private bool _isFirstSoundFrame = true;
    /// <summary>
    /// The timeline fields add up source time taken from frame timestamps, and the written fields
    /// count time already sent to the file; the difference between them decides how much padding to
    /// write.
    /// </summary>
    private double _videoTimelineMs;
    /// <summary>
    /// Each flag is set when its own stream gaps while the other has no gap pending, and a
    /// regular-interval frame from the other stream clears it.
    /// </summary>
    private bool _soundGapPending;
    private bool _videoGapPending;
    private AviSoundFormat _aviSoundFormat;
    private AviSoundCodecSettings _soundCodecSettings;
    private double _soundTimelineMs;
    private AviSoundStream _aviSoundStream;
    private IAudioBuffer _fillerSound;
    /// <summary>
    /// Counter added to the base file name for each rollover part.
    /// </summary>
    private int _filePartNumber;
    private RawFrameWrapper _lastSoundFrame;
    private RawFrameWrapper _lastVideoFrame;
    /// <summary>
    /// Counts consecutive decode failures per stream; a success resets it, and more than 350 in a
    /// row throws.
    /// </summary>
    private int _videoDecodeFailures;
    private int _soundDecodeFailures;
    private double _soundWrittenMs;
    /// <summary>
    /// Holds the last written frame so that gaps can be padded by repeating it; disposed when
    /// replaced and on release.
    /// </summary>
    private Bitmap _lastBitmap;
    private double _videoWrittenMs;

    public AviExportFrameSaver(Dictionary<Guid, string> channelToName, ArchiveExportParameters archiveExportParameters, Action<RawFrameWrapper, Guid, int> onRepresentVideoFrame)
      : base(channelToName, archiveExportParameters, onRepresentVideoFrame)
    {
        // The setter clamps the rate, e.g. 0.5 becomes 1 and 250 becomes 100.
        FrameRate = archiveExportParameters.FrameRate;
        // Only the file is opened here; streams are added when the first video and sound frames
        // arrive, because their formats come from decoded data.
        CreateWriter(archiveExportParameters);
    }

    private double FrameRate
    {
        get
        {
            return _frameRate;
        }
        set
        {
            _frameRate = Math.Max(value, MinFrameRate);
            if (_frameRate > MaxFrameRate)
                _frameRate = MaxFrameRate;
            _videoFrameInterval = 1000.0 / _frameRate;
        }
    }

    protected override ArchiveExport.SaveFrameStatus ExportVideoFrame(FrameRef frame)
    {
        using (IDecodedFrame2 rawFrameDecoded = _frameDecoder.DecodeVideoFrame(frame, true))
        {
            if (rawFrameDecoded == null)
            {
                ++_videoDecodeFailures;
                // A single failure returns Error and skips the frame; more than 350 undecodable
                // frames in a row abort the export.
                if (_videoDecodeFailures > 350)
                    throw new GardalorException("Íå ìîãó ïðîèçâåñòè êîíâåðòàöèþ, ò.ê. íå ìîãó ïðîäåêîäèðîâàòü áîëåå 350 ïîäðÿä èäóùèõ êàäðîâ.");
                return ArchiveExport.SaveFrameStatus.Error;
            }
            _videoDecodeFailures = 0;
            Bitmap processedImage = rawFrameDecoded.ToBitmap();
            if (processedImage == null)
                return ArchiveExport.SaveFrameStatus.Error;

            // Rotation follows only the first configured channel; a rotation error is logged and
            // the frame is still written.
            RotationModes rotationMode = _exportParameters.Channels.First().RotationMode;
            if (rotationMode != RotationModes._Off)
            {
                try
                {
                    switch (rotationMode)
                    {
                        case RotationModes._180:
                            processedImage.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case RotationModes._90:
                            processedImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                        case RotationModes._270:
                            processedImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                    }   
                }
                catch (Exception e)
                {
                    LogHost.LogException(e, "");
                }
            }
            
            // The first frame's size after rotation sets the stream dimensions and the codec
            // settings that StartNextFile reuses for later parts.
            if (_isFirstVideoFrame)
            {
                _isFirstVideoFrame = false;
                _aviVideoFormat = new AviVideoFormat()
                {
                    frameWidth = processedImage.Width,
                    frameHeight = processedImage.Height,
                    frameBitCount = 24
                };
                _videoCodecSettings = new AviVideoCodecSettings(_exportParameters.AviVideoCodecBase, _aviVideoFormat, FrameRate);
                _aviVideoStream = _aviWriter.AddVideoStream(_videoCodecSettings.Codec, _videoCodecSettings.CodecOptions, _videoCodecSettings.Format);
            }
            // A later frame of another size is scaled onto a 24-bit bitmap of the stream's size,
            // so a change in resolution does not break the stream.
            if ((processedImage.Width != _aviVideoFormat.frameWidth || _aviVideoFormat.frameHeight != processedImage.Height))
            {
                Bitmap newImage = new Bitmap(_aviVideoFormat.frameWidth, _aviVideoFormat.frameHeight, PixelFormat.Format24bppRgb);
                using (Graphics gr = Graphics.FromImage(newImage))
                    gr.DrawImage(processedImage, 0,0, newImage.Width, newImage.Height);
                processedImage.Dispose();
                processedImage = newImage;
            }

            //Рисуем текст с именем камеры и временем кадра
            using (Graphics gr = Graphics.FromImage(processedImage))
            {
                try
                {
                    // The caption is the channel name plus the local timestamp; an unknown channel
                    // id throws, and the exception is logged so the frame is still written without
                    // text.
                    string timeText = $" {channelNames[frame.SrcId]}, {frame.FrameWrapper.TimeStamp.ToLocalTime():dd.MM.yyyy HH:mm:ss.fff}";

                    // The background width allows 7.5 px per character plus 4, e.g. a 40-character
                    // caption gives 40*15/2+4 = 304 px, and it is 18 px tall.
                    gr.FillRectangle(Brushes.Black, 0, 0, (timeText.Length * 15 / 2 + 4), 18);
                    gr.DrawString(timeText, new Font("Lucida Console", 12, GraphicsUnit.Pixel), Brushes.White, 0, 4);
                }
                catch (Exception e)
                {
                    LogHost.LogException(e, ""); //возможно к сожалению даже в релизе нужно, в случае неполучения имени если вдруг таковое отсутствует
                }
            }

            if (_lastVideoFrame != null)
            {
                // A gap longer than the retry interval moves the timeline by only one frame
                // interval, not by the real gap, and AlignStreams runs only if sound already has a
                // gap pending.
                double delayMs = (frame.FrameWrapper.TimeStamp - _lastVideoFrame.TimeStamp).TotalMilliseconds;
                if (delayMs > AppHelpers.RetryInterval.TotalMilliseconds)
                {
                    if (_soundGapPending)
                    {
                        AlignStreams();
                    }
                    else
                        _videoGapPending = true;
                    _videoTimelineMs += _videoFrameInterval;
                }
                else
                {
                    _soundGapPending = false;
                    _videoTimelineMs += delayMs;
                }

                // Padding starts only when the timeline leads by more than one interval. It then
                // repeats the previous bitmap until written time catches up, e.g. at 40 ms a
                // timeline of 200 with 120 written adds two copies and reaches 200.
                if (_videoTimelineMs > _videoWrittenMs + _videoFrameInterval)
                {
                    while (_videoTimelineMs > _videoWrittenMs)
                    {
                        _videoWrittenMs += _videoFrameInterval;
                        _aviVideoStream.AddFrame(_lastBitmap);
                    }
                }
                // When video is more than 3 s behind written sound, the previous bitmap is
                // repeated until video reaches the sound length.
                if (_videoWrittenMs + 3000 < _soundWrittenMs)
                {
                    while (_videoWrittenMs < _soundWrittenMs)
                    {
                        _videoWrittenMs += _videoFrameInterval;
                        _aviVideoStream.AddFrame(_lastBitmap);
                    }
                }
                // The current frame always adds one interval of its own.
                _videoWrittenMs += _videoFrameInterval;

                _aviVideoStream.AddFrame(processedImage);
            }
            else
            {
                // The very first frame has no previous timestamp, so it is written without any
                // timing checks.
                _videoWrittenMs += _videoFrameInterval;
                _aviVideoStream.AddFrame(processedImage);
            }
            // Only frames that are actually written count toward VideoFramesSaved.
            videoFrameCount = VideoFramesSaved + 1;
            _lastVideoFrame = frame.FrameWrapper;
            // The old bitmap is disposed only after the padding above has finished using it.
            _lastBitmap?.Dispose();
            _lastBitmap = processedImage;
            return ArchiveExport.SaveFrameStatus.Success;
        }
    }

    protected override ArchiveExport.SaveFrameStatus ExportSoundFrame(FrameRef frame)
    {
        using (IAudioBuffer soundFrame = _frameDecoder.DecodeSoundFrame(frame))
        {
            if (soundFrame != null)
            {
                _soundDecodeFailures = 0;
                // The first decoded sound frame defines the stream format; later frames only
                // refresh the durations.
                if (_isFirstSoundFrame)
                {
                    _isFirstSoundFrame = false;
                    InitializeSoundStream(soundFrame);
                }
                else
                {
                    UpdateSoundFrameDuration(soundFrame);
                }
                // The gap checks need a previous sound timestamp, so the first written frame skips
                // them.
                if (_lastSoundFrame != null)
                {
                    CheckAndCorrectSoundVideoDiff(frame);
                    _soundWrittenMs += _soundFrameDuration;
                    _aviSoundStream.AddFrame(soundFrame);
                }
                else
                {
                    _soundWrittenMs += _soundFrameDuration;
                    _aviSoundStream.AddFrame(soundFrame);
                }

                _lastSoundFrame = frame.FrameWrapper;
                return ArchiveExport.SaveFrameStatus.Success;
            }
            ++_soundDecodeFailures;
            if (_soundDecodeFailures > 350)
                throw new GardalorException("Íå ìîãó ïðîèçâåñòè êîíâåðòàöèþ, ò.ê. íå ìîãó ïðîäåêîäèðîâàòü áîëåå 350 ïîäðÿä èäóùèõ çâóêîâûõ êàäðîâ.");
            return ArchiveExport.SaveFrameStatus.Error;
        }
    }

    /// <summary>
    /// Mirrors the video timing logic: a long gap moves the sound timeline by one frame duration
    /// and marks a gap pending, or aligns both streams when video already has a gap pending.
    /// </summary>
    private void CheckAndCorrectSoundVideoDiff(FrameRef frame)
    {
        double delayMs = (frame.FrameWrapper.TimeStamp - _lastSoundFrame.TimeStamp).TotalMilliseconds;
        if (delayMs > AppHelpers.RetryInterval.TotalMilliseconds)
        {
            if (_videoGapPending)
            {
                AlignStreams();
            }
            else
                _soundGapPending = true;

            _soundTimelineMs += _soundFrameDuration;
        }
        else
        {
            _videoGapPending = false;
            _soundTimelineMs += delayMs;
        }

        // Sound gets filler only after falling 1.5 s behind its own timeline, or more than 3 s
        // behind written video. E.g. with a timeline of 2000, 400 written and a 40 ms filler, 40
        // clips bring it to 2000.
        if (_soundTimelineMs > _soundWrittenMs + 1500)
        {
            while (_soundTimelineMs > _soundWrittenMs)
            {
                _soundWrittenMs += _fillerSoundDuration;
                _aviSoundStream.AddFrame(_fillerSound);
            }
        }
        if (_soundWrittenMs + 3000 < _videoWrittenMs)
        {
            while (_soundWrittenMs < _videoWrittenMs)
            {
                _soundWrittenMs += _fillerSoundDuration;
                _aviSoundStream.AddFrame(_fillerSound);
            }
        }
    }

    /// <summary>
    /// The filler is the decoded frame resampled to its own duration; a non-positive filler length
    /// falls back to 120 ms so that the padding loops always advance.
    /// </summary>
    private void InitializeSoundStream(IAudioBuffer soundFrame)
    {
        //##################################################  первичная инициализация
        _soundFrameDuration = soundFrame.GetDurationSeconds() * 1000.0;
        _fillerSound = _soundFragmentProvider.ResampleSound(soundFrame, soundFrame.GetDurationSeconds());
        _fillerSoundDuration = _fillerSound.GetDurationSeconds() * 1000.0;
        if (_fillerSoundDuration <= 0)
            _fillerSoundDuration = 120;

        // Sample rate, channel count and bits per sample go to the matching format members.
        _aviSoundFormat.samplesRate = soundFrame.SampleRate;
        _aviSoundFormat.channels = soundFrame.Channels;
        _aviSoundFormat.bitsPerSample = soundFrame.BitsPerSample;

        _soundCodecSettings = new AviSoundCodecSettings(_exportParameters.AviSoundCodecBase, _aviSoundFormat);
        _aviSoundStream = _aviWriter.AddSoundStream(_soundCodecSettings.Codec, _soundCodecSettings.Format);
    }

    private void UpdateSoundFrameDuration(IAudioBuffer soundFrame)
    {
        // The filler is rebuilt only when a frame's length differs by more than 10 ms from the
        // current length, e.g. a change from 40 ms to 60 ms.
        if (Math.Abs(soundFrame.GetDurationSeconds() - _soundFrameDuration / 1000.0) > 0.01)
        {
            _soundFrameDuration = soundFrame.GetDurationSeconds() * 1000.0;
            _fillerSound = _soundFragmentProvider.ResampleSound(soundFrame, soundFrame.GetDurationSeconds());
            _fillerSoundDuration = _fillerSound.GetDurationSeconds() * 1000.0;
            if (_fillerSoundDuration <= 0)
                _fillerSoundDuration = 120;
        }
    }

    protected override void BeforeSaveFrame()
    {
        // The check runs before each frame, so a part is closed at the next frame after it passes
        // the limit.
        if (_aviWriter != null && _aviWriter.GetCurrentSize() > MaxFileSize)
            StartNextFile();
    }

    protected override void ReleaseResources(bool disposing)
    {
        // The base call clears the progress callback; then the decoder and the sound provider are
        // disposed, the writer is closed and the last bitmap is freed.
        base.ReleaseResources(disposing);
        _soundFragmentProvider.Dispose();
        _frameDecoder.Dispose();
        CloseWriter();
        _lastBitmap?.Dispose();
    }

    private void CloseWriter()
    {
        if (_aviWriter != null)
        {
            // Close errors are logged and swallowed so that disposal and rollover go on; the
            // writer is cleared either way.
            try
            {
                _aviWriter.Close();
            }
            catch (Exception e)
            {
                LogHost.LogException(e, "dgfukdfbd,fldlfd");
            }
            _aviWriter = null;
        }
    }

    private void StartNextFile()
    {
        CloseWriter();

        _filePartNumber++;
        string filenameFirst = _exportParameters.FileNames.First();
        // Part names drop the last four characters of the first file name and add _N.avi, e.g.
        // export.avi becomes export_1.avi, then export_2.avi.
        _aviWriter = new AviWriter(filenameFirst.Substring(0, filenameFirst.Length - 4) + $"_{_filePartNumber}.avi");

        // Streams are added again with the stored settings, so every part has the same formats; a
        // stream that was never opened is skipped.
        if (_videoCodecSettings != null)
            _aviVideoStream = _aviWriter.AddVideoStream(_videoCodecSettings.Codec, _videoCodecSettings.CodecOptions, _videoCodecSettings.Format);
        if (_soundCodecSettings != null)
            _aviSoundStream = _aviWriter.AddSoundStream(_soundCodecSettings.Codec, _soundCodecSettings.Format);
    }

    /// <summary>
    /// Brings both streams to a common length after both have gapped. Video is padded to its
    /// timeline, and sound to its timeline when more than 500 ms behind. Video is then padded up to
    /// sound, and sound up to video when more than 500 ms behind.
    /// </summary>
    private void AlignStreams()
    {
        while (_videoTimelineMs > _videoWrittenMs)
        {
            _videoWrittenMs += _videoFrameInterval;
            _aviVideoStream.AddFrame(_lastBitmap);
        }

        if (_soundTimelineMs > _soundWrittenMs + 500)
        {
            while (_soundTimelineMs > _soundWrittenMs)
            {
                _soundWrittenMs += _fillerSoundDuration;
                _aviSoundStream.AddFrame(_fillerSound);
            }
        }
        while (_videoWrittenMs < _soundWrittenMs)
        {
            _videoWrittenMs += _videoFrameInterval;
            _aviVideoStream.AddFrame(_lastBitmap);
        }
        // The positive check keeps a file without sound from getting filler, since _soundWrittenMs
        // grows only after the first sound frame has created _fillerSound.
        if (_soundWrittenMs > 0d && _soundWrittenMs + 500 < _videoWrittenMs)
        {
            while (_soundWrittenMs > 0 && _soundWrittenMs < _videoWrittenMs)
            {
                _soundWrittenMs += _fillerSoundDuration;
                _aviSoundStream.AddFrame(_fillerSound);
            }
        }
    }

    private void CreateWriter(ArchiveExportParameters parameters)
    {
        try
        {
            // Out-of-memory is rethrown unchanged; any other failure to open the file is logged
            // and wrapped in AviWriterCreationException.
            _aviWriter = new AviWriter(parameters.FileNames.First());
        }
        catch (OutOfMemoryException)
        {
            throw;
        }
        catch (Exception e)
        {
            LogHost.LogException(e, "Error creating avi file writer");
            throw new AviWriterCreationException("Error creating avi file writer", e);
        }
    }
}

/// <summary>
/// Reports that the AVI output file could not be opened, with the original exception kept as the
/// inner exception.
/// </summary>
internal class AviWriterCreationException : GardalorException
{
    public AviWriterCreationException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
}
