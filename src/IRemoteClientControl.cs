/*
 * Service that drives a client's display remotely. It sets the mouse, shows monitor messages,
 * manages monitoring grids and profiles, places and removes realtime and archive viewers by cell
 * number, adds and confirms messenger messages, and toggles guardian mode per channel.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.ClientServer.Messenger;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.Config;

public interface IRemoteClientControl: IService, ILoggingService  {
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
	/// startTime is nullable, and speed is passed through as a double for archive playback.
	/// </summary>
	void SetArchiveViewer(int cellNumber, Guid channelId, DateTime? startTime, double speed);
	void RemoveViewer(int cellNumber);
	void AddNewMessageToMessenger(Message message);
	void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);
	void SetGuardianMode(Guid channelId, bool isGuardianEnabled);
}
