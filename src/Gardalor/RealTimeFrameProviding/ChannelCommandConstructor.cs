/*
 * Turns a raw channel command into the matching executable ChannelCommand. It tests the runtime
 * type against a fixed chain of raw command classes and copies that command's parameters into the
 * corresponding constructor. The method keeps no state. A raw command whose type matches no
 * branch, and a null argument, both yield null, so callers must check the result.
 */
using System;
using Gardalor.IpDevices.Commands;

namespace Gardalor.RealTimeFrameProviding
{
    public static class ChannelCommandConstructor
    {
        public static ChannelCommand CompileCommand(RawChannelCommand cmd)
        {
            // Stays null when no branch matches; `is` is false for null, so a null cmd also ends
            // here.
            ChannelCommand command = null;

            // Branches are tested top to bottom, so if one listed raw type derived from another,
            // the earlier branch would win. Recording started this way always gets Guid.Empty and
            // ScenarioAction as its initiator; only TimeInterval comes from the raw command.
            if (cmd is RawEnableRecordingCommand)
                command = new EnableRecordingCommand(
                    Guid.Empty,
                    RecordInitiatorTypes.ScenarioAction,
                    (cmd as RawEnableRecordingCommand).TimeInterval);

            else if (cmd is RawDisableRecordingCommand)
                command = new DisableRecordingCommand();

            else if (cmd is RawGoToPresetPtzCommand)
                command = new GoToPresetPtzCommand((cmd as RawGoToPresetPtzCommand).PresetIndex);

            else if (cmd is RawGoHomePtzCommand)
                command = new GoHomePtzCommand();

            
            else if (cmd is RawStopPtzCommand)
                command = new StopPtzCommand();

            else if (cmd is RawMovePtzCommand)
                command = new MovePtzCommand((cmd as RawMovePtzCommand).StreamType, 
                    (cmd as RawMovePtzCommand).PanStep, (cmd as RawMovePtzCommand).TiltStep);

            else if (cmd is RawZoomPtzCommand)
                command = new ZoomPtzCommand((cmd as RawZoomPtzCommand).ZoomStep);

            else if (cmd is RawStartMovePtzCommand)
                command = new StartMovePtzCommand((cmd as RawStartMovePtzCommand).StreamType, 
                    (cmd as RawStartMovePtzCommand).PanSpeed, (cmd as RawStartMovePtzCommand).TiltSpeed);

            else if (cmd is RawStartZoomPtzCommand)
                command = new StartZoomPtzCommand((cmd as RawStartZoomPtzCommand).ZoomSpeed);

            else if (cmd is RawMoveToPtzCommand)
                command = new MoveToPtzCommand((cmd as RawMoveToPtzCommand).StreamType, 
                    (cmd as RawMoveToPtzCommand).Point, (cmd as RawMoveToPtzCommand).FrameSize);

            else if (cmd is RawSetDigitalOutputCommand)
                command = new SetDigitalOutputCommand((cmd as RawSetDigitalOutputCommand).PortId,
                    (cmd as RawSetDigitalOutputCommand).Value);

            else if (cmd is RawSetDigitalPulsesCommand)
                command = new SetDigitalPulsesCommand((cmd as RawSetDigitalPulsesCommand).PortId,
                    (cmd as RawSetDigitalPulsesCommand).Pulses);

            else if (cmd is RawSetAutoFoucsPtzCommand)
                command = new SetAutoFoucsPtzCommand();

            else if (cmd is RawChangeFocusPtzCommand)
                command = new ChangeFocusPtzCommand((cmd as RawChangeFocusPtzCommand).FocusStep);

            else if (cmd is RawStartChangeFocusPtzCommand)
                command = new StartChangeFocusPtzCommand((cmd as RawStartChangeFocusPtzCommand).Speed);

            else if (cmd is RawShowRectPtzCommand)
            {
                // Casts once into a local instead of repeating `as` for every property; the values
                // passed are the same.
                RawShowRectPtzCommand rsrCmd = cmd as RawShowRectPtzCommand;
                command = new ShowRectPtzCommand(rsrCmd.StreamType, rsrCmd.Rect, rsrCmd.FrameSize);
            }

            // Null here means the raw type was not one of the listed classes.
            return command;
        }
    }
}
