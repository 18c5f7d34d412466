using System;

public interface IPipeWriter : IDisposable
{
    /// <summary>
    /// The fill level of the internal buffer, which can be used to slow the sender down.
    /// </summary>
    double GetBufferFill();

    /// <param name="copyBytesBeforeSend">
    ///     true - copies given payload to an internal buffer; false - sends given payload without
    ///     copying
    /// </param>
    bool Write(byte[] payload, int offset, int count, bool copyBytesBeforeSend = false);
}
