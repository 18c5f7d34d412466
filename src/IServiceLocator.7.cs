/// <summary>
/// Contract with two getters: one returns a node status service, the other a result provider.
/// </summary>
public interface IServiceLocator
{
	INodeStatusService GetNodeStatusService();
	IResultProvider GetDeviceService();
}
