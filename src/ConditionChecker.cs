/// <summary>
/// A condition with no parameters, checked when invoked.
/// </summary>
public delegate bool ConditionChecker();
