/// <summary>
/// Преобразует кадр, полученный от декодера, в кадр приложения.
/// </summary>
public interface IFrameTransformer
{
    ITransformedFrame TryTransformFrame(IReferencedFrame sharedMemoryVideoFrame);
}
