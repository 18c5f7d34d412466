namespace Gardalor.Logger
{
    /// <summary>
    /// Names the request context a registration applies to (see IServiceRegistrar.RegisterWithContext).
    /// </summary>
    public sealed class ServiceRequestContext
    {
    }
}
