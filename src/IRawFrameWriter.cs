public interface IRawFrameWriter
{
    bool TryWriteAsync(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame);
    bool TryWriteAsync(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame, out int bytesForWriting);
    
}
