/*
 * Contract for driving a client display from outside: mouse position and buttons, on-screen
 * messages, grid and profile choice, per-cell realtime or archive viewers, messenger messages and
 * guardian mode per channel. Viewer methods address cells by an integer cell number. The archive
 * viewer also takes a speed and a nullable start time, so a null start is allowed by its
 * signature.
 */
using System;
using System.Collections.Generic;
using Gardalor.ClientServer.Messenger;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.Config;

public interface IRemoteClientControl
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
	void SetArchiveViewer(int cellNumber, Guid channelId, DateTime? startTime, double speed);
	void RemoveViewer(int cellNumber);
	void AddNewMessageToMessenger(Message message);
	void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);
	void SetGuardianMode(Guid channelId, bool isGuardianEnabled);
}
