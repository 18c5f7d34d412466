/// <summary>
/// Extracts an optional chunk from a raw frame; a frame with no chunk is a normal case, not an
/// error.
/// </summary>
public interface IChunkConverter
{
    /// <summary>
    /// Создать <see cref="FrameChunk"/> из переданного кадра,
    /// если он есть в переданном кадре.
    /// </summary>
    /// <param name="frame">Переданный кадр.</param>
    /// <param name="chunk">Созданный чанк, если он есть в переданном фрейме.</param>
    /// <returns>Если чанк создан успешно - <c>true</c>, иначе - <c>false</c>.</returns>
    bool TryConvert(Gardalor.RealTimeFrameProviding.RawFrameWrapper frame, out FrameChunk chunk);
}
