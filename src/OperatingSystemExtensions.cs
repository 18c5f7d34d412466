/*
 * Classifies an OperatingSystem by PlatformID and compares versions.
 */
using System;

public static class OperatingSystemExtensions {
	public static bool IsUnix( this OperatingSystem operatingSystem ) {
		if( operatingSystem.Platform == PlatformID.Unix ) return true;
		return false;
	}
	
	public static bool IsWindows( this OperatingSystem operatingSystem ) {
		var platform = operatingSystem.Platform;
		if(
			platform == PlatformID.Win32NT ||
			platform == PlatformID.Win32S ||
			platform == PlatformID.Win32Windows ||
			platform == PlatformID.WinCE
		) {
			return true;
		}
		return false;
	}
    
	/// <summary>
	/// The systems with session-wide (Global) named objects: the Windows NT family.
	/// </summary>
	public static bool IsSupported( OperatingSystem operatingSystem ) {
		// Win32S, Win32Windows and WinCE return false here, although IsWindows accepts them.
		return operatingSystem.Platform == PlatformID.Win32NT;
	}

    public static bool IsOlderThanWindows8( this Version version ) {
		// Unset components compare as lower, so 6.1 returns true and 6.2.9200 returns false.
		return version < new Version( 6, 2 );
	}
}
