/// <summary>
/// Internal provider of current state info, with a try-pattern getter for client state.
/// </summary>
internal interface IStatusProvider
{
    CurrentStateInfo GetCurrentState();
    bool TryGetState(out ClientState state);
}
