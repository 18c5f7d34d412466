/*
 * Gives every channel that has fish-eye settings with parameters its own video transformer, then
 * turns decoded frames of those channels into transformed frames and hands them to a save function
 * from the caller. For each frame, ExportFishEye wraps the decoded bytes and has ProcessFrameImage
 * convert Bgr24 input to Yuv12. It then sizes an even-dimensioned output buffer from the
 * transformer's aspect ratio, runs the transform and wraps the output as a raw frame. On a
 * channel's first video frame it also configures the Mp4 saver with the output size, fps and local
 * start time. Buffers come from Allocate, which shares one pool across calls; Dispose releases the
 * pools and the transformers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Frames;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Frames.Video;

internal class FishEyeExporter : IDisposable
{
    private readonly FFmpegConvertor _convertor;
    private readonly Mp4ArchiveExporter _saver;
    /// <summary>
    /// Keyed by channel Id and filled only for channels whose settings and ParamsRef are non-null;
    /// ExportFishEye indexes it directly, so a frame from a channel without an entry throws
    /// KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<Guid, IVideoTransformer> _transformers;
    /// <summary>
    /// Guards the replacement of the pool fields in Allocate.
    /// </summary>
    private readonly object _locker;

    /// <summary>
    /// Built from every channel info, including channels without a transformer.
    /// </summary>
    private readonly Dictionary<Guid, TimeZoneInfo> _channelIdToTimeZoneMap;

    private readonly LocalTimeConverter _localTimeConverter;
    private IBytesMemoryManager _outerMemoryManager;
    /// <summary>
    /// Old pools replaced by Allocate; they are disposed only in Dispose.
    /// </summary>
    private readonly List<IBytesMemoryManager> _retiredMemoryManagers = new List<IBytesMemoryManager>();
    /// <summary>
    /// Buffer length the current pool was created for; smaller requests reuse it.
    /// </summary>
    private int _maxOuterBufferLength;

    // ReSharper disable once ParameterTypeCanBeEnumerable.Local
    public FishEyeExporter(List<ExportCameraInfo> videoChannelInfos, Mp4ArchiveExporter saver)
    {
        _saver = saver;
        _locker = new object();
        _convertor = new FFmpegConvertor(false);
        _transformers = new Dictionary<Guid, IVideoTransformer>();
        foreach (ExportCameraInfo info in videoChannelInfos)
        {
            var parametrized = info.FishEyeVisualisatorSettings;
            if (parametrized == null)
                continue;
            object @params = parametrized.ParamsRef;
            if (@params == null)
                continue;
            // The transformer type is constructed with the parameters object as its single
            // argument, and the cast throws if the type does not implement IVideoTransformer.
            IVideoTransformer videoTransformer = (IVideoTransformer)Activator.CreateInstance(info.FishEyeTransformerType, @params);
            _transformers.Add(info.Id, videoTransformer);
        }
        // ToDictionary throws ArgumentException if two infos share an Id.
        _channelIdToTimeZoneMap = videoChannelInfos.ToDictionary(info => info.Id, info => info.TimeZone);
        _localTimeConverter = new LocalTimeConverter();
    }

    public bool HasEnabledTransformer(Guid id)
    {
        // False both for channels with no transformer and for those whose transformer is disabled.
        return _transformers.ContainsKey(id) && _transformers[id].IsEnabled;
    }

    public SaveFrameStatus ExportFishEye(IDecodedFrame decodedFrame, bool isFirstVideoFrame, double fps,
        Func<FrameRef, SaveFrameStatus> saveFunc)
    {
        IVideoTransformer videoTransformer = _transformers[decodedFrame.FrameId];
        McPixelFormats resultPixelFormat;
        using (ReferencedBytesBasedOnDecoded wrapper = ReferencedBytesBasedOnDecoded.FromDecodedVideoFrame(decodedFrame))
        {
            // resultPixelFormat reports what the image holds: the decoded format, or Yuv12 when
            // the input was Bgr24.
            using (IReferencedImage image = ProcessFrameImage(decodedFrame, wrapper, out resultPixelFormat))
            {
                // Keeps the source width and derives the height from the transformer's aspect
                // ratio.
                Size resultSize = GetSize(decodedFrame.Width, decodedFrame.Height,
                    videoTransformer.TransformedAspectRatio);
                // Rounds each dimension down to even, e.g. 641x361 becomes 640x360, so the size
                // suits the Yuv12 format the saver is configured with.
                int even_width = resultSize.Width / 2 * 2;
                int even_heigth = resultSize.Height / 2 * 2;

                // The output buffer uses the same pixel format as the transformer's input image.
                int bitsPerPixel = PixelFormatExtensions.GetBitsPerPixel(resultPixelFormat);
                int bytesPerRow = ImageBufferFactory.GetStride(even_width, bitsPerPixel);
                using (IReferencedBytes outBuffer = Allocate(bytesPerRow*even_heigth))
                {
                    using (ReadonlyImageDataFromBytes resultImage = new ReadonlyImageDataFromBytes(decodedFrame.TimeStamp, new Size(even_width, even_heigth), bytesPerRow, bitsPerPixel, outBuffer))
                    {
                        VideoTransformerResult result = videoTransformer.TransformFrame(image, resultImage);

                        // Configuration runs before the transform result is checked, with the
                        // frame's UTC timestamp converted to the channel's local time.
                        if (isFirstVideoFrame)
                        {
                            TimeZoneInfo timeZone = _channelIdToTimeZoneMap[decodedFrame.FrameId];
                            _localTimeConverter.TimeZone = timeZone;
                            DateTime startTime = _localTimeConverter.ConvertFromUtc(decodedFrame.TimeStamp);
                            _saver.Configure(even_width, even_heigth, fps, FrameFormat.Yuv12,
                                CompressionQuality.UltraFast, startTime, timeZone, false);
                        }

                        // Returning here still disposes the output buffer, image and wrapper
                        // through the enclosing using blocks.
                        if (!result.WasTransfromed)
                        {
                            return SaveFrameStatus.Error;
                        }
                        // The transformed bytes become the frame's undecoded data, and the frame
                        // keeps the decoded timestamp and channel id; outBuffer is disposed when
                        // the using block exits after saveFunc returns.
                        RawFrame saveFrame = new RawMJPEGFrame();
                        saveFrame.UndecodedRefData = outBuffer;
                        saveFrame.TimeStamp = decodedFrame.TimeStamp;
                        FrameRef frameRef = new FrameRef(RawFrameWrapper.CreateFromRawFrame(saveFrame),
                                                         decodedFrame.FrameId);
                        return saveFunc(frameRef);
                    }
                }
            }
        }
    }

    public void Dispose()
    {
        // Disposes the current pool, then every retired pool, then each transformer.
        _outerMemoryManager?.Dispose();
        foreach (var retired in _retiredMemoryManagers)
            retired.Dispose();
        foreach (var transformer in _transformers)
            transformer.Value.Dispose();
    }

    /// <summary>
    /// A ratio of zero or less keeps the source size; otherwise the height is width / ratio,
    /// truncated, e.g. width 1920 with ratio 2 gives 1920x960.
    /// </summary>
    private static Size GetSize(int width, int heigth, float ratio)
    {
        if (ratio <= 0)
            return new Size(width, heigth);
        heigth = (int)((float)width / ratio);
        return new Size(width, heigth);
    }

    /// <summary>
    /// Frames in any format other than Bgr24 are wrapped unchanged, with a stride computed from
    /// width and bits per pixel; Bgr24 frames are converted into a new pooled buffer.
    /// </summary>
    private IReferencedImage ProcessFrameImage(IDecodedFrame decodedFrame, IReferencedBytes rentedBytes,
        out McPixelFormats newFormat)
    {
        newFormat = decodedFrame.Format;
        int newBitsPerPixel = PixelFormatExtensions.GetBitsPerPixel(decodedFrame.Format);
        var newSize = new Size(decodedFrame.Width, decodedFrame.Height);
        if (decodedFrame.Format != McPixelFormats.Bgr24)
            return new ReadonlyImageDataFromBytes(decodedFrame.TimeStamp, newSize, ImageBufferFactory.GetStride(decodedFrame.Width, newBitsPerPixel), newBitsPerPixel, rentedBytes);

        newFormat = McPixelFormats.Yuv12;
        int newBitsPerPixel2 = PixelFormatExtensions.GetBitsPerPixel(newFormat);
        int width = decodedFrame.Width;
        int height = decodedFrame.Height;
        int newBytesPerRow = ImageBufferFactory.GetStride(width, newBitsPerPixel2);
        int length = newBytesPerRow*height;
        using (IReferencedBytes rentedBytes2 = Allocate(length))
        {
            // Both buffers are pinned so the garbage collector cannot move them while the
            // converter writes through raw pointers; adding Offset points at each buffer's own
            // slice.
            GCHandle gcHandle = GCHandle.Alloc(rentedBytes.Buffer, GCHandleType.Pinned);
            GCHandle gcHandle2 = GCHandle.Alloc(rentedBytes2.Buffer, GCHandleType.Pinned);
            try
            {
                IntPtr pointer = gcHandle.AddrOfPinnedObject() + rentedBytes.Offset;
                IntPtr pointer2 = gcHandle2.AddrOfPinnedObject() + rentedBytes2.Offset;
                var int32Size = new Int32Size(width, height);
                _convertor.Convert(pointer, int32Size, McPixelFormats.Bgr24, pointer2, int32Size,
                    McPixelFormats.Yuv12);
            }
            finally
            {
                // The finally block frees the pins even when Convert throws.
                gcHandle.Free();
                gcHandle2.Free();
            }
            return new ReadonlyImageDataFromBytes(decodedFrame.TimeStamp, new Size(width, height), newBytesPerRow, newBitsPerPixel2,
                rentedBytes2);
        }
    }

    /// <summary>
    /// Reuses a pool made for one buffer length and recreates it whenever a greater length is
    /// asked for, sized for three buffers of that length.
    /// </summary>
    private IReferencedBytes Allocate(int length)
    {
        // Fields are read without the lock; the lock is taken only when the pool must be replaced.
        IBytesMemoryManager memoryManager = _outerMemoryManager;
        int maxLength = _maxOuterBufferLength;

        // Example: after a request for 100000 bytes, a later request for 90000 reuses the pool,
        // while one for 120000 builds a new pool and retires the old one.
        if (maxLength < length || memoryManager == null)
        {
            lock (_locker)
            {
                // Buffers handed out earlier by the old manager may still be in use, so it is
                // kept until this exporter is disposed.
                if (_outerMemoryManager != null)
                    _retiredMemoryManagers.Add(_outerMemoryManager);
                memoryManager = BytesMemoryManager.Create(length*3, length);
                maxLength = length;
                _outerMemoryManager = memoryManager;
                _maxOuterBufferLength = maxLength;
            }
        }
        return memoryManager.CreateReferencedBytes(length);
    }
}
