using System;

/// <summary>
/// Supplies a minimum version, a current version and a channel name.
/// </summary>
public interface IVersionInfoProvider
{
    Version GetMinimumVersion();
    Version GetCurrentVersion();
    string GetChannelName();
}
