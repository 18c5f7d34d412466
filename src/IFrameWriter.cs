#region


#endregion

public interface IFrameWriter
{
    /// <summary>
    /// Аналог WriteAsync(...).Wait(). Однако работает только для gop-кодеков.
    /// </summary>
    /// <returns>False если очередь переполнена и буфер не был записан</returns>
    bool TryWriteAsync(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame);
    /// <summary>
    /// Same as the overload above, but also reports bytes queued for writing.
    /// </summary>
    bool TryWriteAsync(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame, out int bytesForWriting);
}
