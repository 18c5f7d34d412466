/*
 * Reports the operating system and whether a licence file exists; both are read once in the
 * constructor and returned unchanged afterwards.
 */
using System;
using Gardalor;

internal class HostEnvironment : IEnvironment
{
	private readonly OSType _osType;
	private readonly bool _isFeatureEnabled;

	public OSType GetOSType() => _osType;

	public bool IsFeatureEnabled() => _isFeatureEnabled;

	public HostEnvironment()
	{
		if (Environment.OSVersion.IsWindows())
			_osType = Gardalor.OSType.Windows;
		if (Environment.OSVersion.IsUnix())
			_osType = Gardalor.OSType.Linux;
		_isFeatureEnabled = AppEnvironment.LicenceFileExists;
	}
}
