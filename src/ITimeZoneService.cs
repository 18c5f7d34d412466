using Gardalor;
using System;
using System.Collections.Generic;

/// <summary>
/// Service that reports whether time zones are considered and lists all used zones. It also returns
/// the time zone for a camera or a server by Guid.
/// </summary>
public interface ITimeZoneService : IService
{
    bool ConsiderTimeZones { get; }
    List<TimeZoneInfo> AllUsedTimeZones { get; }

    TimeZoneInfo GetCameraTimeZoneOrLocal(Guid cameraId);
    TimeZoneInfo GetServerTimeZoneOrDefault(Guid serverId);
}
