/*
 * Contract returning core and API Version objects plus a build label string.
 */
using System;

public interface IVersionInfo
{
	Version GetCoreVersion();
	Version GetApiVersion();
	string GetBuildLabel();
}
