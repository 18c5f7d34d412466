using System;

/// <summary>
/// This is a mutable value type, so each copy is independent. Setting a field on an element taken
/// from a collection leaves the stored element unchanged.
/// </summary>
public struct PropertyBinding
{
    public Type PropertyType;

    public string PropertyName;

    public bool IsReadOnly;

    public bool IsRequired;
}
