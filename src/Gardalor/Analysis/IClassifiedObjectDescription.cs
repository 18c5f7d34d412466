namespace Gardalor.Analysis
{
    /// <summary>
    /// An object description that carries a classification result. Readers cast it to the
    /// concrete description (ObjectDescriptionBase); no member is called through this interface.
    /// </summary>
    public interface IClassifiedObjectDescription
    {
    }
}
