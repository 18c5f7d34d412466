/*
 * Service that drives a remote client's display: mouse position and buttons, on-screen messages,
 * monitoring grid choice and layout, and profile switching. It also handles per-cell real-time or
 * archive viewers, messenger messages and confirmations, and guardian mode per channel. It also
 * acts as an IChannelController.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer.Messenger;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.Config;

public interface IRemoteClientControl : IService, IChannelController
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

    /// <summary>
    /// Viewers are addressed by cell number, which SetArchiveViewer and RemoveViewer share.
    /// </summary>
    void SetRealtimeViewer(int cellNumber, Guid channelId);

    /// <summary>
    /// startTime is nullable, and speed is passed as a double for the archive viewer.
    /// </summary>
    void SetArchiveViewer(int cellNumber, Guid channelId, DateTime? startTime, double speed);

    void RemoveViewer(int cellNumber);

    void AddNewMessageToMessenger(Message message);

    void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);

    void SetGuardianMode(Guid channelId, bool isGuardianEnabled);
}
