/// <summary>
/// Parameterless callback that answers a yes-or-no check each time it is invoked.
/// </summary>
public delegate bool BoolCondition();
