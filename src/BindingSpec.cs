/*
 * Mutable value struct holding a target Type, a label string and two boolean flags.
 */
using System;

public struct BindingSpec
{
    public Type TargetType;

    public string Label;

    public bool IsRequired;

    public bool IsReadOnly;
}
