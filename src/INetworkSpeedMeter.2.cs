/*
 * Reports download and upload speed for a given network interface as doubles.
 */
using System.Net.NetworkInformation;

public interface INetworkSpeedMeter
{
    double GetDownloadSpeed(NetworkInterface networkInterface);
    double GetUploadSpeed(NetworkInterface networkInterface);
}
