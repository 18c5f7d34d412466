/*
 * Abstract disposable base that stores the resource Guid and creation time passed to its
 * constructor and leaves Dispose to subclasses.
 */
using System;

public abstract class TimestampedResource : IDisposable
{
    public Guid ResourceId;
    public DateTime CreatedAt;

    protected TimestampedResource(DateTime createdAt, Guid resourceId)
    {
        CreatedAt = createdAt;
        ResourceId = resourceId;
    }

    public abstract void Dispose();
}
