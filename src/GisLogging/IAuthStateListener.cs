namespace GisLogging
{
    /// <summary>
    /// Marks a service of the server that is registered in and resolved from the service container.
    /// </summary>
    public interface IAuthStateListener
    {
    }
}
