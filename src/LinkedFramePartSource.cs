/// <summary>
/// Wraps a FrameChunk as a timestamped resource built from its header timestamp and frame source
/// id; Dispose does nothing.
/// </summary>
public class LinkedFramePartSource : TimestampedResource
{
    public readonly FrameChunk Source;

    public LinkedFramePartSource(FrameChunk source)
        : base(source.Header.Timestamp, source.Frame.SourceId)
    {
        Source = source;           
    }

    public override void Dispose()
    {
    }
}
