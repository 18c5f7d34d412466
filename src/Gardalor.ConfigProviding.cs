/*
 * Declares contracts for checking and applying CommonConfig updates and for storing pending state.
 */
using Gardalor.Config;

public interface IConfigUpdater
{
    bool NeedToUpdate(CommonConfig config);
    void Update(CommonConfig config);
}

public interface IPendingStateStore
{
    IPendingState GetPendingState();
    void SetPendingState(IPendingState settings);
}
