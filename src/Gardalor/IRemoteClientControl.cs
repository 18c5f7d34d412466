/*
 * Service contract for driving a remote client display. It controls the mouse position and
 * buttons, on-screen messages, the monitoring grid layout and profile, realtime or archive viewers
 * per cell, messenger messages, and guardian mode on a channel. It also exposes a logger through
 * IHasLogger.
 */
using Gardalor.ClientServer;
using Gardalor.ClientServer.Messenger;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

using System;
using System.Collections.Generic;

namespace Gardalor
{
    public interface IRemoteClientControl : Gardalor.IService, IHasLogger
    {
        void SetMouse(int x, int y, bool isLeftMouseButtonPressed, bool isRightMouseButtonPressed);

        void SetMessageOnMonitor(string message);

        void ClearMonitoringGrid();

        List<String> GetAvailableGrids();

        GridInfo GetMonitoringGridInfo();

        void SetMonitoringGridInfo(GridInfo gridInfo);

        ClientMonitorInfo GetClientMonitorInfo();

        void SetGrid(GridTypes gridType);

        void SetProfile(Guid profileId);

        /// <summary>
        /// Cells are addressed by an int cellNumber, which SetArchiveViewer and RemoveViewer share.
        /// </summary>
        void SetRealtimeViewer(int cellNumber, Guid channelId);

        /// <summary>
        /// The archive viewer takes an optional start time, a playback speed, and whether to start
        /// playing at once.
        /// </summary>
        void SetArchiveViewer(int cellNumber, Guid channelId,
            DateTime? startTime, double speed, bool autoStartPlaying);

        void RemoveViewer(int cellNumber);

        void AddNewMessageToMessenger(Message message);

        void ConfirmMessageInMessenger(Guid messageId, Guid receiverId);

        void SetGuardianMode(Guid channelId, bool isGuardianEnabled);
    }
}
