/*
 * Chooses the connection's server URL and switches to the reserving URL from proxy parameters
 * after repeated failures.
 */
using Gardalor.RealTimeFrameProviding;

public class ServerUrlSelector
{
	private readonly string _reservingServerUrl;
	protected volatile bool useReservingServer;
	private int _failureCount;

	public ServerUrlSelector(ConnectionParameters connectionParameters)
	{
		var proxyConnectionParameters = connectionParameters as ProxyConnectionParameters;
		if (proxyConnectionParameters != null)
			_reservingServerUrl = proxyConnectionParameters.ReservingServerUrls?.LocalUrl ?? string.Empty;
	}

	private static readonly string _mainServerUrl = "";

	public void RegisterFailure()
	{
		// Example: the first failure raises the count to 1; the second reaches 2, resets it and
		// switches to the reserving server. Later failures are ignored.
		if (useReservingServer || ++_failureCount < 2)
			return;
		_failureCount = 0;
		useReservingServer = !useReservingServer;
	}

	public string GetServerUrl()
	{
		var result = _mainServerUrl;
		if (useReservingServer)
			result = _reservingServerUrl;
		return result;
	}
}
