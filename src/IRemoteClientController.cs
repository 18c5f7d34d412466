using System;
using Gardalor;

/// <summary>
/// Remote control of a client's monitoring screen: mouse input, grid and view layout, per-cell
/// viewers, messenger and guardian mode.
/// </summary>
public interface IRemoteClientController : IService, ILoggerService
{
    void SetMouse(int x, int y, bool isLeftMouseButtonPressed, bool isRightMouseButtonPressed);

    void SetMessageOnMonitor(string message);

    void ClearMonitoringGrid();

    System.Collections.Generic.List<string> GetAvailableGrids();

    Gardalor.ClientServer.RemoteClientControl.ViewInfo GetMonitoringViewInfo();

    /// <summary>
    /// Kept for existing callers; SetMonitoringViewInfo covers the layout.
    /// </summary>
    [System.Obsolete]
    void SetMonitoringGridInfo(Gardalor.ClientServer.RemoteClientControl.GridInfo gridInfo);

    void SetMonitoringViewInfo(Gardalor.ClientServer.RemoteClientControl.ViewInfo viewInfo);
    Gardalor.ClientServer.RemoteClientControl.ClientMonitorInfo GetClientMonitorInfo();

    void SetGrid(Gardalor.Config.GridTypes gridType);

    void SetLocalView(Guid localViewId);

    void SetRealtimeViewer(int cellNumber, Guid channelId);

    /// <summary>
    /// startTime is nullable, so a null value gives no start position; speed and autoStartPlaying
    /// set the playback state.
    /// </summary>
    void SetArchiveViewer(int cellNumber, Guid channelId, DateTime? startTime, double speed, bool autoStartPlaying);

    void RemoveViewer(int cellNumber);

    void AddNewMessageToMessenger(Gardalor.ClientServer.Messenger.Message message);
    void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);

    void SetGuardianMode(Guid channelId, bool isGuardianEnabled);
}
