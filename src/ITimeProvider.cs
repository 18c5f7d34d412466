/*
 * Supplies an optional timestamp; callers must handle a null result.
 */
using System;

public interface ITimeProvider
{
    DateTime? GetTimestamp();
}
