/*
 * Describes a property by its value type and name, with read-only and required flags.
 */
using System;

public struct PropertyDescriptorInfo
{
    public Type ValueType;
    public string Name;
    public bool IsReadOnly;
    public bool IsRequired;
}
