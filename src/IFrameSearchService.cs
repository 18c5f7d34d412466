/*
 * Frame search operations. It runs a cross-camera search from a camera and a UTC time in a chosen
 * direction and reports through a callback. It can reset the search, open an archive session for a
 * frame link or for a pattern with an image, and resolve requested parts into date items.
 */
#region

using System;
using System.Collections.Generic;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;

#endregion

public interface IFrameSearchService
{
    bool TrySearchAcrossCameras(
        Guid cameraId,
        DateTime timeUtc,
        Gardalor.Analysis.CrossCameraTracking.
            CrossCameraTrackingStartSearchDirection
            direction,
        bool includeCurrent,
        OperationResultCallback callback);

    void ResetSearch();

    IArchiveSession GetFrameLink(
        FramePartLink link,
        IChannelGroupInfo channels,
        IArchiveReceiverService receiver
        );

    IArchiveSession SearchByPattern(
        IndexatorPattern pattern,
        IImageFrame frame,
        IChannelGroupInfo channels);

    List<IDateItem> ResolveRequestedParts(
        List<FramePartWithReqId> parts);
}
