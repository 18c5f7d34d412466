/*
 * Contract that exposes an expiry moment and whether it has passed.
 */
using System;

public interface IExpirable
{
    bool IsExpired { get; }
    DateTime ExpiresAt { get; }
}
