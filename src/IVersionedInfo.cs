/*
 * Gives a version string and a runtime Version.
 */
#region

using System;

#endregion

public interface IVersionedInfo
{
    string GetVersionString();
    Version GetRuntimeVersion();
}
