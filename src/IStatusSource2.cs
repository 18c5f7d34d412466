using System;

public interface IStatusSource2
{
    bool IsActive { get; }
    DateTime LastUpdated { get; }
}
