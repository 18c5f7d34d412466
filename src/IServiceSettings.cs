/// <summary>
/// The service under which the server's service status (ServiceStatus) is registered.
/// </summary>
public interface IServiceSettings : Gardalor.IService
{
}
