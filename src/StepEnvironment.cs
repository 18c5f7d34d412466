using Gardalor;

/// <summary>
/// What start-up steps learn about the host they run in.
/// </summary>
public interface StepEnvironment
{
    OSType OSType { get; }
}
