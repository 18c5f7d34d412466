using System;

public interface IFrameBuffer
{
    Boolean TryWriteAsync(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame);
    /// <summary>
    /// This overload also reports, through an out parameter, how many bytes the frame needs for
    /// writing.
    /// </summary>
    Boolean TryWriteAsync(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame, out Int32 bytesForWriting);
}
