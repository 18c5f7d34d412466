/*
 * Gives the last sync time, nullable so that no time can be reported.
 */
using System;

public interface ITimeProvider
{
    DateTime? GetLastSyncTime();
}
