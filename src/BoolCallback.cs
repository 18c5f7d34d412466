/// <summary>
/// Parameterless delegate type whose invocation returns a bool.
/// </summary>
public delegate bool BoolCallback();
