/// <summary>
/// Factory method producing an IFrameSource.
/// </summary>
public interface IFrameSourceFactory
{
    IFrameSource CreateFrameSource();
}
