namespace Gardalor
{
    /// <summary>
    /// Marks an interface as a service of the application; the service registrars and locators
    /// take only types that implement it.
    /// </summary>
    public interface IService
    {
    }
}
