/*
 * Returns the last time as a nullable DateTime, so an absent value can be reported.
 */
using System;

public interface INullableTimeProvider
{
    DateTime? GetLastTime();
}
