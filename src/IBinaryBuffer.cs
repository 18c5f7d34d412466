/*
 * Disposable buffer that can be read as an object or as a byte array, and can be flushed.
 */
using System;

public interface IBinaryBuffer : IDisposable
{
    object ReadObject();
    byte[] ReadBytes();
    void Flush();
}
