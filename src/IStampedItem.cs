/*
 * Item with a timestamp and a flag telling whether it is active.
 */
using System;

public interface IStampedItem
{
    bool IsActive { get; }

    DateTime Timestamp { get; }
}
