using System;

/// <summary>
/// Gives a component's name and version.
/// </summary>
public interface IVersionedComponent
{
    string GetName();
    Version GetVersion();
}
