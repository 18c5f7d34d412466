/*
 * Finds a stream's picture size from one frame. It first asks StreamResolutionFetcher, and only
 * when that fails does it decode the frame. Any exception is logged and turned into a false
 * result.
 */
using System;
using Gardalor.Frames;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.RealTimeFrameProviding.Statistics;
using Gardalor.Util;

// ReSharper disable once CheckNamespace
namespace Gardalor.RealTimeFrameProviding.Statistics
{
    public static class StreamStatisticUpdaterHelper
    {
        public const double UpdateIntervalMs = 4.32e+7;// Раз в двенадцать часов
        /// <summary>
        /// 30000 ms, that is 30 seconds.
        /// </summary>
        public const double NoFramesTimeoutMs = 30000;
        public const int MaxParallelUpdatingStreams = 16;
        public const int MaxFailedFramesAnalyzed = 5;

        public static bool TryGetStreamSize(IFrameFactory frameDecodingService, FrameRef frameRef, out StreamSizeStatistic streamSize)
        {
            // Assigned first, so the out value is a default StreamSizeStatistic on every failure
            // path, including exceptions.
            streamSize = new StreamSizeStatistic();

            try
            {
                var isSuccess = StreamResolutionFetcher.TryFetchResolution(frameRef, out var width,
                    out var height);

                if (isSuccess)
                {
                    streamSize = new StreamSizeStatistic(width, height);
                    return true;
                }

                // The fallback decode runs only when fetching the resolution fails. The decoder
                // and the decoded image are both disposed by the using blocks, and a null image
                // gives false.
                using (IFrameDecoder strategy = frameDecodingService.CreateFrameBuffer(false))
                {
                    using (IDecodedFrame image = strategy.DecodeVideoFrame(frameRef, true))
                    {
                        if(image == null) return false;
                    
                        streamSize = new StreamSizeStatistic(image.Width, image.Height);

                        return true;
                    }
                }
            }
            catch (Exception exc)
            {
            
                LogHost.LogException(exc, "Error in the definition (height, width) frame");
            }

            return false;
        }
    }
}   
