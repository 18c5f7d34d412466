/*
 * A disposable holder that gives a payload object and bytes, and can release its buffer.
 */
using System;

public interface IRawDataHolder : IDisposable
{
    object GetPayload();

    byte[] GetBytes();

    void ReleaseBuffer();
}
