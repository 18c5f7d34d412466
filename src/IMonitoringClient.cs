/*
 * Remote control surface for a monitoring client. It covers mouse input, on-screen messages, and
 * getting or setting grids and grid info. It also selects profiles and places or removes real-time
 * and archive viewers in numbered cells. Messenger messages, confirmations and per-channel
 * guardian mode are handled too.
 */
using Gardalor.ClientServer.Messenger;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.Config;
using System;
using System.Collections.Generic;
using Gardalor;

public interface IMonitoringClient : Gardalor.IService, ILoggedService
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
    /// startTime is nullable, so callers may pass no start position; speed is a separate double.
    /// </summary>
    void SetArchiveViewer(int cellNumber, Guid channelId, DateTime? startTime, double speed);

    void RemoveViewer(int cellNumber);

    void AddNewMessageToMessenger(Message message);

    void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);

    void SetGuardianMode(Guid channelId, bool isGuardianEnabled);
}
