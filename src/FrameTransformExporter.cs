/*
 * Turns decoded frames from fisheye channels into corrected frames and hands them to a save
 * callback. The constructor builds one transformer per device that has fisheye parameters.
 * ExportFishEye converts a Bgr24 source to Yuv12 when needed, sizes an output buffer from the
 * transformer's aspect ratio, runs the transform, and wraps the result as a raw frame for the
 * callback. Both steps take buffers from a single cached memory manager, which AllocateBytes
 * recreates whenever the requested size changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Frames;
using Gardalor.Frames.Video;
using Gardalor.RealTimeFrameProviding;

class FrameTransformExporter : IDisposable
{
    private readonly FFmpegConvertor _convertor;
    private readonly Mp4Writer _mp4Writer;
    private readonly Dictionary<Guid, IVideoTransformer> _transformers;
    /// <summary>
    /// Guards replacement of the memory manager together with its block size.
    /// </summary>
    private readonly object _memoryLock;
    private IBytesMemoryManager _memoryManager;
    private int _memoryBlockSize;

    public FrameTransformExporter(List<DeviceDescriptor> devices, Mp4Writer mp4Writer)
    {
        _mp4Writer = mp4Writer;

        _memoryLock = new object();
        _convertor = new FFmpegConvertor(false);
        _transformers = new Dictionary<Guid, IVideoTransformer>();

        foreach (var device in devices)
        {
            var parameters = device.FishEyeVisualizerParams?.ParamsRef;
            if (parameters != null)
            {
                // The transformer type must have a constructor that takes the parameters object; a
                // duplicate device Id makes Add throw.
                var transformer = (IVideoTransformer)Activator.CreateInstance(device.FishEyeTransformerType, parameters);

                _transformers.Add(device.Id, transformer);
            }
        }
    }

    public bool IsTransformerEnabled(Guid channelId)
    {
        // Channels without fisheye parameters have no transformer and report false.
        return _transformers.ContainsKey(channelId) && _transformers[channelId].IsEnabled;
    }

    public SaveFrameStatus ExportFishEye(IFrameImage decodedFrame,
        bool isFirstVideoFrame, double fps,
        Func<FrameRef, SaveFrameStatus> saveFunc)
    {
        // The indexer throws if the channel has no transformer, so this must only be called for
        // channels that have one.
        var vTr = _transformers[decodedFrame.ChannelId];
        McPixelFormats mcPixelFormat;

        using (var imageSequence = DecodedFrameBytes.Create(decodedFrame))
        using (var refImage = CreateSourceImage(decodedFrame, imageSequence, out mcPixelFormat))
        {
            var newSize = CalculateTransformedSize(decodedFrame.Width, decodedFrame.Height, vTr.TransformedAspectRatio);

            // Rounds down to even sizes: 1001x751 becomes 1000x750.
            var newWidth = newSize.Width / 2 * 2;
            var newHeight = newSize.Height / 2 * 2;

            var pixelBytes = PixelFormatExtensions.ToBitsPerPixel(mcPixelFormat);
            var destStride = PixelBufferFactory.GetStride(newWidth, pixelBytes);

            using (var outHolder = AllocateBytes(destStride * newHeight))
            using (var outDecodedFrame = new ReferencedBytesFrame(
                decodedFrame.Timestamp, new Size(newWidth, newHeight), destStride, pixelBytes, outHolder))
            {
                var vPar = vTr.TransformFrame(refImage, outDecodedFrame);

                // Runs before the transform result is checked, so the first frame's output size
                // and fps reach the writer even when the transform fails.
                if (isFirstVideoFrame)
                {
                    _mp4Writer.WriteVideoFrame(newWidth, newHeight, fps,
                        Gardalor.Archiving.ArchiveExport.FrameFormat.Yuv12, CompressionQuality.UltraFast,
                        decodedFrame.Timestamp.ToLocalTime());
                }

                if (!vPar.WasTransfromed)
                {
                    return SaveFrameStatus.Error;
                }

                var rawFrame = new RawMJPEGFrame
                {
                    UndecodedRefData = outHolder,
                    TimeStamp = decodedFrame.Timestamp
                } as RawFrame;

                var videoProvider = new FrameRef(
                    RawFrameWrapper.CreateFromRawFrame(rawFrame),
                    decodedFrame.ChannelId);

                // outHolder and the frame around it are disposed right after saveFunc returns, so
                // the callback has to finish with the bytes before it returns.
                return saveFunc(videoProvider);
            }
        }
    }

    public void Dispose()
    {
        _memoryManager?.Dispose();

        // Transformers are disposed after the memory manager; both were created by this instance.
        foreach (var kvTr in _transformers)
        {
            kvTr.Value.Dispose();
        }
    }

    private static Size CalculateTransformedSize(int width, int height, float aspectRatio)
    {
        if (aspectRatio <= 0)
        {
            return new Size(width, height);
        }

        // Width is kept and height is derived: 1920 at ratio 1.5 gives 1280, while a ratio of zero
        // or less keeps the source size.
        height = (int) (width / aspectRatio);

        return new Size(width, height);
    }

    private IReferencedImage CreateSourceImage(IFrameImage frame, IReferencedBytes bytes, out McPixelFormats pixelFormat)
    {
        pixelFormat = frame.Format;

        var pixelBytes = PixelFormatExtensions.ToBitsPerPixel(frame.Format);

        var size = new Size(frame.Width, frame.Height);

        if (frame.Format != McPixelFormats.Bgr24)
        {
            return new ReferencedBytesFrame(
                 frame.Timestamp, size, frame.Channel,
                 pixelBytes, bytes);
        }

        // Bgr24 frames are converted so the transformer gets Yuv12 input; the out parameter
        // reports the new format to the caller.
        pixelFormat = McPixelFormats.Yuv12;

        var newPixelBytes = PixelFormatExtensions.ToBitsPerPixel(pixelFormat);

        var width = frame.Width;
        var height = frame.Height;
        var destStride = PixelBufferFactory.GetStride(width, newPixelBytes);
        var destBytesSize = destStride * height;

        using (var outHolder = AllocateBytes(destBytesSize))
        {
            // Both buffers are pinned so the garbage collector cannot move them while the
            // converter writes through raw pointers; the finally block unpins them even if the
            // conversion throws.
            var bHandle = GCHandle.Alloc(bytes.Buffer, GCHandleType.Pinned);
            var outHandle = GCHandle.Alloc(outHolder.Buffer, GCHandleType.Pinned);

            try
            {
                // The offsets move each pointer to the start of its referenced region inside the
                // larger buffer.
                var srcPtr = bHandle.AddrOfPinnedObject() + bytes.Offset;
                var dstPtr = outHandle.AddrOfPinnedObject() + outHolder.Offset;

                var sz = new Int32Size(width, height);
                _convertor.Convert(srcPtr, sz,
                    McPixelFormats.Bgr24, dstPtr, sz, pixelFormat);
            }
            finally
            {
                bHandle.Free();
                outHandle.Free();
            }

            return new ReferencedBytesFrame(
                frame.Timestamp, new Size(width, height), destStride,
                newPixelBytes, outHolder);
        }
    }

    private IReferencedBytes AllocateBytes(int size)
    {
        // The fields are read once into locals, so the size test and the allocation use the same
        // manager.
        var memoryManager = _memoryManager;
        var curSize = _memoryBlockSize;

        if (curSize != size || memoryManager == null)
        {
            lock (_memoryLock)
            {
                // Disposes the old manager; a using block on null does nothing, so the first call
                // also works.
                using (_memoryManager) { }

                // For size 4000 the manager is created with 12000 and 4000, and a later call with
                // another size, such as 3000, replaces it again.
                memoryManager = BytesMemoryManagerFactory.CreateManager(size * 3, size);
                curSize = size;

                _memoryManager = memoryManager;
                _memoryBlockSize = curSize;
            }
        }

        return memoryManager.CreateReferencedBytes(size);
    }
}
