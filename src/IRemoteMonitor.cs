/*
 * Declares the commands a remote monitor service accepts: pointer position and button state,
 * on-screen text, grid and profile selection, live or archive viewers per cell, messenger messages
 * and a guardian switch per channel. It extends the service and logger contracts, so any
 * implementation is also a service and carries a logger.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Gardalor.Config;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.ClientServer.Messenger;

public interface IRemoteMonitor : Gardalor.IService, IHasLogger
{
    void SetMouse(Int32 x, Int32 y, Boolean isLeftMouseButtonPressed, Boolean isRightMouseButtonPressed);
    void SetMessageOnMonitor(String message);
    void ClearMonitoringGrid();
    List<String> GetAvailableGrids();
    GridInfo GetMonitoringGridInfo();
    void SetMonitoringGridInfo(GridInfo gridInfo);
    ClientMonitorInfo GetClientMonitorInfo();

    // Команды управления состоянием клиентов.
    void SetGrid(GridTypes gridType);
    void SetProfile(Guid profileId);
    void SetRealtimeViewer(Int32 cellNumber, Guid channelId);
    /// <summary>
    /// startTime is nullable, so a caller may leave the archive start unset.
    /// </summary>
    void SetArchiveViewer(Int32 cellNumber, Guid channelId, DateTime? startTime, Double speed);
    void RemoveViewer(Int32 cellNumber);


    // Мессенджер
    void AddNewMessageToMessenger(Message message);

    void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);


    void SetGuardianMode(Guid channelId, Boolean isGuardianEnabled);
}
