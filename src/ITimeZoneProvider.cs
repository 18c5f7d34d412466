/*
 * Reports whether time zones are considered and which are in use, and resolves a camera's zone
 * falling back to local or a server's zone falling back to a default.
 */
using System.Collections.Generic;
using System;

public interface ITimeZoneProvider : Gardalor.IService
{
    bool ConsiderTimeZones { get; }
    List<TimeZoneInfo> AllUsedTimeZones { get; }
    TimeZoneInfo GetCameraTimeZoneOrLocal(Guid cameraId);
    TimeZoneInfo GetServerTimeZoneOrDefault(Guid serverId);
}
