namespace GisLogging
{
    /// <summary>
    /// Marks a request processor that a component loader can load.
    /// </summary>
    public interface IRequestProcessor2
    {
    }
}
