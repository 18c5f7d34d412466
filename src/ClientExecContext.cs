/*
 * Operations a client exposes for remote control: mouse input, on-monitor messages, grid and view
 * layout, per-cell realtime or archive viewers, messenger messages, and guardian mode per channel.
 * It is also a service and a logger provider.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer.Messenger;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.Config;

public interface ClientExecContext : IService, ILoggerProvider
{
    void SetMouse(int x, int y, bool isLeftMouseButtonPressed,
        bool isRightMouseButtonPressed);

    void SetMessageOnMonitor(string message);
    void ClearMonitoringGrid();
    List<string> GetAvailableGrids();
    ViewInfo GetMonitoringViewInfo();

    /// <summary>
    /// Marked obsolete. Monitoring layout is also set through SetMonitoringViewInfo below.
    /// </summary>
    [Obsolete]
    void SetMonitoringGridInfo(GridInfo gridInfo);

    void SetMonitoringViewInfo(ViewInfo viewInfo);
    ClientMonitorInfo GetClientMonitorInfo();
    void SetGrid(GridTypes gridType);
    void SetLocalView(Guid localViewId);
    void SetRealtimeViewer(int cellNumber, Guid channelId);

    /// <summary>
    /// startTime is nullable, so callers may open an archive viewer without giving a start time.
    /// </summary>
    void SetArchiveViewer(int cellNumber, Guid channelId, DateTime? startTime,
        double speed, bool autoStartPlaying);

    void RemoveViewer(int cellNumber);
    void AddNewMessageToMessenger(Message message);
    void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);
    void SetGuardianMode(Guid channelId, bool isGuardianEnabled);
}
