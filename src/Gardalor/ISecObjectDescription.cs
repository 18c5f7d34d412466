namespace Gardalor
{
    /// <summary>
    /// An object of the configuration's object tree as plug-ins receive it; SecObject is the
    /// configuration's implementation.
    /// </summary>
    public interface ISecObjectDescription
    {
    }
}
