using System;
using System.Diagnostics;
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Finds a channel's frame for the actions that save or mail one (IArchiveFrameLookup): the current
/// frame of a live channel, taken from its main stream and decoded by the server's frame service.
/// The lookups by time read the archive, which this build does not hold (nothing implements
/// IArchiveEventsReader), so they are not written.
/// </summary>
public class FrameRetrievalService : IArchiveFrameLookup
{
    private readonly IRtChannelsProvider _rtChannelsProvider;

    private readonly IFrameFactory _frameDecodingService;

    public FrameRetrievalService(IRtChannelsProvider rtChannelsProvider, IFrameFactory frameDecodingService)
    {
        _rtChannelsProvider = rtChannelsProvider;
        _frameDecodingService = frameDecodingService;
    }

    /// <summary>
    /// Waits up to 30 s for a frame of the channel that decodes; false for a channel that is not
    /// live, or when none comes in time. The stream is left running, as a live subscriber leaves it.
    /// </summary>
    public bool TryGetFrame(Guid cameraId, out IDecodedVideoFrame frame)
    {
        frame = null;
        RealTimeCameraChannel cameraChannel = _rtChannelsProvider == null ? null : _rtChannelsProvider.GetRealTimeCameraChannel(cameraId);
        if (cameraChannel == null || _frameDecodingService == null)
        {
            return false;
        }
        var subscriptionId = Guid.NewGuid();
        var queue = new DataQueue<FrameRef>(10);
        cameraChannel.AttachFrameQueue(ChannelStreamTypes.MainStream, subscriptionId, queue);
        try
        {
            cameraChannel.StartReceivingFrames(ChannelStreamTypes.MainStream);
            using (IFrameDecoder decoder = _frameDecodingService.CreateFrameBuffer())
            {
                for (var waited = Stopwatch.StartNew(); frame == null && waited.ElapsedMilliseconds < 30000; )
                {
                    using (FrameRef frameRef = queue.Dequeue((int)Math.Max(0, 30000 - waited.ElapsedMilliseconds)))
                    {
                        if (frameRef == null)
                        {
                            return false;
                        }
                        frame = decoder.DecodeVideoFrame(frameRef) as IDecodedVideoFrame;
                    }
                }
                return frame != null;
            }
        }
        catch (Exception error)
        {
            LogHost.LogException(error, $"Error occured while getting frame from realtime for channel {cameraId}. ");
            return false;
        }
        finally
        {
            cameraChannel.DetachFrameQueue(ChannelStreamTypes.MainStream, subscriptionId);
            queue.Dispose();
        }
    }

    public bool TryGetFrameAt(Guid cameraId, DateTime time, out IDecodedVideoFrame frame, out DateTime foundTime)
    {
        throw new NotSupportedException();
    }

    public bool TryFindFrame(Guid cameraId, DateTime time, out IDecodedVideoFrame frame)
    {
        throw new NotSupportedException();
    }
}
