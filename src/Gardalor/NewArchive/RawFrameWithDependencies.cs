using Gardalor.RealTimeFrameProviding;

namespace Gardalor.NewArchive
{
    /// <summary>
    /// сырой кадр видео с зависимостями
    /// </summary>
    public class RawFrameWithDependencies : MediaChunkWithDependenciesBase<RawFrameWrapper> { }
}
