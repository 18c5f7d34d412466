/*
 * Holds an immutable set of archive search parameters and compares two sets field by field. The
 * parameters are direction, exactness, result limit, start time, media to include, live flag,
 * search mode and camera. Because every field is readonly, WithTimeStamp and WithResultLimit copy
 * all other values into a new instance instead of changing this one. The Matches methods let
 * callers compare single aspects, and Equals combines most of them, letting playback speeds that
 * differ by less than 0.01 count as equal.
 */
using System;
using Gardalor.NewArchive;

public class ArchiveSearchCriteria : IEquatable<ArchiveSearchCriteria>
{
    public readonly bool IsActive;

    public readonly double PlaybackSpeed;

    public readonly bool IsReverse;

    public readonly bool IsExact;

    public readonly int ResultLimit;

    public readonly DateTime? TimeStamp;

    public readonly bool IncludeAudio;

    public readonly bool IncludeMarks;

    public readonly bool IsLive;

    public readonly SearchTypes SearchMode;

    public readonly Guid? CameraId;

    public ArchiveSearchCriteria(
        bool isActive,
        double playbackSpeed,
        bool isReverse,
        bool isExact,
        int resultLimit,
        DateTime? timeStamp,
        bool includeAudio,
        bool includeMarks,
        bool isLive,
        SearchTypes searchMode,
        Guid? cameraId)
    {
        IsActive = isActive;
        PlaybackSpeed = playbackSpeed;
        IsReverse = isReverse;
        IsExact = isExact;
        ResultLimit = resultLimit;
        TimeStamp = timeStamp;
        IncludeAudio = includeAudio;
        IncludeMarks = includeMarks;
        IsLive = isLive;
        SearchMode = searchMode;
        CameraId = cameraId;
    }

    public ArchiveSearchCriteria WithTimeStamp(DateTime? timeStamp)
    {
        return new ArchiveSearchCriteria(
            IsActive,
            PlaybackSpeed,
            IsReverse,
            IsExact,
            ResultLimit,
            timeStamp,
            IncludeAudio,
            IncludeMarks,
            IsLive,
            SearchMode,
            CameraId);
    }

    public ArchiveSearchCriteria WithResultLimit(int resultLimit)
    {
        return new ArchiveSearchCriteria(
            IsActive,
            PlaybackSpeed,
            IsReverse,
            IsExact,
            resultLimit,
            TimeStamp,
            IncludeAudio,
            IncludeMarks,
            IsLive,
            SearchMode,
            CameraId);
    }

    /// <summary>
    /// Builds a new instance on each read. It is active, runs at speed 1, and has reverse and exact
    /// set. Its limit comes from ArchiveCacheSettings.MaxDistributorQueueSize. It has no time
    /// stamp, no audio or marks, is not live, uses Nearest mode and has an empty camera id.
    /// </summary>
    public static ArchiveSearchCriteria Default
    {
        get
        {
            return new ArchiveSearchCriteria(
                true,
                1d,
                true,
                true,
                ArchiveCacheSettings.MaxDistributorQueueSize,
                default(DateTime?),
                false,
                false,
                false,
                SearchTypes.Nearest,
                Guid.Empty);
        }
    }

    /// <summary>
    /// Like the other single-field Matches methods except MatchesTimeStamp, this returns false for
    /// a null argument.
    /// </summary>
    public bool MatchesIsLive(ArchiveSearchCriteria obj)
    {
        return obj != null && IsLive == obj.IsLive;
    }

    public bool MatchesPlaybackSpeedAndIsActive(ArchiveSearchCriteria obj)
    {
        return MatchesPlaybackSpeed(obj) && MatchesIsActive(obj);
    }

    public bool MatchesIsActive(ArchiveSearchCriteria obj)
    {
        return obj != null && IsActive == obj.IsActive;
    }

    public bool MatchesSearchMode(ArchiveSearchCriteria obj)
    {
        return obj != null && SearchMode == obj.SearchMode;
    }

    /// <summary>
    /// The source of a search is its camera.
    /// </summary>
    public bool MatchesSource(ArchiveSearchCriteria obj)
    {
        return obj != null && CameraId == obj.CameraId;
    }

    public bool MatchesResultLimit(ArchiveSearchCriteria obj)
    {
        return obj != null && ResultLimit == obj.ResultLimit;
    }

    /// <summary>
    /// Unlike the other Matches methods, a null argument counts as having no time stamp, so
    /// criteria without a time stamp match null. Two stamps match only when both are missing, or
    /// both are present and equal; DateTime equality compares ticks and ignores Kind.
    /// </summary>
    public bool MatchesTimeStamp(ArchiveSearchCriteria obj)
    {
        DateTime? otherTimeStamp = obj == null ? default(DateTime?) : obj.TimeStamp;

        if (TimeStamp.HasValue != otherTimeStamp.HasValue)
        {
            return false;
        }

        if (!TimeStamp.HasValue)
        {
            return true;
        }

        return TimeStamp.GetValueOrDefault() == otherTimeStamp.GetValueOrDefault();
    }

    public bool MatchesPlaybackSpeed(ArchiveSearchCriteria obj)
    {
        if (obj == null)
        {
            return false;
        }

        // Speeds count as equal when they differ by less than 0.01, so 1.0 and 1.005 match while
        // 1.0 and 1.01 do not.
        return Math.Abs(PlaybackSpeed - obj.PlaybackSpeed) < 0.01;
    }

    public bool Equals(ArchiveSearchCriteria other)
    {
        if (other == null)
        {
            return false;
        }

        // CameraId is left out, so criteria that differ only in camera compare equal;
        // MatchesSource compares the camera separately.
        return this.MatchesIsActive(other) && 
        this.MatchesPlaybackSpeed(other) && 
        this.IsReverse == other.IsReverse && 
        this.IsExact == other.IsExact && 
        MatchesResultLimit(other) && 
        MatchesTimeStamp(other) && 
        this.IncludeAudio == other.IncludeAudio && 
        this.IncludeMarks == other.IncludeMarks && 
        MatchesIsLive(other) && 
        MatchesSearchMode(other);
    }
}
