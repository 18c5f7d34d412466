/*
 * Mutable struct describing a setting: its value Type, display name, visibility and editability.
 */
using System;

public struct SettingDescriptor
{
    public Type ValueType;
    public string DisplayName;
    public bool IsVisible;
    public bool IsEditable;
}
