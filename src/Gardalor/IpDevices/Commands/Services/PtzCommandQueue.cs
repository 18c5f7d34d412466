/*
 * Holds PTZ camera commands in a bounded queue and prunes them by command type. A start command
 * whose speeds are all zero (both pan and tilt, for a move) first clears every queued command of
 * its exact runtime type and is then enqueued. LastEnqueuedCommandWasStoppable records whether the
 * newest command is neither a stop nor such a zero-speed start. When the base queue shrinks, only
 * the newest command of each type is kept, in the original order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.IpDevices.Commands.Services
{
    public class PtzCommandQueue : DataQueue<RealTimeFrameProviding.CameraCommand>
    {
        public PtzCommandQueue(int maxQueueSize) : base(maxQueueSize, false, false) { }

        public bool LastEnqueuedCommandWasStoppable { get; private set; }

        protected override bool _TryEnqueue(RealTimeFrameProviding.CameraCommand command)
        {
            var panTiltCommand = command as StartMovePtzCommand;
            var zoomCommand = command as StartZoomPtzCommand;
            var focusCommand = command as StartChangeFocusPtzCommand;

            // For commands of other types the ?. yields null, null == 0 is false, and the && never
            // reads TiltSpeed.
            var invalidPanTiltSpeeds = panTiltCommand?.PanSpeed == 0 && panTiltCommand.TiltSpeed == 0;
            var invalidZoomSpeed = zoomCommand?.ZoomSpeed == 0;
            var invalidFocusSpeed = focusCommand?.Speed == 0;

            var shouldRemoveOtherPreviousCommandsOfSameType = invalidPanTiltSpeeds || invalidZoomSpeed || invalidFocusSpeed;

            if (shouldRemoveOtherPreviousCommandsOfSameType)
                RemoveOtherCommandsOfType(command.GetType());

            var hasJustStopCommmand = command is StopPtzCommand;
            LastEnqueuedCommandWasStoppable = !hasJustStopCommmand && !shouldRemoveOtherPreviousCommandsOfSameType;

            Items.Enqueue(command);
            return true;
        }

        protected override bool _Shrink()
        {
            var enumeratedItems = Items.ToArray();

            var remainingUniqueCommandsList = new List<RealTimeFrameProviding.CameraCommand>(MaxItemsSize);


            // Scanning from newest to oldest keeps the newest command of each runtime type. For
            // [Move A, Zoom B, Move C] the list becomes [C, B] and A is dropped.
            for (var i = enumeratedItems.Length - 1; i >= 0; i--)
            {
                var containsSameAlreadyEnqueuedCommand = remainingUniqueCommandsList.All(uniqueCommand => uniqueCommand.GetType() != enumeratedItems[i].GetType());

                if (containsSameAlreadyEnqueuedCommand)
                    remainingUniqueCommandsList.Add(enumeratedItems[i]);
            }

            var newQueue = new Queue<RealTimeFrameProviding.CameraCommand>(MaxItemsSize);
            var lastIndexToEnqueue = remainingUniqueCommandsList.Count - 1;
            // The list is newest first, so cutting from its end drops the oldest survivors when
            // more than MaxItemsSize types remain.
            if (remainingUniqueCommandsList.Count > MaxItemsSize)
                lastIndexToEnqueue -= remainingUniqueCommandsList.Count - MaxItemsSize;

            // Walking the list backwards restores oldest-first order, so [C, B] is queued as B
            // then C.
            for (var i = lastIndexToEnqueue; i >= 0; i--)
            {
                var command = remainingUniqueCommandsList[i];
                newQueue.Enqueue(command);
            }


            Items = newQueue;
            return true;
        }

        private void RemoveOtherCommandsOfType(Type typeOfCommandToRemove)
        {
            if (Count == 0)
                return;

            lock (SyncObj)
            {
                var enumeratedItems = Items.ToArray();
                var newQueue = new Queue<RealTimeFrameProviding.CameraCommand>(MaxItemsSize);

                for (var i = 0; i < enumeratedItems.Length; i++)
                {
                    var command = enumeratedItems[i];
                    // The comparison is on the exact type, so subclasses are kept and the
                    // remaining commands keep their order.
                    if (command.GetType() != typeOfCommandToRemove)
                        newQueue.Enqueue(command);
                }

                Items = newQueue;
            }
        }
    }
}
