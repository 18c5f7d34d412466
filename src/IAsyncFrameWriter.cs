using Gardalor.RealTimeFrameProviding;

/// <summary> Синхронизиция очереди для записи в поток. </summary>
public interface IAsyncFrameWriter
{
    /// <summary>
    /// Returns false when the frame was not queued for writing.
    /// </summary>
    bool TryWriteAsync(RawFrameWrapper frame);

    /// <summary>
    /// Also reports the number of bytes waiting to be written.
    /// </summary>
    bool TryWriteAsync(RawFrameWrapper frame, out int bytesForWriting);
}
