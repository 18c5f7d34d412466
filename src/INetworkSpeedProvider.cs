using System.Net.NetworkInformation;

public interface INetworkSpeedProvider
{
	double GetInboundSpeed(NetworkInterface networkInterface);

	double GetOutboundSpeed(NetworkInterface networkInterface);
}
