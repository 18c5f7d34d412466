using Gardalor.ClientServer.WebSockets;

public interface IConnectionOverloadMonitor
{
	double LoadFactor { get; }

	ConnectionOverloadStatus OverloadStatus { get; }
}
