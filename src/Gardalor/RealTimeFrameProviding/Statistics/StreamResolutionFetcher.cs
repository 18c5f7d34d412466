/*
 * Gets the picture width and height of a frame from codec header data. The public entry point
 * dispatches on the frame wrapper's codec to an H.264 path via H264SpsHelper, an MJPEG path via
 * the decoder's DecodeFrameFormat call, and an HEVC path via HevcHelper and SpsParser. Each path
 * catches and logs exceptions as false, and every size passes ValidateResolutionAndThrowIfNeed
 * before true is returned.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gardalor;
using Gardalor.Util;
using Gardalor.RealTimeFrameProviding.Statistics;
using Gardalor.Frames;
using Gardalor.Frames.Video;

namespace Gardalor.RealTimeFrameProviding.Statistics
{
    class StreamResolutionFetcher
    {
        /// <summary>
        /// 65536, the largest size accepted per dimension unless the aspect ratio is a listed one.
        /// </summary>
        private const int MaxResolutionSizeByOneDimension = ushort.MaxValue + 1;

        /// <summary>
        /// Ratios that exempt a resolution from the per-dimension limit; built once in the static
        /// constructor and read-only afterwards.
        /// </summary>
        private static readonly ReadOnlyCollection<DisplayAspectRatio> CommonDisplayAspectRatios;

        static StreamResolutionFetcher()
        {
            CommonDisplayAspectRatios = new ReadOnlyCollection<DisplayAspectRatio>(new List<DisplayAspectRatio>
            {
                new DisplayAspectRatio(5, 4),
                new DisplayAspectRatio(4, 3),
                new DisplayAspectRatio(3, 2),
                new DisplayAspectRatio(8, 5),
                new DisplayAspectRatio(5, 3),
                new DisplayAspectRatio(16, 9),
                new DisplayAspectRatio(17, 9),
                new DisplayAspectRatio(21, 9)
            });
        }

        /// <summary>
        /// Outputs start at zero; a codec other than H.264, MJPEG or HEVC returns false with them
        /// unchanged.
        /// </summary>
        public static bool TryFetchResolution(FrameRef frameRef, out int width, out int height)
        {
            width = 0;
            height = 0;
            if (frameRef.FrameWrapper.IsH264())
                return TryFetchResolution((RawH264IFrame)frameRef.FrameWrapper.Frame, out width, out height);
            if (frameRef.FrameWrapper.IsMjpeg())
                return TryFetchResolution((RawMJPEGFrame)frameRef.FrameWrapper.Frame, out width, out height);
            if (frameRef.FrameWrapper.IsHevc())
                return TryFetchResolution((RawHevcIFrame)frameRef.FrameWrapper.Frame, out width, out height);
            return false;
        }

        private static bool TryFetchResolution(RawH264IFrame rawH264IFrame, out int width, out int height)
        {
            width = 0;
            height = 0;
            try
            {
                var h264SpsHelper = H264SpsHelper.Read(rawH264IFrame.SpecInitData);
                width = h264SpsHelper.Width;
                height = h264SpsHelper.Height;
                // When validation throws, false is returned but width and height keep the parsed
                // values.
                ValidateResolutionAndThrowIfNeed(width, height);
                return true;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Error calculation (height, width) H264 flux of non-deskented frame");
                return false;
            }
        }

        private static unsafe bool TryFetchResolution(RawMJPEGFrame rawMjpegFrame, out int width, out int height)
        {
            width = 0;
            height = 0;

            try
            {
                //First calculate the size of the frame
                var refFrame = rawMjpegFrame.UndecodedRefData;
                byte[] frameBuffer = refFrame.Buffer;
                int refOffset = refFrame.Offset;
                int frameDataLength = refFrame.Length;
                // Pins the buffer at the frame's offset so the native decoder can read the data
                // through a pointer.
                fixed (byte* buff = &(frameBuffer[refOffset]))
                {
                    int width_temp = 0;
                    int height_temp = 0;
                    int nChannels;
                    Ipp_JPEG_COLOR ippColor;
                    Ipp_JPEG_MODE ippMode;
                    Ipp_JPEG_SAMPLING ippSampling;
                    int precision;
                    // A non-zero status or unsupported chroma subsampling returns false without
                    // logging, with width and height still zero.
                    if (IppJpegDecoderLib.DecodeFrameFormat(buff, frameDataLength, &width_temp, &height_temp, &nChannels, &ippColor, &ippSampling, &ippMode, &precision) != 0)
                        return false;
                    if (ippSampling == Ipp_JPEG_SAMPLING.JS_OTHER)
                        return false; //"Bad jpeg chroma subsampling"
                    width =width_temp;
                    height = height_temp;
                }

                ValidateResolutionAndThrowIfNeed(width, height);
                return true;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Error calculating (height, width) MJPEG flux of non-proposed frame");
                return false;
            }
        }

        private static bool TryFetchResolution(RawHevcIFrame rawHevcIFrame, out int width, out int height)
        {
            width = 0;
            height = 0;
            try
            {
                var sps = HevcHelper.GetSpsOrDefault(rawHevcIFrame.SpecInitData);

                // No SPS in the init data is a plain false, not an exception.
                if (sps == null)
                    return false;

                width = sps.PicWidthInLumaSamples;
                height = sps.PicHeigthInLumaSamples;
                ValidateResolutionAndThrowIfNeed(width, height);
                return true;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Error calculation (height, width) H264 flux of non-deskented frame");
                return false;
            }
        }

        private static void ValidateResolutionAndThrowIfNeed(int width, int height)
        {
            if (width <= 0 || height <= 0)
                throw new GardalorException($"Stream resolution is out of range (width, height) - ({width}, {height})");

            // A width and height matching a listed ratio exactly pass without the size limit; e.g.
            // 1920x1080 matches 16:9.
            if (CommonDisplayAspectRatios.Any(ratio => IsRatio(width, height, ratio)))
                return;

            if (width > MaxResolutionSizeByOneDimension || height > MaxResolutionSizeByOneDimension)
                throw new GardalorException($"Stream resolution is out of range (width, height) - ({width}, {height})");
        }

        private static bool IsRatio(int width, int height, DisplayAspectRatio displayRation)
        {
            // Cross-multiplies in long so large sizes cannot overflow: 1920 * 9 = 1080 * 16 =
            // 17280.
            var widthCheck = (long) width * displayRation.RationDenomerator;
            var heightCheck = (long) height * displayRation.RatioNumerator;
            return widthCheck == heightCheck;
        }
    }
}
