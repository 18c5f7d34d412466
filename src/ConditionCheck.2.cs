/// <summary>
/// Parameterless predicate delegate that callers invoke to test a condition and get a boolean.
/// </summary>
public delegate bool ConditionCheck();
