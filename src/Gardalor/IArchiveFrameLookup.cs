/*
 * Service contract for getting decoded archive frames per channel: without a time, near a given
 * time, or at a time while also reporting the found frame's own timestamp.
 */
namespace Gardalor
{
    using System;

    public interface IArchiveFrameLookup : IService
    {
        bool TryGetFrame(Guid channelId, out IDecodedVideoFrame frame);
        bool TryFindFrame(Guid channelId, DateTime time, out IDecodedVideoFrame frame);
        bool TryGetFrameAt(Guid channelId, DateTime time, out IDecodedVideoFrame frame, out DateTime frameTime);
    }
}
