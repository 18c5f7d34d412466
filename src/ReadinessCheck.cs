/// <summary>
/// Declares a parameterless check that returns whether something is ready.
/// </summary>
public delegate bool ReadinessCheck();
