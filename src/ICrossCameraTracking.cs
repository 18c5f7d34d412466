/*
 * Stateful tracking session. SearchFrom and SearchTo bound the time window, and SearchStep takes a
 * direction, an object list and ids to exclude. IsSearching and IsCompleted report progress,
 * events announce object selection and changes, and Reset returns the session to its start.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis.CrossCameraTracking;

public interface ICrossCameraTracking
{
    DateTime SearchFrom { get; set; }
    DateTime SearchTo { get; set; }
    bool SearchStep(CrossCameraTrackingStepSearchDirection direction, List<IDetectedObject> objects, List<Guid> excludedIds);
    bool IsSearching { get; }
    bool IsCompleted { get; }
    IDetectedObject CurrentObject { get; }
    event Action<IDetectedObject> ObjectSelected;
    event ArchiveFlagHandler ObjectChanged;
    int IndexOf(IList<IDetectedObject> objects, IDetectedObject detectedObject);
    IMediaItemInfo GetTrackInfo(IDetectedObject detectedObject);
    List<Guid> GetTrackIds();
    void Reset();
}
