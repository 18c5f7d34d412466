using System;

/// <summary>
/// The client whose monitoring screen the remote client control commands drive: everything
/// ClientExecContext offers, and switching the screen to an automatic view switcher.
/// </summary>
public interface IRemoteMonitorClient : ClientExecContext
{
    /// <summary>
    /// Shows the views of the given SecMapsSwitcher in turn.
    /// </summary>
    void SetAutoSwitchView(Guid autoSwitchViewId);
}
