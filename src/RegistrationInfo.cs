using System;

/// <summary>
/// This is a value type; a default instance has a null ValueType and Name and both flags false.
/// </summary>
public struct RegistrationInfo
{
    public Type ValueType;
    public string Name;
    public bool IsReadOnly;
    public bool IsRequired;
}
