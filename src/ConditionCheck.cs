/// <summary>
/// A parameterless check that returns true when its condition holds.
/// </summary>
public delegate bool ConditionCheck();
