using System;

/// <summary> Транспортный поток асинхронный. </summary>
public interface IPayloadSender : IDisposable
{
    /// <summary>
    /// Reports how long queued data is waiting to be sent.
    /// </summary>
    double GetQueueDelay();
    /// <summary>
    /// Copy the bytes when the caller will reuse the buffer before the asynchronous send finishes.
    /// </summary>
    bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);
}
