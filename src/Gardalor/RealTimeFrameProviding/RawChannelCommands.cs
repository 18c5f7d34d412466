using System;
using System.Windows;
using Gardalor.IpDevices.IO;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Turns recording on for TimeInterval ms.
    /// </summary>
    [Serializable]
    public class RawEnableRecordingCommand : RawChannelCommand
    {
        public int TimeInterval { get; set; }
    }

    /// <summary>
    /// Turns recording off.
    /// </summary>
    [Serializable]
    public class RawDisableRecordingCommand : RawChannelCommand
    {
    }

    /// <summary>
    /// Turns the camera to a preset.
    /// </summary>
    [Serializable]
    public class RawGoToPresetPtzCommand : RawChannelCommand
    {
        public int PresetIndex { get; set; }
    }

    /// <summary>
    /// Turns the camera to its home position.
    /// </summary>
    [Serializable]
    public class RawGoHomePtzCommand : RawChannelCommand
    {
    }

    /// <summary>
    /// Stops the camera's movement.
    /// </summary>
    [Serializable]
    public class RawStopPtzCommand : RawChannelCommand
    {
    }

    /// <summary>
    /// Moves the camera by steps, as seen on the given stream.
    /// </summary>
    [Serializable]
    public class RawMovePtzCommand : RawChannelCommand
    {
        public StreamTypes StreamType { get; set; }

        public int PanStep { get; set; }

        public int TiltStep { get; set; }
    }

    /// <summary>
    /// Zooms by a step.
    /// </summary>
    [Serializable]
    public class RawZoomPtzCommand : RawChannelCommand
    {
        public int ZoomStep { get; set; }
    }

    /// <summary>
    /// Starts moving the camera at the given speeds.
    /// </summary>
    [Serializable]
    public class RawStartMovePtzCommand : RawChannelCommand
    {
        public StreamTypes StreamType { get; set; }

        public int PanSpeed { get; set; }

        public int TiltSpeed { get; set; }
    }

    /// <summary>
    /// Starts zooming at the given speed.
    /// </summary>
    [Serializable]
    public class RawStartZoomPtzCommand : RawChannelCommand
    {
        public int ZoomSpeed { get; set; }
    }

    /// <summary>
    /// Turns the camera to a point of the picture of the given size.
    /// </summary>
    [Serializable]
    public class RawMoveToPtzCommand : RawChannelCommand
    {
        public StreamTypes StreamType { get; set; }

        public Point Point { get; set; }

        public Size FrameSize { get; set; }
    }

    /// <summary>
    /// Sets a digital output (ports from 1).
    /// </summary>
    [Serializable]
    public class RawSetDigitalOutputCommand : RawChannelCommand
    {
        public int PortId { get; set; }

        public int Value { get; set; }
    }

    /// <summary>
    /// Plays pulses on a digital output (ports from 1).
    /// </summary>
    [Serializable]
    public class RawSetDigitalPulsesCommand : RawChannelCommand
    {
        public int PortId { get; set; }

        public DigitalImpulse[] Pulses { get; set; }
    }

    /// <summary>
    /// Turns the camera's auto focus on.
    /// </summary>
    [Serializable]
    public class RawSetAutoFoucsPtzCommand : RawChannelCommand
    {
    }

    /// <summary>
    /// Changes the focus by a step.
    /// </summary>
    [Serializable]
    public class RawChangeFocusPtzCommand : RawChannelCommand
    {
        public int FocusStep { get; set; }
    }

    /// <summary>
    /// Starts changing the focus at the given speed.
    /// </summary>
    [Serializable]
    public class RawStartChangeFocusPtzCommand : RawChannelCommand
    {
        public int Speed { get; set; }
    }

    /// <summary>
    /// Turns and zooms the camera onto a rectangle of the picture of the given size.
    /// </summary>
    [Serializable]
    public class RawShowRectPtzCommand : RawChannelCommand
    {
        public StreamTypes StreamType { get; set; }

        public Rect Rect { get; set; }

        public Size FrameSize { get; set; }
    }
}
