/*
 * Supplies an optional start time as a nullable DateTime.
 */
using System;

public interface IStartTimeProvider
{
    System.Nullable<DateTime> GetStartTime();
}
