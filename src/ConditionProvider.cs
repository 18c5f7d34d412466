/// <summary>
/// Parameterless callback that answers yes or no each time it is called.
/// </summary>
public delegate bool ConditionProvider();
