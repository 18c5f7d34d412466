/// <summary>
/// A configured Windows service, as IServiceControlManager.GetServiceController takes it.
/// </summary>
public class ServiceDefinition
{
	public string ServiceName { get; set; }
	public string MachineName { get; set; }
}
