/*
 * Sink that accepts a last-updated DateTime and, separately, a status message string.
 */
using System;
using Gardalor;

public interface IDateTimeSink
{
    void SetLastUpdated(DateTime lastUpdated);
    void SetStatusMessage(string message);
}
