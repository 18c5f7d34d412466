namespace Gardalor.NewArchive
{
    /// <summary>
    /// Базовый класс для медиа-пакета с зависимостями (кадр видео + опорные кадры, например)
    /// </summary>    
    public class MediaChunkWithDependenciesBase<T> where T : class
    {
        /// <summary>
        /// Chunk is null until set; Dependencies starts as an empty array, never null, so callers
        /// can iterate it without checking.
        /// </summary>
        public T Chunk = null;
        /// <summary>
        /// Для клиента - может присутствовать. Для индексатора - НИКОГДА
        /// </summary>
        public T[] Dependencies = new T[0];
    }

    /// <summary>
    /// нормальный индекс
    /// </summary>
    public class MediaChunkWithDependencies : MediaChunkWithDependenciesBase<global::MediaChunk>
    { }
}
