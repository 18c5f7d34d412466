/// <summary>
/// Internal mutable struct pairing an active flag with a ready flag; both default to false.
/// </summary>
internal struct ReadinessState
{
    public bool IsActive;
    public bool IsReady;
}
