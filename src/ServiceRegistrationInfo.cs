using System;

/// <summary>
/// Describes a single registration; Key picks one of several registrations of the same service
/// type.
/// </summary>
public struct ServiceRegistrationInfo
{
    public Type ServiceType;

    public string Key;

    public bool IsSingleton;

    public bool IsLazy;
}
