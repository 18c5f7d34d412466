/*
 * A service that drives a client display remotely. It covers mouse position and buttons, a monitor
 * message, the monitoring grid and its type, the profile, and real-time and archive viewers in
 * each cell. It also handles messenger messages and guardian mode for each channel.
 */
using Gardalor;
using Gardalor.ClientServer.Messenger;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.Config;
using System;
using System.Collections.Generic;

public interface IRemoteClientControl : IService, ILoggerHolder
{
    void SetMouse(int x, int y, bool isLeftMouseButtonPressed, bool isRightMouseButtonPressed);

    void SetMessageOnMonitor(string message);

    void ClearMonitoringGrid();

    List<string> GetAvailableGrids();

    GridInfo GetMonitoringGridInfo();

    void SetMonitoringGridInfo(GridInfo gridInfo);

    ClientMonitorInfo GetClientMonitorInfo();

    void SetGrid(GridTypes gridType);

    void SetProfile(Guid profileId);

    void SetRealtimeViewer(int cellNumber, Guid channelId);

    /// <summary>
    /// Cells are addressed by number; startTime may be passed as null.
    /// </summary>
    void SetArchiveViewer(int cellNumber, Guid channelId, DateTime? startTime, double speed);

    void RemoveViewer(int cellNumber);

    void AddNewMessageToMessenger(Message message);

    void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);

    void SetGuardianMode(Guid channelId, bool isGuardianEnabled);
}
