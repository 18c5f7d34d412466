/*
 * Supplies the latest timestamp; the nullable result lets an implementation report that it has
 * none.
 */
using System;

public interface IDateProvider
{
    DateTime? GetLastTimestamp();
}
