/// <summary>
/// Frame size in pixels. Decoded frames carry it beside IDecodedFrame's own Width and Height, so
/// callers cast to IFrameSize to read it without ambiguity.
/// </summary>
public interface IFrameSize
{
    int Width { get; }

    int Height { get; }
}
