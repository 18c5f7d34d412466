/*
 * Builds an AVI from archive frames. Each decoded video frame either goes to the fish-eye exporter
 * or is scaled to the stream size fixed by the first frame, rotated, stamped with the channel name
 * and local time, and JPEG-encoded into _decodedBitmapData. After each frame those bytes are
 * copied into _encodedVideoData: DuplicateVideoFrame writes the copy again, and
 * RepresentVideoFrame writes the latest bytes. StartNewPart moves the writer's temporary output to
 * the result file name, or defers the write when the old result can't be deleted. Sound frames go
 * straight to the base processing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.RealTimeFrameProviding;
using RotationModes = Gardalor.Config.RotationModes;

internal class AviArchiveExporter : SynchronizedFrameExporter
{
    /// <summary>
    /// Copy of the last exported frame's bytes, replayed by DuplicateVideoFrame; reallocated only
    /// when the byte length changes.
    /// </summary>
    private byte[] _encodedVideoData;
    private byte[] _decodedBitmapData;
    /// <summary>
    /// Stream size taken from the first written frame; every later non-fish-eye frame is scaled to
    /// it.
    /// </summary>
    private int _streamWidth;
    private int _streamHeight;
    private readonly FishEyeExporter _archiveExportAviFishEye;
    private readonly LocalTimeConverter _localTimeConverter;


    public AviArchiveExporter(IFrameDecoder syncDecoder, ISoundFragmentProvider soundFrameConverter, ArchiveExportOptions archiveExportParameters, Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame)
        : base(syncDecoder, soundFrameConverter, archiveExportParameters, onRepresentVideoFrame, ExportType.Avi)
    {
        // The fish-eye exporter gets the base Writer, so its frames land in the same output.
        _archiveExportAviFishEye = new FishEyeExporter(archiveExportParameters.Entries, Writer);
        _localTimeConverter = new LocalTimeConverter();
    }

    protected override SaveFrameStatus ExportVideoFrameInternal(FrameRef frame)
    {
        using (var decodedFrame = DecodeVideoFrame(frame))
        {
            // A failed decode returns Error before any part switch or buffer update.
            if (decodedFrame == null)
            {
                return SaveFrameStatus.Error;
            }

            TryStartNewPart();

            // Fish-eye channels skip scaling, rotation and overlay; the SaveFishEyeFrame callback
            // fills _decodedBitmapData instead.
            if (_archiveExportAviFishEye.HasEnabledTransformer(frame.SrcId))
            {
                _archiveExportAviFishEye.ExportFishEye(decodedFrame, _isFirstWrittedFrame, FrameRate,
                    SaveFishEyeFrame);
            }
            else
            {

                var resultBitmap = decodedFrame.GetBitmap();

                if (resultBitmap == null)
                {
                    return SaveFrameStatus.Error;
                }

                var bitmapFromSrcId = channelsById[frame.SrcId];

                // One converter serves all channels, so its time zone is reset per frame before
                // converting.
                _localTimeConverter.TimeZone = bitmapFromSrcId.TimeZone;
                var frameWithTimeZone = _localTimeConverter.ConvertFromUtc(frame.FrameWrapper.TimeStamp);

                // The video stream is opened only once, on the first written frame, using that
                // frame's size and local time; later frames are scaled to that stream size by
                // SetSize.
                if (_isFirstWrittedFrame)
                {
                    _isFirstWrittedFrame = false;
                    _streamWidth = decodedFrame.Width;
                    _streamHeight = decodedFrame.Height;

                    // The audio flag is fixed from IsSoundReady at the moment the stream is
                    // opened.
                    Writer.HasAudio = IsSoundReady;
                    Writer.AddVideoStream(decodedFrame.Width, decodedFrame.Height,
                        FrameRate, FrameFormat.Bmp, CompressionQuality.UltraFast,
                        frameWithTimeZone, bitmapFromSrcId.TimeZone, false);
                }

                resultBitmap = SetSize(resultBitmap, _streamWidth, _streamHeight);
                // The first entry's rotation mode applies to frames of every channel.
                RotateBitmapIfNeed(resultBitmap,
                    exportParameters.Entries.First().RotationMode);
                AddTextOverlay(resultBitmap, bitmapFromSrcId.Name, frameWithTimeZone,
                    _localTimeConverter.TimeZone);

                using (var stream = new MemoryStream())
                {
                    resultBitmap.Save(stream, ImageFormat.Jpeg);
                    _decodedBitmapData = stream.ToArray();
                }

                // SetSize may already have disposed the decoded bitmap and returned a new one;
                // this releases whichever is current.
                resultBitmap.Dispose();
            }

            ProcessVideoFrameInternal(frame);

            // The copy buffer is reused while sizes match: two 50000-byte JPEGs share one array,
            // and a 48000-byte one forces a new one.
            if (_encodedVideoData == null || _encodedVideoData.Length != _decodedBitmapData.Length)
            {
                _encodedVideoData = new byte[_decodedBitmapData.Length];
            }

            _decodedBitmapData.CopyTo(_encodedVideoData, 0);

            return SaveFrameStatus.Success;
        }
    }

    protected override SaveFrameStatus ExportSoundFrameInternal(FrameRef frame)
    {
        return ProcessSoundFrameInternal(frame);
    }

    protected override void StartNewPart(string resultFileName)
    {
        // A null writer or blank output name means there is no temporary file to move.
        var temporaryFileName = Writer?.GetOutputFileName();

        if (string.IsNullOrWhiteSpace(temporaryFileName))
        {
            return;
        }

        try
        {
            // If the previous result can't be removed, the temporary file stays put and
            // IsWriteDeferred marks the move as pending.
            if (!PathUtils.DeleteFile(resultFileName))
            {
                IsWriteDeferred = true;

                return;
            }

            // With no temporary file, its directory is deleted instead of moving anything.
            if (!File.Exists(temporaryFileName))
            {
                Directory.Delete(Path.GetDirectoryName(temporaryFileName));
                return;
            }

            File.Move(temporaryFileName, resultFileName);
            IsWriteDeferred = false;
        }
        catch (Exception e)
        {
            // Any I/O failure in the move is rethrown wrapped in GardalorException.
            throw new GardalorException("Error while maintaining the resulting roller", e);
        }
    }

    protected override void DuplicateVideoFrame()
    {
        Writer.AddVideoFrame(_encodedVideoData, 0, _encodedVideoData.Length);
    }

    protected override void RepresentVideoFrame()
    {
        Writer.AddVideoFrame(_decodedBitmapData, 0, _decodedBitmapData.Length);
    }

    private SaveFrameStatus SaveFishEyeFrame(FrameRef frame)
    {
        var data = frame.FrameWrapper.UndecodedRefData;
        // Allocates a fresh array each call and copies only the Offset-to-Offset+Length slice of
        // the frame's buffer.
        _decodedBitmapData = new byte[data.Length];
        Buffer.BlockCopy(data.Buffer, data.Offset, _decodedBitmapData, 0, data.Length);

        return SaveFrameStatus.Success;
    }

    private static void RotateBitmapIfNeed(Bitmap bitmap, RotationModes rotationMode)
    {
        if (rotationMode != RotationModes.No)
        {
            try
            {
                switch (rotationMode)
                {
                    case RotationModes.Rotate180:
                        bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                        break;
                    case RotationModes.Rotate90Left:
                        // In RotateFlipType, a 90-degree left turn is a 270-degree clockwise
                        // rotation.
                        bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                        break;
                    case RotationModes.Rotate90Right:
                        bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                        break;
                }
            }
            catch (Exception e)
            {
                // On failure the bitmap is left as it was and the frame is still exported.
                _logger.LogException(e, "Error during the bitmap rotation");
            }
        }
    }

    private static Bitmap SetSize(Bitmap bitmap, int width, int height)
    {
        // Draws the image scaled onto a new 24-bit bitmap and disposes the input, so callers must
        // use only the returned bitmap.
        if (bitmap.Width != width || height != bitmap.Height)
        {
            var bmp1 = new Bitmap(width, height, PixelFormat.Format24bppRgb);

            using (var graph = Graphics.FromImage(bmp1))
            {
                graph.DrawImage(bitmap, 0, 0, bmp1.Width, bmp1.Height);
            }

            bitmap.Dispose();

            return bmp1;
        }

        return bitmap;
    }

    private static void AddTextOverlay(Bitmap bitmap, string name, DateTime localTime, TimeZoneInfo timeZone)
    {
        using (var graph = Graphics.FromImage(bitmap))
        {
            try
            {
                var text = " " + name + ", " + localTime.ToString(DateTimeFormats.DateTimeMillisFormat) + " " + TimeZoneExtensions.ToLocalString(timeZone);

                // Band height is 3% of the image height, at least 16; for 1920x1080 and 40
                // characters: height 32, font min(26, 73.8) = 26, width min(1920, 40*16.9+4) =
                // 680.
                var height = (int)Math.Max(16, bitmap.Height * 0.03);
                var fontSize = (int)Math.Min(height - 6, bitmap.Width / (text.Length * 0.65));
                var maxWidth = (int)Math.Min(bitmap.Width, (text.Length * (fontSize * 0.65)) + 4);

                graph.FillRectangle(Brushes.Black, 0, 0, maxWidth, height);
                // White text is drawn 4 pixels down, inside the black band at the top-left corner.
                graph.DrawString(text, new Font("Lucida Console", fontSize, GraphicsUnit.Pixel),
                    Brushes.White, 0, 4);
            }
            catch (Exception e)
            {
                // If the overlay fails, the error is logged and the frame is kept without the
                // text.
                _logger.LogException(e, "Error during the bitmap text overlay.");
            }
        }
    }

    /// <summary>
    /// Shared by the static rotation and overlay helpers to log the exceptions they catch.
    /// </summary>
    private static readonly IMcLogger _logger = LogHost.GetLogger2("ArchiveExportMp4");
}
