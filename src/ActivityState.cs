using System;

/// <summary>
/// Mutable struct: copies taken from collections or properties change independently of the stored
/// value.
/// </summary>
internal struct ActivityState
{
    public Boolean isEnabled;
    public Boolean isActive;
}
