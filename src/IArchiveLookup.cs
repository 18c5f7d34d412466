/*
 * Service that looks up archived image frames, either by part id or by channel and time, using
 * Try-pattern results.
 */
using System;
using Gardalor;

public interface IArchiveLookup : IService {
    bool TryGetArchive(Guid partId, out IImageFrame framePart);

    bool TryGetNearestFrame(Guid channelId, DateTime datetime, out IImageFrame framePart, out DateTime partEndTime);

    bool TryGetFrameAt(Guid channelId, DateTime dateTime, out IImageFrame firstFramePart);
}
