/// <summary>
/// Delegate for a parameterless check that answers true or false each time it is called.
/// </summary>
public delegate bool BoolPredicate();
