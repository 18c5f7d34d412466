/*
 * Disposable reader returning a payload as an object or as bytes, with an explicit Release.
 */
using System;

public interface IPayloadReader : IDisposable
{
    object GetPayload();
    byte[] GetPayloadBytes();
    void Release();
}
