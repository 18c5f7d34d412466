public interface IFilePathProvider : Gardalor.IService
{
    /// <summary>
    /// When this returns false, p0 must still be assigned, as out parameters require. Its value
    /// then carries no meaning.
    /// </summary>
    bool TryGetPath(out string p0);
    
}
