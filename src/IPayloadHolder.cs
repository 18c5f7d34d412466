/*
 * Disposable holder of a payload, read as an object or as bytes and clearable, with blocking-mode,
 * session key, connection URL and auth token settings.
 */
using System;

public interface IPayloadHolder : IDisposable
{
    object GetPayload();
    byte[] GetPayloadBytes();
    void ClearPayload();

    bool UseBlockingMode { get; set; }
    string SessionKey { get; set; }
    string ReadWriteConnectionUrl { get; set; }
    string AuthToken { get; set; }
}
