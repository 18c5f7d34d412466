public interface IFilePathProvider : Gardalor.IService
{
    /// <summary>
    /// When this returns false, path must still be assigned, as out parameters require. Its value
    /// then carries no meaning.
    /// </summary>
    bool TryGetPath(out string path);
    
}
