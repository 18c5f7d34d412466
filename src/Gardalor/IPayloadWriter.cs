/*
 * Disposable writer that takes a byte slice by offset and count and reports a fill ratio. Copying
 * defaults to off.
 */
using System;

namespace Gardalor
{
    public interface IPayloadWriter : IDisposable
    {
        double GetFillRatio();
        bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);
    }
}
