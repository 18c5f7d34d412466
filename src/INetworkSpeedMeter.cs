using System.Net.NetworkInformation;

/// <summary>
/// Статистика по NetworkInterface с момента старта ОС
/// </summary>
public interface INetworkSpeedMeter
{
	/// <summary>
	/// Пришло (килобайт/сек)
	/// </summary>
	double GetIncomingSpeed( NetworkInterface nic );

	/// <summary>
	/// Исходящий трафик  (килобайт/сек)
	/// </summary>
	double GetOutgoingSpeed( NetworkInterface nic );
}
