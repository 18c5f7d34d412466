/*
 * A disposable sender of byte ranges that reports a bitrate; Write returns a bool and can copy the
 * bytes first.
 */
using System;

public interface IPayloadSender: IDisposable
{
    double GetBitrate();
    bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);
}
